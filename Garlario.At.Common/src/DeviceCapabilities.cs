namespace Garlario.At.Common
{
	/// <summary>
	/// Describes any special operating modes of a device.
	/// </summary>
	public class DeviceCapabilities
	{
		#region Public properties

		/// <summary>
		/// Determines if only a single label measurement is possible. If this
		/// is set, dependent parts of the UI will be removed.
		/// Default: false
		/// </summary>
		public bool SingleLabelMode
		{
			// Every flag is a plain stored value with no validation or change notification;
			// readers see a new value only when they query the property again.
			get
			{
				// Starts out false, so a new instance describes a device without this restriction
				// until the flag is set.
				return m_bSingleLabelMode;
			}
			set
			{
				m_bSingleLabelMode = value;
			}
		}

		/// <summary>
		/// Determines if only a single scan per well can be measured. The scan option
		/// will be removed from the UI.
		/// Default: false
		/// </summary>
		public bool SingleScanOnly
		{
			// Like the other flags here, this one is independent; setting it does not change
			// SingleLabelMode or any other flag.
			get
			{
				return m_bSingleScanOnly;
			}
			set
			{
				m_bSingleScanOnly = value;
			}
		}

		/// <summary>
		/// Determines if the device uses an externally defined G-factor.
		/// In this case module elements will not exchange this value between
		/// each other. Instead, they will use the value from the method.
		/// 
		/// Default: false
		/// </summary>
		public bool ExternalGFactor
		{
			// When true, the G-factor comes from the method rather than being passed between
			// module elements, as the summary above says.
			get
			{
				return m_bExternalGFactor;
			}
			set
			{
				m_bExternalGFactor = value;
			}
		}

		/// <summary>
		/// Determines if the device uses an externally defined output file
		/// that is a Microsoft Excel output file (.xls).
		/// </summary>
		public bool UseExcelOutput
		{
			// No default is documented here, but the backing field starts out false like the
			// others.
			get
			{
				return m_bUseExcelOutput;
			}
			set
			{
				m_bUseExcelOutput = value;
			}
		}

		/// <summary>
		/// Determines if the device uses blanking and can report errors in the
		/// blanking procedure.
		/// </summary>
		public bool BlankingErrors
		{
			// Starts out false; set it only for devices that perform blanking and report errors
			// from it.
			get
			{
				return m_bBlankingErrors;
			}
			set
			{
				m_bBlankingErrors = value;
			}
		}

		/// <summary>
		/// Determines if the device has control over hiding the blanking values in the case of a stripe
		/// instrument.
		/// </summary>
		public bool HideBlankingInStripe
		{
			// Only meaningful for stripe instruments; the field starts out false.
			get
			{
				return m_bHideBlankingInStripe;
			}
			set
			{
				m_bHideBlankingInStripe = value;
			}
		}

		#endregion
		#region Private member variables

		/// <summary>
		/// Holds the current value of the SingleLabelMode-property.
		/// </summary>
		private bool m_bSingleLabelMode = false;

		/// <summary>
		/// Holds the current value of the SingleScanOnly-property.
		/// </summary>
		private bool m_bSingleScanOnly = false;

		/// <summary>
		/// Holds the current value of the ExternalGFactor-property.
		/// </summary>
		private bool m_bExternalGFactor = false;

		/// <summary>
		/// Holds the current value of the UseExcelOutput-property.
		/// </summary>
		private bool m_bUseExcelOutput = false;

		/// <summary>
		/// Holds the current value of the BlankingErrors-property.
		/// </summary>
		private bool m_bBlankingErrors = false;

		/// <summary>
		/// Holds the current value of the HideBlankingInStripe-property.
		/// </summary>
		private bool m_bHideBlankingInStripe = false;

		#endregion		
	}
}
