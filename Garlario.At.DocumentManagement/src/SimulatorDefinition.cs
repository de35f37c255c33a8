using System.Collections.Generic;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Simulator definition file content: the simulated instrument models.
	/// </summary>
	public class GarlarioSimulatorDefinition
	{
		private readonly List<SimulatorModel> m_oModelList = new List<SimulatorModel>();

		/// <summary>The models.</summary>
		public List<SimulatorModel> ModelList
		{
			get { return m_oModelList; }
		}
	}

	/// <summary>
	/// Configuration of one simulated instrument model.
	/// </summary>
	public class SimulatorModel
	{
		/// <summary>
		/// A named configuration value.
		/// </summary>
		public abstract class Entry
		{
			protected Entry()
			{
			}

			protected Entry(string name, string value, string description)
			{
				Name = name;
				Value = value;
				Description = description;
			}

			/// <summary>Name.</summary>
			public string Name { get; set; }

			/// <summary>Value.</summary>
			public string Value { get; set; }

			/// <summary>Description.</summary>
			public string Description { get; set; }
		}

		/// <summary>Beam range.</summary>
		public class Beam : Entry { private Beam() { } public Beam(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Check value.</summary>
		public class Check : Entry { private Check() { } public Check(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Constant.</summary>
		public class Const : Entry { private Const() { } public Const(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Filter.</summary>
		public class Filter : Entry { private Filter() { } public Filter(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Global value.</summary>
		public class Global : Entry { private Global() { } public Global(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Injector.</summary>
		public class Injector : Entry { private Injector() { } public Injector(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Memory contents of a module.</summary>
		public class Memory : Entry { private Memory() { } public Memory(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Mirror range.</summary>
		public class Mirror : Entry { private Mirror() { } public Mirror(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Module.</summary>
		public class Module : Entry { private Module() { } public Module(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Offset.</summary>
		public class Offset : Entry { private Offset() { } public Offset(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Sensor.</summary>
		public class Sensor : Entry { private Sensor() { } public Sensor(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Simulator setting.</summary>
		public class SimSettings : Entry { private SimSettings() { } public SimSettings(string name, string value, string description) : base(name, value, description) { } }

		/// <summary>Name of the model.</summary>
		public string Description { get; set; }

		/// <summary>Firmware version simulated.</summary>
		public string Version { get; set; }

		/// <summary>Function list entries.</summary>
		public List<string> Functions { get; } = new List<string>();

		/// <summary>Beams.</summary>
		public List<Beam> Beams { get; } = new List<Beam>();

		/// <summary>Checks.</summary>
		public List<Check> Checks { get; } = new List<Check>();

		/// <summary>Constants.</summary>
		public List<Const> Consts { get; } = new List<Const>();

		/// <summary>Filters.</summary>
		public List<Filter> Filters { get; } = new List<Filter>();

		/// <summary>Global values.</summary>
		public List<Global> Globals { get; } = new List<Global>();

		/// <summary>Injectors.</summary>
		public List<Injector> Injectors { get; } = new List<Injector>();

		/// <summary>Module memories.</summary>
		public List<Memory> Memorys { get; } = new List<Memory>();

		/// <summary>Mirrors.</summary>
		public List<Mirror> Mirrors { get; } = new List<Mirror>();

		/// <summary>Modules.</summary>
		public List<Module> Modules { get; } = new List<Module>();

		/// <summary>Offsets.</summary>
		public List<Offset> Offsets { get; } = new List<Offset>();

		/// <summary>Sensors.</summary>
		public List<Sensor> Sensors { get; } = new List<Sensor>();

		/// <summary>Simulator settings.</summary>
		public List<SimSettings> SimulatorSettings { get; } = new List<SimSettings>();

		/// <summary>Filter slides.</summary>
		public GarlarioSimFilterDefinition FilterDefinition { get; } = new GarlarioSimFilterDefinition();
	}

	/// <summary>
	/// Filter slide definition of a simulator: its filters and the two slide descriptions.
	/// </summary>
	public class GarlarioSimFilterDefinition : IEnumerable<FilterItemDef>
	{
		/// <summary>Description of the excitation slide.</summary>
		public string ExcitationSlideDescription { get; set; }

		/// <summary>Description of the emission slide.</summary>
		public string EmissionSlideDescription { get; set; }

		/// <summary>The filters.</summary>
		public List<FilterItemDef> Items { get; } = new List<FilterItemDef>();

		/// <summary>Adds a filter.</summary>
		public void Add(FilterItemDef item)
		{
			Items.Add(item);
		}

		/// <summary>Removes all filters.</summary>
		public void Clear()
		{
			Items.Clear();
		}

		/// <summary>Enumerates the filters.</summary>
		public IEnumerator<FilterItemDef> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	/// <summary>
	/// One filter of a simulated filter slide.
	/// </summary>
	public class FilterItemDef
	{
		/// <summary>Position key ("EX.1", "EM.2", ...).</summary>
		public string Key { get; set; }

		/// <summary>Filter type name.</summary>
		public string Type { get; set; }

		/// <summary>Name.</summary>
		public string Name { get; set; }

		/// <summary>Wavelength.</summary>
		public string Wavelength { get; set; }

		/// <summary>Bandwidth.</summary>
		public string Bandwidth { get; set; }

		/// <summary>Attenuation.</summary>
		public string Attenuation { get; set; }

		/// <summary>Usage.</summary>
		public string Usage { get; set; }

		/// <summary>Largest number of reads.</summary>
		public int MaxReads { get; set; }

		/// <summary>Expiry date (yyyymmdd).</summary>
		public int MaxDate { get; set; }

		/// <summary>Batch number.</summary>
		public string BatchNumber { get; set; }

		/// <summary>Order number.</summary>
		public string OrderNumber { get; set; }
	}
}
