/*
 * Groups three option objects used to show or print a plate: Excel values, preparation settings
 * and time management. Each is created together with the PlateSettings instance and can be
 * replaced through its setter, so callers may substitute their own instance. The setters accept
 * null, after which the matching getter returns null.
 */
using Garlario.At.Common;

namespace Garlario.At.Common.Results
{
	#region class PlateSettings

	/// <summary>
	/// Class encapsulates the plate settings to be displayed/printed  
	/// </summary>
	public class PlateSettings
	{     
		#region constructor

		public PlateSettings()
		{
            
		}

        #endregion

        #region properties

        public ExcelValues ExcelValues
        {
            get { return m_oExcelValues; }
            set { m_oExcelValues = value; }
        }
        private ExcelValues m_oExcelValues = new ExcelValues();

        public PrepareSettings PrepareSettings
        {
            get { return m_oPrepareSettings; }
            set { m_oPrepareSettings = value; }
        }
        private PrepareSettings m_oPrepareSettings = new PrepareSettings();

        public TimeManagement TimeManagement
        {
            get { return m_oTimeManagement; }
            set { m_oTimeManagement = value; }
        }
        private TimeManagement m_oTimeManagement = new TimeManagement();

        #endregion
    }

	#endregion
}
