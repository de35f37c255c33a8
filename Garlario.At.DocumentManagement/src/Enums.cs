namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Shaking movement. Each spelling the callers use names the same value; ROTATIONAL is the orbital movement.
	/// </summary>
	public enum ShakingMode
	{
		Linear = 0,
		linear = 0,
		LINEAR = 0,
		Orbital = 1,
		orbital = 1,
		ROTATIONAL = 1
	}

	/// <summary>
	/// Scan kind of a reading label. None, NoneScan, ModeScanNone, Single and Point all mean one reading per well at
	/// one wavelength pair (not a scan).
	/// </summary>
	public enum ScanMode
	{
		None = 0,
		NoneScan = 0,
		ModeScanNone = 0,
		Single = 0,
		Point = 0,
		ExScan = 1,
		EmScan = 2,
		EmExScan = 3,
		Scan3D = 4,
		SyncScan = 5,
		Multiple = 6
	}

	/// <summary>
	/// How the gain of a fluorescence label is found. GIVEN = Manual (gain given in the script);
	/// Optimal = OptimalOverRange.
	/// </summary>
	public enum GainMode
	{
		Manual = 0,
		GIVEN = 0,
		OptimalOverRange = 1,
		Optimal = 1,
		OptimalOverBorder = 2,
		OptimalOverPosition = 3,
		OnlyOptimizeInSelectedMeasrPos = 4,
		Link = 5,
		CalculatedFromWell = 6,
		ExtendedDynamicRange = 7
	}

	/// <summary>
	/// How the z-position of a fluorescence label is found.
	/// </summary>
	public enum ZPositionMode
	{
		Manual = 0,
		Absolute,
		Off,
		PositionalManual,
		GivenOrFromKinetic,
		RefAbsolute,
		FromScan,
		ZPositionScan,
		ZPositionOnly,
		ZPositionOnlyRatio,
		Automatic,
		CalculatedFrom,
		FromLabel
	}

	/// <summary>
	/// Kind of an injection. The front end's names are the server's: Standard = Normal = Inject,
	/// Kinetic = ScanT (inject during the scan), AutoRefill = Refill, FillPlate = Dispense.
	/// </summary>
	public enum InjectionType
	{
		Inject = 0,
		Standard = 0,
		Normal = 0,
		Dispense = 1,
		FillPlate = 1,
		Backflush = 2,
		Wash = 3,
		Prime = 4,
		Refill = 5,
		AutoRefill = 5,
		InitScanT = 6,
		ScanT = 7,
		Kinetic = 7,
		Reference = 8,
		SingleShot = 9,
		InjectorType5 = 10,
		InjectorType6 = 11,
		InjectorType7 = 12,
		CyclingMultWithFlash = 13
	}

	/// <summary>
	/// Way an injection is carried out; its name is passed to the injector.
	/// </summary>
	public enum InjectionMode
	{
		Standard = 0,
		KineticEveryWell,
		BottomUpNoPause,
		BottomUpWithPause,
		Discharge,
		Pipetting,
		Sequential
	}

	/// <summary>
	/// Shape of the well opening. Round = round, Rectangle = rectangle; oval is its own shape.
	/// </summary>
	public enum PlateWellTopShape
	{
		Round = 0,
		round = 0,
		Rectangle = 1,
		rectangle = 1,
		oval,
		ROMP,
		Square,
		RoundedSquare,
		Rounded,
		Hyper,
		Flat,
		Angular,
		Ring
	}

	/// <summary>
	/// Shape of the well bottom.
	/// </summary>
	public enum PlateWellBottomShape
	{
		Flat = 0,
		Round,
		Special,
		Undefined,
		V_Shape
	}
}
