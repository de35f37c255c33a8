using System.Collections.Generic;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Specification step: which measurement on which plate the specification values apply to.
	/// </summary>
	public class GarlarioSpecification : Base
	{
		/// <summary>Plate name.</summary>
		public string Plate { get; set; }

		/// <summary>Plate type.</summary>
		public string PlateType { get; set; }

		/// <summary>Measurement type.</summary>
		public string MeasurementType { get; set; }

		/// <summary>Measurement mode.</summary>
		public string MeasureMode { get; set; }
	}

	/// <summary>
	/// One specification check with its parameters.
	/// </summary>
	public class GarlarioSpecificationItem : Base
	{
		/// <summary>Name of the check.</summary>
		public string Name { get; set; }

		/// <summary>Worksheet the results go to.</summary>
		public string ExcelSheet { get; set; }

		/// <summary>Parameters of the check.</summary>
		public List<KeyValue> Items { get; set; } = new List<KeyValue>();
	}

	/// <summary>
	/// A named text value.
	/// </summary>
	public class KeyValue
	{
		private KeyValue()
		{
		}

		/// <summary>Creates a named value.</summary>
		public KeyValue(string name, string value)
		{
			Name = name;
			Value = value;
		}

		/// <summary>Name.</summary>
		public string Name { get; private set; }

		/// <summary>Value.</summary>
		public string Value { get; set; }
	}

	/// <summary>
	/// A named number attached to a measured value (e.g. GAININDEX).
	/// </summary>
	public class KeyValueItem
	{
		/// <summary>Name.</summary>
		public string Name { get; set; }

		/// <summary>Value.</summary>
		public int Value { get; set; }
	}
}
