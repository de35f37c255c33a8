using System.Collections.Generic;
using System.Xml;
using Garlario.At.Common;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// What a connected reader can do: built by the instrument driver, read by the measurement server
	/// and the front end. A measurement collection is null when the reader lacks the technique.
	/// </summary>
	public class GarlarioReaderDefinition : IXmlSupport
	{
		public CommonDef CommonDef { get; set; }

		public InjectionDef InjectionDef { get; set; }

		public MeasurementDefCollection MeasurementAbsorbanceDefCol { get; set; }

		public MeasurementDefCollection MeasurementFluoIntDefCol { get; set; }

		public MeasurementDefCollection MeasurementFluoPolDefCol { get; set; }

		public MeasurementDefCollection MeasurementLuminescenceDefCol { get; set; }

		public ShakingDef ShakingDef { get; set; }

		public TemperatureDef TemperatureDef { get; set; }

		public XmlNode GetXmlNode(Document xmlHandler)
		{
			return XmlPersistence.Write(this, xmlHandler);
		}

		public void SetXmlNode(XmlNode node)
		{
			XmlPersistence.ReadInto(this, node);
		}
	}

	/// <summary>
	/// Base of the instrument driver's definition builders.
	/// </summary>
	public abstract class DefinitionBase
	{
	}

	/// <summary>
	/// Functions and modules the reader reports (the reader's own list texts).
	/// </summary>
	public class CommonDef
	{
		public string Functions { get; set; }

		public string Modules { get; set; }

		public FunctionList GetFunctionList()
		{
			FunctionList oList = new FunctionList();
			oList.AppendFunctions(Functions ?? "");
			return oList;
		}

		public ModuleList GetModuleList()
		{
			ModuleList oList = new ModuleList();
			oList.AppendModules(Modules ?? "");
			return oList;
		}
	}

	/// <summary>
	/// Definitions of one technique by mode key (e.g. "ABS.FIXED"); a key may map to null when only
	/// the availability of the mode was asked for.
	/// </summary>
	public class MeasurementDefCollection
	{
		private Dictionary<string, object> m_oDefCollection = new Dictionary<string, object>();

		public Dictionary<string, object> DefCollection
		{
			get { return m_oDefCollection; }
		}
	}

	public class MeasurementAbsorbanceDef
	{
		public MeasurementAbsorbanceDef()
		{
			BeamDef = new ReadingBeamDef();
			FilterDef = new ReadingFilterDef();
			SettingsDef = new ReadingSettingsDef();
			TimeDef = new ReadingTimeDef();
		}

		public ReadingBeamDef BeamDef { get; set; }

		public ReadingFilterDef FilterDef { get; set; }

		public ReadingSettingsDef SettingsDef { get; set; }

		public ReadingTimeDef TimeDef { get; set; }
	}

	public class MeasurementFluoIntDef
	{
		public MeasurementFluoIntDef()
		{
			FilterDef = new ReadingFilterDef();
			MirrorDef = new ReadingMirrorDef();
		}

		public ReadingFilterDef FilterDef { get; set; }

		public ReadingMirrorDef MirrorDef { get; set; }
	}

	public class MeasurementFluoPolDef
	{
		public MeasurementFluoPolDef()
		{
			MirrorDef = new ReadingMirrorDef();
		}

		public ReadingMirrorDef MirrorDef { get; set; }
	}

	public class MeasurementLuminescenceDef
	{
		public MeasurementLuminescenceDef()
		{
			FilterDef = new ReadingFilterDef();
		}

		public ReadingFilterDef FilterDef { get; set; }
	}

	/// <summary>
	/// Filter slots of the reader by optic key ("EX", "EM"): each value lists one entry per slot,
	/// separated by '|' (wavelengths and bandwidths in 0.1 nm).
	/// </summary>
	public class ReadingFilterDef
	{
		private Dictionary<string, string> m_oWavelengthRange = new Dictionary<string, string>();
		private Dictionary<string, string> m_oWavelengthUsage = new Dictionary<string, string>();
		private Dictionary<string, string> m_oWavelengthName = new Dictionary<string, string>();
		private Dictionary<string, string> m_oBandwidthRange = new Dictionary<string, string>();
		private Dictionary<string, string> m_oAttenuationRange = new Dictionary<string, string>();
		private Dictionary<string, string> m_oSlideDescriptionRange = new Dictionary<string, string>();

		public Dictionary<string, string> WavelengthRange
		{
			get { return m_oWavelengthRange; }
		}

		public Dictionary<string, string> WavelengthUsage
		{
			get { return m_oWavelengthUsage; }
		}

		public Dictionary<string, string> WavelengthName
		{
			get { return m_oWavelengthName; }
		}

		public Dictionary<string, string> BandwidthRange
		{
			get { return m_oBandwidthRange; }
		}

		public Dictionary<string, string> AttenuationRange
		{
			get { return m_oAttenuationRange; }
		}

		public Dictionary<string, string> SlideDescriptionRange
		{
			get { return m_oSlideDescriptionRange; }
		}

		public NumRange GetWavelengthRange(string key)
		{
			return new NumRange(GetText(m_oWavelengthRange, key));
		}

		public NumRange GetBandwidthRange(string key)
		{
			return new NumRange(GetText(m_oBandwidthRange, key));
		}

		public NumRange GetAttenuation(string key)
		{
			return new NumRange(GetText(m_oAttenuationRange, key));
		}

		public StringRange GetWavelengthName(string key)
		{
			return new StringRange(GetText(m_oWavelengthName, key));
		}

		public StringRange GetWavelengthUsage(string key)
		{
			return new StringRange(GetText(m_oWavelengthUsage, key));
		}

		internal static string GetText(Dictionary<string, string> ranges, string key)
		{
			string sText;
			return ranges.TryGetValue(key, out sText) && sText != null ? sText : "";
		}
	}

	/// <summary>
	/// Time ranges by name (e.g. "READDELAY").
	/// </summary>
	public class ReadingTimeDef
	{
		private Dictionary<string, string> m_oRanges = new Dictionary<string, string>();

		public Dictionary<string, string> Ranges
		{
			get { return m_oRanges; }
		}
	}

	public class ReadingSettingsDef
	{
		public string RateRange { get; set; }

		public string ReadsPerWellRange { get; set; }
	}

	public class ReadingMirrorDef
	{
		private Dictionary<string, string> m_oRanges = new Dictionary<string, string>();

		public Dictionary<string, string> Ranges
		{
			get { return m_oRanges; }
		}
	}

	/// <summary>
	/// Beam ranges by name (e.g. "DIAMETER").
	/// </summary>
	public class ReadingBeamDef
	{
		private Dictionary<string, string> m_oRanges = new Dictionary<string, string>();

		public Dictionary<string, string> Ranges
		{
			get { return m_oRanges; }
		}
	}

	/// <summary>
	/// Shaking modes ("LINEAR|ORBITAL", upper case) and, by mode, the ranges of amplitude, frequency,
	/// time and the names of the intensities.
	/// </summary>
	public class ShakingDef
	{
		private Dictionary<string, string> m_oAmplitudeRange = new Dictionary<string, string>();
		private Dictionary<string, string> m_oFrequencyRange = new Dictionary<string, string>();
		private Dictionary<string, string> m_oTimeRange = new Dictionary<string, string>();
		private Dictionary<string, string> m_oNamesRange = new Dictionary<string, string>();

		public string ModeRange { get; set; }

		public Dictionary<string, string> AmplitudeRange
		{
			get { return m_oAmplitudeRange; }
		}

		public Dictionary<string, string> FrequencyRange
		{
			get { return m_oFrequencyRange; }
		}

		public Dictionary<string, string> TimeRange
		{
			get { return m_oTimeRange; }
		}

		public Dictionary<string, string> NamesRange
		{
			get { return m_oNamesRange; }
		}

		public StringRange GetModeRange()
		{
			return new StringRange(ModeRange ?? "");
		}

		public NumRange GetAmplitudeRange(string mode)
		{
			return new NumRange(ReadingFilterDef.GetText(m_oAmplitudeRange, mode));
		}

		public NumRange GetFrequencyRange(string mode)
		{
			return new NumRange(ReadingFilterDef.GetText(m_oFrequencyRange, mode));
		}

		public NumRange GetTimeRange(string mode)
		{
			return new NumRange(ReadingFilterDef.GetText(m_oTimeRange, mode));
		}

		public StringRange GetNamesRange(string mode)
		{
			return new StringRange(ReadingFilterDef.GetText(m_oNamesRange, mode));
		}
	}

	/// <summary>
	/// Temperature ranges by module (e.g. "PLATE").
	/// </summary>
	public class TemperatureDef
	{
		private Dictionary<string, string> m_oTemperatureTargetDef = new Dictionary<string, string>();

		public Dictionary<string, string> TemperatureTargetDef
		{
			get { return m_oTemperatureTargetDef; }
		}
	}

	/// <summary>
	/// Injectors of the reader: one entry per channel, in the order of the injectors.
	/// </summary>
	public class InjectionDef
	{
		/// <summary>
		/// One channel of an injector with its ranges (texts of Common.NumRange).
		/// </summary>
		public class AvailableChannel
		{
			public string Injector { get; set; }

			public string Channel { get; set; }

			public string DispenseSpeed { get; set; }

			public string DispenseVolume { get; set; }

			public string RefillSpeed { get; set; }

			public string RefillVolume { get; set; }

			public NumRange DispenseSpeedRange
			{
				get { return new NumRange(DispenseSpeed ?? ""); }
			}

			public NumRange DispenseVolumeRange
			{
				get { return new NumRange(DispenseVolume ?? ""); }
			}

			public NumRange RefillSpeedRange
			{
				get { return new NumRange(RefillSpeed ?? ""); }
			}
		}

		private List<AvailableChannel> m_oAvailableChannels = new List<AvailableChannel>();

		/// <summary>
		/// Smallest well (µm) the injectors dispense into.
		/// </summary>
		public int MinWellSize { get; set; }

		public List<AvailableChannel> AvailableChannels
		{
			get { return m_oAvailableChannels; }
		}

		public int MinWellSizeSupported()
		{
			return MinWellSize;
		}

		public string[] GetAvailableInjectorNames()
		{
			List<string> oNames = new List<string>();
			foreach (AvailableChannel oChannel in m_oAvailableChannels)
			{
				if (!oNames.Contains(oChannel.Injector))
				{
					oNames.Add(oChannel.Injector);
				}
			}
			return oNames.ToArray();
		}

		public string[] GetAvailableChannels(string injector)
		{
			List<string> oChannels = new List<string>();
			foreach (AvailableChannel oChannel in m_oAvailableChannels)
			{
				if (oChannel.Injector == injector)
				{
					oChannels.Add(oChannel.Channel);
				}
			}
			return oChannels.ToArray();
		}

		public NumRange GetDispenseSpeedRange(string channel)
		{
			return FindChannel(channel).DispenseSpeedRange;
		}

		public NumRange GetDispenseVolumeRange(string channel)
		{
			return FindChannel(channel).DispenseVolumeRange;
		}

		public NumRange GetRefillSpeedRange(string channel)
		{
			return FindChannel(channel).RefillSpeedRange;
		}

		/// <summary>
		/// null when the channel has no refill volume range.
		/// </summary>
		public NumRange GetRefillVolumeRange(string channel)
		{
			string sRange = FindChannel(channel).RefillVolume;
			return string.IsNullOrEmpty(sRange) ? null : new NumRange(sRange);
		}

		private AvailableChannel FindChannel(string channel)
		{
			AvailableChannel oFound = m_oAvailableChannels.Find(c => c.Channel == channel);
			if (oFound == null)
			{
				throw new KeyNotFoundException("The reader has no injector channel " + channel);
			}
			return oFound;
		}
	}
}
