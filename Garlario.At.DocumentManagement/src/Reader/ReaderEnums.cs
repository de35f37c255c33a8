namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// Pattern of the reads inside one well; the name is parsed into the measurement server's grid pattern.
	/// </summary>
	public enum BeamGridType
	{
		none,
		virtualSlot,
		Single,
		Circle,
		FilledCircle,
		FilledSquare,
		Square,
		XLine,
		XYLine,
		YLine
	}

	/// <summary>
	/// Kind of a manual cycle.
	/// </summary>
	public enum CycleType
	{
		Manual,
		Measurement
	}

	/// <summary>
	/// Side of the plate the fluorescence is read from; the upper-cased name is sent to the reader.
	/// </summary>
	public enum ReadingMode
	{
		Top,
		Bottom
	}

	/// <summary>
	/// Mode of a measurement.
	/// </summary>
	public enum MeasurementMode
	{
		Scan
	}

	/// <summary>
	/// Named edge distances of MeasurementReading.BeamEdgeDistance ("AUTO" is the text the server reads).
	/// </summary>
	public enum BeamEdgeDistance
	{
		Automatic,
		AUTO = Automatic
	}

	/// <summary>
	/// How the G-factor of a polarization measurement is got (Manual = given in the script).
	/// </summary>
	public enum GFactorMode
	{
		GIVEN,
		Manual = GIVEN,
		MEASURE,
		MEASURE_REFERENCE,
		GFACTOR_SEPARATED,
		GFACTOR_MIXED
	}

	/// <summary>
	/// Dispense type of an injection stripe.
	/// </summary>
	public enum DispenseType
	{
	}
}
