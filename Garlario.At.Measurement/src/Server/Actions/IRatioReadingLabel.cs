using System;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
  /// <summary>
  /// Interface for a ratio reading label.
  /// The label represents a part of a <see cref="ReadingLabel"/>.
  /// E.g.: for luminescence the emission filter, for fluorescence the excitation or emission filter.
  /// </summary>
  [CLSCompliant(false)]
  public interface IRatioReadingLabel : IHashString
  {
    /// <summary>
    /// Gets the ID of this label.
    /// </summary>
    int ID
    {
      // The ID identifies this label among the parts of its ScriptBase reading label.
      get;
    }

    /// <summary>
    /// Gets the <see cref="ReadingLabel"/> of this label.
    /// </summary>
    ReadingLabel ScriptBase
    {
      // A ratio label is only one part of this reading label, such as its emission filter for
      // luminescence.
      get;
    }

    /// <summary>
    /// Gets/sets the label name of this <see cref="IRatioReadingLabel"/>.
    /// </summary>
    string Name
    {
      get;
      set;
    }

    /// <summary>
    /// Checks whether the label is an excitation scanned label.
    /// </summary>
    /// <returns><c>True</c> if the label is an excitation scanned label, else <c>False</c>. </returns>
    bool IsExScan
    {
      get;
    }

    /// <summary>
    /// Checks whether the label is an emission scanned label.
    /// </summary>
    /// <returns><c>True</c> if the label is an emission scanned label, else <c>False</c>. </returns>
    bool IsEmScan
    {
      get;
    }

    /// <summary>
    /// Checks whether the label is a matrix scanned label.
    /// </summary>
    /// <returns><c>True</c> if the label is a 3D scanned label, else <c>False</c>.</returns>
    bool Is3DScan
    {
      get;
    }

    /// <summary>
    /// Checks whether the label is a sync scanned label.
    /// </summary>
    /// <returns><c>True</c> if the label is a sync scanned label, else <c>False</c>.</returns>
    bool IsSyncScan
    {
      get;
    }

		/// <summary>
		/// Checkes whether the label is a scan label.
		/// </summary>
		/// <returns><c>True</c> if the label is a scan label, else <c>False</c>.</returns>
		bool IsScan
		{
			// This covers excitation, emission, 3D and sync scans taken together.
			get;
		}

    /// <summary>
    /// Gets the number of excitation wavelengths.
    /// </summary>
    int NumberOfExWavelengths
    {
      // A label that is not scanned still has at least one excitation wavelength counted here.
      get;
    }

    /// <summary>
    /// Gets the number of emission wavelengths.
    /// </summary>
    int NumberOfEmWavelengths
    {
      get;
    }

    /// <summary>
    /// Gets the number of wavelengths: nr. of ex * nr. of em.
    /// </summary>
    int NumberOfWavelengths
    {
      // This is the excitation count times the emission count; 3 excitation and 2 emission
      // wavelengths give 6.
      get;
    }

    /// <summary>
    /// Creates a unique hash code for this label comprising the wavelengths and the filter names.
    /// </summary>
    /// <returns>A unique hash code for this label comprising the wavelengths and the filter names.</returns>
    int GetHashCode();
  }
}
