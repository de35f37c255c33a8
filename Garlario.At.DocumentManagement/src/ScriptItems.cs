using System;
using System.Collections;
using System.Collections.Generic;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Script item handed to an external handler (e.g. a kinetic pause request).
	/// </summary>
	public class CustomAction : Base
	{
		/// <summary>Data for the handler.</summary>
		public CustomData Data { get; set; }

		/// <summary>Text describing the action.</summary>
		public string Description { get; set; }
	}

	/// <summary>
	/// Named values of a custom action (bool, int, DateTime, string).
	/// </summary>
	public class CustomData : Base
	{
		private readonly Dictionary<string, object> m_oData = new Dictionary<string, object>();

		/// <summary>The values by name.</summary>
		public Dictionary<string, object> Data
		{
			get { return m_oData; }
		}
	}

	/// <summary>
	/// Runs its child items when the expression holds.
	/// </summary>
	public class Condition : ItemListBase
	{
		/// <summary>Condition text evaluated by the server.</summary>
		public string Expression { get; set; }
	}

	/// <summary>
	/// Runs its child items a number of times.
	/// </summary>
	public class Loop : ItemListBase
	{
		/// <summary>Number of runs.</summary>
		public int NrOfLoops { get; set; }
	}

	/// <summary>
	/// Reads the barcode of the plate.
	/// </summary>
	public class Barcode : Base
	{
		/// <summary>Side the barcode is read from.</summary>
		public string ReadingFrom { get; set; }
	}

	/// <summary>
	/// Incubation: waits a time while running its child items (Shaking, WaitTime, RemainingWaitTime).
	/// </summary>
	public class Incubation : ItemListBase
	{
		/// <summary>Incubation time.</summary>
		public TimeSpan TimeSpan { get; set; }

		/// <summary>Shortest incubation time.</summary>
		public TimeSpan MinTimeSpan { get; set; }

		/// <summary>Allowed deviation of the time.</summary>
		public TimeSpan MaxDeviation { get; set; }

		/// <summary>ID of the item the time is measured from (0: none).</summary>
		public int RefTimeID { get; set; }
	}

	/// <summary>
	/// Shakes the plate.
	/// </summary>
	public class Shaking : Base
	{
		/// <summary>Movement.</summary>
		public ShakingMode Mode { get; set; }

		/// <summary>Shaking time.</summary>
		public TimeSpan Time { get; set; }

		/// <summary>The shaking time (same as Time).</summary>
		[NotPersisted]
		public TimeSpan TimeSpan
		{
			get { return Time; }
			set { Time = value; }
		}

		/// <summary>Amplitude.</summary>
		public int Amplitude { get; set; }

		/// <summary>Frequency.</summary>
		public int Frequency { get; set; }

		/// <summary>Time to settle after shaking.</summary>
		public TimeSpan SettleTimeSpan { get; set; }

		/// <summary>Allowed deviation of the time.</summary>
		public TimeSpan MaxDeviation { get; set; }
	}

	/// <summary>
	/// Sets a temperature target.
	/// </summary>
	public class Temperature : Base
	{
		/// <summary>Heating module.</summary>
		public string Module { get; set; }

		/// <summary>On / off.</summary>
		public string Switch { get; set; }

		/// <summary>Target in tenths of a degree.</summary>
		public int Value { get; set; }
	}

	/// <summary>
	/// Waits until the temperature lies in a band.
	/// </summary>
	public class WaitTemperature : Base
	{
		/// <summary>Heating module.</summary>
		public string Module { get; set; }

		/// <summary>Lower limit in tenths of a degree.</summary>
		public int MinTemperature { get; set; }

		/// <summary>Upper limit in tenths of a degree.</summary>
		public int MaxTemperature { get; set; }

		/// <summary>Longest wait.</summary>
		public TimeSpan MaxWaitTimeSpan { get; set; }
	}

	/// <summary>
	/// Waits a time.
	/// </summary>
	public class WaitTime : Base
	{
		/// <summary>Wait time.</summary>
		public TimeSpan TimeSpan { get; set; }

		/// <summary>Allowed deviation of the time.</summary>
		public TimeSpan MaxDeviation { get; set; }

		/// <summary>ID of the item the time is measured from (0: none).</summary>
		public int RefTimeID { get; set; }

		/// <summary>Skip the wait in the last kinetic cycle.</summary>
		public bool IgnoreInLastCycle { get; set; }
	}

	/// <summary>
	/// Waits the time that remains of a time span.
	/// </summary>
	public class RemainingWaitTime : Base
	{
		/// <summary>Time span.</summary>
		public TimeSpan TimeSpan { get; set; }

		/// <summary>Allowed deviation of the time.</summary>
		public TimeSpan MaxDeviation { get; set; }

		/// <summary>ID of the item the time is measured from (0: none).</summary>
		public int RefTimeID { get; set; }

		/// <summary>Skip the wait in the last kinetic cycle.</summary>
		public bool IgnoreInLastCycle { get; set; }
	}

	/// <summary>
	/// A sample carrier (plate or cuvette) and the items run on it. Name is the file name of its plate definition.
	/// </summary>
	public abstract class CycleSampleCase : ItemListBase
	{
		/// <summary>Name of the plate definition (file name without extension).</summary>
		public string Name { get; set; }

		/// <summary>The plate definition of the carrier.</summary>
		public GarlarioPlateDefinition PlateDefinition { get; set; }
	}

	/// <summary>
	/// A plate.
	/// </summary>
	public class CyclePlate : CycleSampleCase
	{
		/// <summary>Name of the plate definition (same as Name).</summary>
		[NotPersisted]
		public string PlateName
		{
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>The plate carries a cover.</summary>
		public bool PlateWithCover { get; set; }
	}

	/// <summary>
	/// A cuvette.
	/// </summary>
	public class CycleCuvette : CycleSampleCase
	{
		/// <summary>Name of the cuvette definition (same as Name).</summary>
		[NotPersisted]
		public string CuvetteName
		{
			get { return Name; }
			set { Name = value; }
		}
	}

	/// <summary>
	/// Wells of a sample carrier and the items run on them. Range: "" or "*" whole plate, else blocks
	/// "A1~H12" / "A1:C3" separated by '|'.
	/// </summary>
	public abstract class SampleCaseRange : ItemListBase
	{
		/// <summary>Range text.</summary>
		public string Range { get; set; }

		/// <summary>Deep copy.</summary>
		public SampleCaseRange Clone()
		{
			return (SampleCaseRange) XmlPersistence.Read(GetXmlNode(new Garlario.At.Common.Xml.Document()));
		}
	}

	/// <summary>
	/// Wells of a plate.
	/// </summary>
	public class PlateRange : SampleCaseRange
	{
		/// <summary>Range chosen automatically.</summary>
		public bool Auto { get; set; }
	}

	/// <summary>
	/// Positions of a cuvette carrier.
	/// </summary>
	public class CuvetteRange : SampleCaseRange
	{
	}

	/// <summary>
	/// A measurement over a range (absorbance, fluorescence, luminescence, injection); its items are in Actions.
	/// </summary>
	public abstract class RangeMeasurement : ItemListBase
	{
		/// <summary>The child items (same list as Actions).</summary>
		[NotPersisted]
		public IList MeasurementActions
		{
			get { return m_oActions; }
		}

		/// <summary>Name of the measurement.</summary>
		public string Name { get; set; }
	}
}
