using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// Absorbance measurement of a range; Actions holds the wells.
	/// </summary>
	public class MeasurementAbsorbance : RangeMeasurement
	{
		public string Longname { get; set; }

		public string Description { get; set; }

		public MeasurementMode Mode { get; set; }

		public string Type { get; set; }
	}

	/// <summary>
	/// Fluorescence intensity measurement of a range.
	/// </summary>
	public class MeasurementFluoInt : RangeMeasurement
	{
		public ReadingMode ReadingMode { get; set; }
	}

	/// <summary>
	/// Fluorescence polarization measurement of a range; its G-factor and blank settings are items of Actions.
	/// </summary>
	public class MeasurementFluoPol : RangeMeasurement
	{
		[NotPersisted]
		public FluoPolGFactor GFactor
		{
			get { return FindAction<FluoPolGFactor>(); }
		}

		[NotPersisted]
		public FluoPolBlanks Blanks
		{
			get { return FindAction<FluoPolBlanks>(); }
		}

		private T FindAction<T>() where T : class
		{
			foreach (object oAction in Actions)
			{
				if (oAction is T)
				{
					return (T) oAction;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Luminescence measurement of a range.
	/// </summary>
	public class MeasurementLuminescence : RangeMeasurement
	{
		public bool DualColor { get; set; }
	}

	/// <summary>
	/// Injection into the wells of a range. Channels, volumes and speeds are lists separated by ',' or '|'.
	/// </summary>
	public class Injection : RangeMeasurement
	{
		public InjectionType InjetionType { get; set; }

		public InjectionMode InjectionMode { get; set; }

		public string InjectionChannels { get; set; }

		public string InjectionVolumes { get; set; }

		public string InjectionSpeeds { get; set; }

		public string InjectionRefillVolumes { get; set; }

		public string InjectionRefillSpeeds { get; set; }

		public int MaxPacketSize { get; set; }

		public int RefID { get; set; }

		public TimeSpan RefTimeSpan { get; set; }

		public TimeSpan MaxDeviation { get; set; }

		public Injection Clone()
		{
			return (Injection) XmlPersistence.Read(GetXmlNode(new Document()));
		}
	}

	/// <summary>
	/// Readings run together with injections.
	/// </summary>
	public class InjectionReading : ItemListBase
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// Injections run one after the other.
	/// </summary>
	public class InjectionCollection : ItemListBase
	{
	}

	/// <summary>
	/// The items run in each well of a range. Selected and the colours are display state of the plate
	/// views and are not written.
	/// </summary>
	public class Well : ItemListBase
	{
		public bool Auto { get; set; }

		[NotPersisted]
		public bool Selected { get; set; }

		[NotPersisted]
		public Color ColorSelected { get; set; }

		[NotPersisted]
		public Color ColorUnSelected { get; set; }
	}

	/// <summary>
	/// Blank wells of a polarization measurement.
	/// </summary>
	public class FluoPolBlanks : Base
	{
		private readonly Collection<PlateRange> m_oRanges = new Collection<PlateRange>();

		public Collection<PlateRange> Ranges
		{
			get { return m_oRanges; }
		}
	}

	/// <summary>
	/// Reference wells of a G-factor measurement.
	/// </summary>
	public class FluoPolReferences : Base
	{
		private readonly Collection<PlateRange> m_oRanges = new Collection<PlateRange>();

		public Collection<PlateRange> Ranges
		{
			get { return m_oRanges; }
		}
	}

	/// <summary>
	/// G-factor of a polarization measurement: given (Factor) or measured on reference wells of known polarization.
	/// </summary>
	public class FluoPolGFactor : Base
	{
		public GFactorMode Mode { get; set; }

		public double? Factor { get; set; }

		public int PolarizationValue { get; set; }

		public FluoPolReferences References { get; set; }

		public FluoPolBlanks Blanks { get; set; }
	}
}
