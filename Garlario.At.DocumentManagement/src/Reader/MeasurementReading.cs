using System;
using System.Collections;
using System.Collections.Generic;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// One reading of a well; its labels (ReadingLabel) are items of Actions. BeamEdgeDistance is "AUTO" or a number.
	/// </summary>
	public class MeasurementReading : Base, IItemList
	{
		/// <summary>
		/// The ReadingLabel items of a reading's Actions; labels added here are added to Actions.
		/// </summary>
		public sealed class ReadingLabelList : IEnumerable<ReadingLabel>
		{
			private readonly IList m_oActions;

			internal ReadingLabelList(IList actions)
			{
				m_oActions = actions;
			}

			public void Add(ReadingLabel label)
			{
				m_oActions.Add(label);
			}

			public IEnumerator<ReadingLabel> GetEnumerator()
			{
				foreach (object oAction in m_oActions)
				{
					ReadingLabel oLabel = oAction as ReadingLabel;
					if (oLabel != null)
					{
						yield return oLabel;
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		private readonly ArrayList m_oActions = new ArrayList();

		public IList Actions
		{
			get { return m_oActions; }
		}

		[NotPersisted]
		public ReadingLabelList ReadingLabels
		{
			get { return new ReadingLabelList(m_oActions); }
		}

		public int BeamDiameter { get; set; }

		/// <summary>A reading is a single read per well unless a grid is set: the server finds no grid pattern for none.</summary>
		public BeamGridType BeamGridType { get; set; } = BeamGridType.Single;

		public int BeamGridSize { get; set; }

		public string BeamEdgeDistance { get; set; }

		public int RefID { get; set; }

		public string RefName { get; set; }

		public TimeSpan RefTimeSpan { get; set; }

		public TimeSpan RefTimeMaxDeviation { get; set; }
	}

	/// <summary>
	/// What is read: filters, timing, settings, gain, mirror and z-position. Parts the technique does not use stay null.
	/// Its XML form (ids left out) identifies the label, so it holds nothing that changes from run to run.
	/// </summary>
	public class ReadingLabel : Base
	{
		public string Name { get; set; }

		public ScanMode ScanType { get; set; }

		public int RefID { get; set; }

		public ReadingFilter ExFilter { get; set; }

		public ReadingFilter EmFilter { get; set; }

		public ReadingTime Timing { get; set; }

		public ReadingSettings Settings { get; set; }

		public ReadingGain Gain { get; set; }

		public ReadingMirror Mirror { get; set; }

		public ReadingZPosition ZPosition { get; set; }

		public ReadingLabel Clone()
		{
			return (ReadingLabel) XmlPersistence.Read(GetXmlNode(new Document()));
		}
	}

	/// <summary>
	/// A filter: wavelength and bandwidth in 0.1 nm as integer text, usage "ABS", "FI", ... or "EMPTY".
	/// </summary>
	public class ReadingFilter : Base
	{
		public string Type { get; set; }

		public string Wavelength { get; set; }

		public string Bandwidth { get; set; }

		public string Attenuation { get; set; }

		public string Usage { get; set; }
	}

	/// <summary>
	/// Timing of a reading (µs / ms as the reader takes them).
	/// </summary>
	public class ReadingTime : Base
	{
		public int ReadDelay { get; set; }

		public int IntegrationTime { get; set; }

		public int LagTime { get; set; }

		public int Flash { get; set; }

		public int Dark { get; set; }
	}

	/// <summary>
	/// Number of reads per well and reading rate.
	/// </summary>
	public class ReadingSettings : Base
	{
		public int Number { get; set; }

		public int Rate { get; set; }
	}

	/// <summary>
	/// Gain of a fluorescence reading, given or optimized on the given ranges.
	/// </summary>
	public class ReadingGain : Base
	{
		private readonly List<SampleCaseRange> m_oRanges = new List<SampleCaseRange>();

		public GainMode Mode { get; set; }

		public int Gain { get; set; }

		public int OriginalGain { get; set; }

		public bool AutomaticGain { get; set; }

		public int OptimalGainPercentage { get; set; }

		public int RefID { get; set; }

		public List<SampleCaseRange> Ranges
		{
			get { return m_oRanges; }
		}
	}

	/// <summary>
	/// Mirror of a fluorescence reading.
	/// </summary>
	public class ReadingMirror : Base
	{
		public string MirrorType { get; set; }
	}

	/// <summary>
	/// Z-position of a fluorescence reading, given (ZPosition, null = none) or found on the given ranges.
	/// </summary>
	public class ReadingZPosition : Base
	{
		private readonly List<SampleCaseRange> m_oRanges = new List<SampleCaseRange>();

		public ZPositionMode Mode { get; set; }

		public int? ZPosition { get; set; }

		public int RefID { get; set; }

		public string RefName { get; set; }

		public ReadingFilter ExFilter { get; set; }

		public ReadingFilter EmFilter { get; set; }

		public List<SampleCaseRange> Ranges
		{
			get { return m_oRanges; }
		}

		public ReadingZPosition Clone()
		{
			return (ReadingZPosition) XmlPersistence.Read(GetXmlNode(new Document()));
		}
	}
}
