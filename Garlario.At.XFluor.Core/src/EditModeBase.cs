/*
 * Holds the settings of one edit mode: its file type, its class label, the directory used for
 * opening and saving, and one on/off flag for each toolbox group and strip. The constructor does
 * nothing, so each flag keeps its field default until a derived mode's constructor runs after the
 * base and switches off what that mode does not offer, as EditModeCalibration does. Consumers only
 * read the flags. The instance holds no other state, and nothing checks that a group flag and its
 * strip flags agree. The directory is not stored per instance but is passed through to a shared
 * setting.
 */
namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// Defines the type of the current edit mode
	/// </summary>
	public class EditModeBase
	{
		/// <summary>
		/// Holds the enum's default value until a derived constructor assigns FileType.
		/// </summary>
		private XFluorFileType			m_eType;				// the type of the current edit mode

		// class string ....................
		private string					m_strClass = "";		// the corresponding class

		// group availability setting which groups and which stripes are available in that mode
		private bool					m_bHasGroupLabWare = true;
		private bool					m_bHasGroupMeasure = true;
		private bool					m_bHasGroupActions = true;
		private bool					m_bHasGroupKinetic = true;
		/// <summary>
		/// NanoQnt is the only group that defaults to off, so a mode must switch it on explicitly
		/// to offer it.
		/// </summary>
		private bool					m_bHasGroupNanoQnt = false;
		private bool					m_bHasGroupGeneral = true;
		/// <summary>
		/// Stacker is the only strip that defaults to off; every other strip starts enabled.
		/// </summary>
		private bool					m_bHasStripStacker = false;
		private bool					m_bHasStripPlate = true;
		private bool					m_bHasStripRange = true;
		private bool					m_bHasStripWell = true;
		private bool					m_bHasStripCuvette = true;
		private bool					m_bHasStripAbsFixed = true;
		private bool					m_bHasStripAbsScan = true;
		private bool					m_bHasStripFIFixed = true;
		private bool					m_bHasStripFIScan = true;
		private bool					m_bHasStripFP = true;
		private bool					m_bHasStripLumiFixed = true;
		private bool					m_bHasStripLumiDualColor = true;
		private bool					m_bHasStripHeating = true;
		private bool					m_bHasStripShaking = true;
		private bool					m_bHasStripInjection = true;
		private bool					m_bHasStripDispense = true;
		private bool					m_bHasStripMovePlate = true;
		private bool					m_bHasStripMoveCuvette = true;
		private bool					m_bHasStripKineticCycle = true;
		private bool					m_bHasStripKineticCondition = true;
		private bool					m_bHasStripComment = true;
		private bool					m_bHasStripUserRequenst = true;
		private bool					m_bHasStripWaitTimer = true;
		private bool					m_bHasStripWaitTemperature = true;
		private bool					m_bHasStripIncubation = true;

		//First nQ strip 1.4.0.
		private bool					m_bHasStripNqQuantify = true;
		/// <summary>
		/// Both nQ strips default to on even though their group defaults to off, because strip and
		/// group flags are independent.
		/// </summary>
		private bool					m_bHasStripNqLabelEff = true;

		#region constructor
		/// <summary>
		/// constructor.
		/// </summary>
		public EditModeBase()
		{
		}
		#endregion

		#region public methods
		/// <summary>
		/// set the type of the current edit mode.
		/// </summary>
		public XFluorFileType FileType
		{
			get	{ return m_eType; }
			set	{ m_eType = value; }
		}

		/// <summary>
		/// get and set the class for the current edit mode.
		/// </summary>
		public string Class
		{
			// Derived modes set this to their static ClassString right after FileType.
			get	{ return m_strClass; }
			set	{ m_strClass = value; }
		}

		/// <summary>
		/// get and set the initial directory for that edit mode. This is the initial directory
		/// to load and store the file in that directory.
		/// </summary>
		public virtual string InitialDirectory
		{
			// Reads a static application setting rather than instance state, so every mode that
			// does not override this shares one directory. EditModeMeasurement overrides it with
			// the same setting, and EditModeCalibration redirects it to GFactorDirectory.
			get { return XFluorSettings.OpenSaveDirectory; }
			// Writes straight through to the shared setting, so setting it on one instance changes
			// what every non-overriding instance returns.
			set { XFluorSettings.OpenSaveDirectory = value; }
		}

		/// <summary>
		/// Group availability settings for each edit mode
		/// </summary>
		public bool HasGroupLabWare
		{
			// Like every flag below, the setter stores any value without checks or change
			// notification, so readers see a change only when they next read the property.
			get { return m_bHasGroupLabWare; }
			set { m_bHasGroupLabWare = value; }
		}
		public bool HasGroupMeasure
		{
			get { return m_bHasGroupMeasure; }
			set { m_bHasGroupMeasure = value; }
		}
		public bool HasGroupActions
		{
			get { return m_bHasGroupActions; }
			set { m_bHasGroupActions = value; }
		}
		public bool HasGroupKinetic
		{
			get { return m_bHasGroupKinetic; }
			set { m_bHasGroupKinetic = value; }
		}
		public bool HasGroupGeneral
		{
			get { return m_bHasGroupGeneral; }
			set { m_bHasGroupGeneral = value; }
		}

		//First nQ group 1.4.0.
		public bool HasGroupNanoQnt
		{
			// Has to be set to true before the NanoQnt group is offered, because its field starts
			// false.
			get { return m_bHasGroupNanoQnt; }
			set { m_bHasGroupNanoQnt = value; }
		}
		
		/// <summary>
		/// Stripe availability settings for each edit mode
		/// </summary>
		public bool HasStripStacker
		{
			// Has to be set to true before the stacker strip is offered, because its field starts
			// false.
			get { return m_bHasStripStacker; }
			set { m_bHasStripStacker = value; }
		}
		public bool HasStripPlate
		{
			get { return m_bHasStripPlate; }
			set { m_bHasStripPlate = value; }
		}
		public bool HasStripRange
		{
			get { return m_bHasStripRange; }
			set { m_bHasStripRange = value; }
		}
		public bool HasStripWell
		{
			get { return m_bHasStripWell; }
			set { m_bHasStripWell = value; }
		}
		public bool HasStripCuvette
		{
			get { return m_bHasStripCuvette; }
			set { m_bHasStripCuvette = value; }
		}
		public bool HasStripAbsFixed
		{
			get { return m_bHasStripAbsFixed; }
			set { m_bHasStripAbsFixed = value; }
		}
		public bool HasStripFIFixed
		{
			get { return m_bHasStripFIFixed; }
			set { m_bHasStripFIFixed = value; }
		}
		public bool HasStripFIScan
		{
			get { return m_bHasStripFIScan; }
			set { m_bHasStripFIScan = value; }
		}
		public bool HasStripAbsScan
		{
			get { return m_bHasStripAbsScan; }
			set { m_bHasStripAbsScan = value; }
		}
		public bool HasStripFP
		{
			get { return m_bHasStripFP; }
			set { m_bHasStripFP = value; }
		}
		public bool HasStripLumiFixed
		{
			get { return m_bHasStripLumiFixed; }
			set { m_bHasStripLumiFixed = value; }
		}
		public bool HasStripLumiDualColor
		{
			get { return m_bHasStripLumiDualColor; }
			set { m_bHasStripLumiDualColor = value; }
		}
		public bool HasStripHeating
		{
			get { return m_bHasStripHeating; }
			set { m_bHasStripHeating = value; }
		}
		public bool HasStripShaking
		{
			get { return m_bHasStripShaking; }
			set { m_bHasStripShaking = value; }
		}
		public bool HasStripInjection
		{
			get { return m_bHasStripInjection; }
			set { m_bHasStripInjection = value; }
		}
		public bool HasStripDispense
		{
			get { return m_bHasStripDispense; }
			set { m_bHasStripDispense = value; }
		}

		/// <summary>
		/// Plate and cuvette movement are separate flags, so a mode can keep MovePlate while
		/// dropping MoveCuvette, as the calibration mode does.
		/// </summary>
		public bool HasStripMovePlate
		{
			get { return m_bHasStripMovePlate; }
			set { m_bHasStripMovePlate = value; }
		}
		public bool HasStripMoveCuvette
		{
			get { return m_bHasStripMoveCuvette; }
			set { m_bHasStripMoveCuvette = value; }
		}
		public bool HasStripKineticCycle
		{
			get { return m_bHasStripKineticCycle; }
			set { m_bHasStripKineticCycle = value; }
		}
		/// <summary>
		/// Kinetic strips are switched separately from HasGroupKinetic; the calibration mode clears
		/// the group and both kinetic strips.
		/// </summary>
		public bool HasStripKineticCondition
		{
			get { return m_bHasStripKineticCondition; }
			set { m_bHasStripKineticCondition = value; }
		}
		public bool HasStripComment
		{
			get { return m_bHasStripComment; }
			set { m_bHasStripComment = value; }
		}
		public bool HasStripUserRequenst
		{
			get { return m_bHasStripUserRequenst; }
			set { m_bHasStripUserRequenst = value; }
		}
		public bool HasStripWaitTimer
		{
			get { return m_bHasStripWaitTimer; }
			set { m_bHasStripWaitTimer = value; }
		}
		public bool HasStripWaitTemperature
		{
			get { return m_bHasStripWaitTemperature; }
			set { m_bHasStripWaitTemperature = value; }
		}
		public bool HasStripIncubation
		{
			get { return m_bHasStripIncubation; }
			set { m_bHasStripIncubation = value; }
		}
		
		//First nQ stripes 1.4.0
		public bool HasStripNqQuantify
		{
			// Defaults to true, so a mode that enables the NanoQnt group gets this strip unless it
			// clears the flag.
			get { return m_bHasStripNqQuantify; }
			set { m_bHasStripNqQuantify = value; }
		}

		/// <summary>
		/// Defaults to true, so it is offered along with NanoQuantify whenever the NanoQnt group is
		/// enabled.
		/// </summary>
		public bool HasStripNqLabelEff
		{
			get { return m_bHasStripNqLabelEff; }
			set { m_bHasStripNqLabelEff = value; }
		}
		#endregion
	}
}
