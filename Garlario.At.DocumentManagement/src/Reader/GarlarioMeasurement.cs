using System;
using System.Collections;

namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// Root of a measurement script (GarlarioFile.FileFormat "Garlario.At.Measurement"); its items run in the order of Actions.
	/// </summary>
	public class GarlarioMeasurement : ItemListBase
	{
		public string MeasurementClass { get; set; }

		public MeasurementInfo MeasurementInfo { get; set; }
	}

	/// <summary>
	/// Description of a measurement script.
	/// </summary>
	public class MeasurementInfo
	{
		public string Description { get; set; }
	}

	/// <summary>
	/// A cycle the user starts by hand (one plate per run).
	/// </summary>
	public class MeasurementManualCycle : ItemListBase
	{
		public CycleType CycleType { get; set; }

		public int Number { get; set; }
	}

	/// <summary>
	/// A manual cycle over cuvettes, repeated while / until the expressions hold.
	/// </summary>
	public class MeasurementCuvetteManualCycle : ItemListBase
	{
		public int Number { get; set; }

		public string WhileExpression { get; set; }

		public string DowhileExpression { get; set; }
	}

	/// <summary>
	/// A cycle over the plates of the stacker.
	/// </summary>
	public class MeasurementStackerCycle : ItemListBase
	{
		public int Number { get; set; }
	}

	/// <summary>
	/// A kinetic cycle over the whole range: NrOfLoops runs (or runs during Duration when UseDuration), one per TimeSpan.
	/// </summary>
	public class MeasurementKinetic : ItemListBase
	{
		public int NrOfLoops { get; set; }

		public bool UseDuration { get; set; }

		public TimeSpan Duration { get; set; }

		public TimeSpan TimeSpan { get; set; }

		public TimeSpan MaxDeviation { get; set; }
	}

	/// <summary>
	/// A kinetic cycle run well by well.
	/// </summary>
	public class MeasurementWellKinetic : ItemListBase
	{
		public int NrOfLoops { get; set; }

		public bool UseDuration { get; set; }

		public TimeSpan Duration { get; set; }

		public TimeSpan TimeSpan { get; set; }

		public TimeSpan MaxDeviation { get; set; }
	}

	/// <summary>
	/// A plate movement; Command is sent to the reader.
	/// </summary>
	public class Movements : Base
	{
		public string Command { get; set; }
	}
}
