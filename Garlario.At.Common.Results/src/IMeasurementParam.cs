using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace Garlario.At.Common.Results
{
	/// <summary>
	/// This interface defines a measurement parameter.
	///
	/// Do not expect IPrintParam to have any default implementation or
	/// backwards-compatibility from one version to another or even within a release!
	/// </summary>
	public interface IMeasurementParam
	{
		/// <summary>
		/// Stream an instance of IPrintParam's object data to an XML file
		/// </summary>
		/// <param name="oWriter">The XmlWriter stream to which the object is serialized</param>
        void GetXml(System.Xml.XmlWriter oWriter);

		/// <summary>
		/// Returns the name of this parameter
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1716:IdentifiersShouldNotMatchKeywords")]
        System.String Name
        {
            // Written as the Name attribute by MeasurementParam.GetXml.
            get;
            set;
        }

		/// <summary>
		/// Returns this parameter's value, this is supposed to have a textual representation
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        System.String Value
        {
            // Kept as text, so numbers are stored already formatted by the source.
            get;
            set;
        }

		/// <summary>
		/// Returns this parameter's unit, this is supposed to have a textual representation
		/// </summary>
        System.String Unit
        {
            get;
            // Free text, may be null.
            set;
        }

		/// <summary>
		/// Returns this parameter's key, the key shall be one of the predefined Keys
		/// </summary>
        string Key
        {
            get;
            // Expected to be one of the MeasurementParam.Keys constants; nothing enforces it.
            set;
        }

		/// <summary>
		/// Returns this parameter's level.
		/// </summary>
        int Level
        {
			get;
            // Not part of the XML form written by MeasurementParam.
            set;
        }
	}
}
