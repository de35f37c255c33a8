/*
 * Simulates an instrument's command protocol. Filter slide definitions are kept in the shared
 * m_Filters collection under keys prefixed LUM., EX. and EM., and can be saved to or restored from
 * XML files in a Filter folder or from a SimulatorModel. Command handlers follow a common pattern:
 * they check the parameters from GetParams, set the Busy status, answer through SetAnswer,
 * SetOkAnswer or SetErrorAnswer, and return to StandBy. Terminate and macro playback instead start
 * a worker on m_threadProcessing, and that worker sets the final status itself, also when it is
 * interrupted, aborted or hits an exception. Macros are recorded as command strings in m_Macro and
 * replayed one by one through HandleCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Threading;
using System.Windows.Forms;

using log4net;

using Garlario.At.Common; 
using Garlario.At.Common.Controls;
using Garlario.At.Communication.Common;
using Garlario.At.Communication.Port.SIM.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;


namespace Garlario.At.Communication.Port.SIM.Common
{
	public abstract partial class CommonSimulator : ISimulator
	{
        #region constants
        /// <summary>
        /// Folder holding the filter definitions.
        /// </summary>
        private const string FILTERFOLDER = "Filter";

        private const int m_iMaxErrors = 20;

        private const string STRING_ASK_AVAILABLECHANNELS = "AVAILABLECHANNELS";

        /// <summary>
        /// Matches the two injector names defined next, A and B.
        /// </summary>
        private const int INJECTOR_COUNT = 2;

        protected const string INJECTOR_NAME_A = "A";

        protected const string INJECTOR_NAME_B = "B";

        /// <summary>
        /// The same text "VOL" serves both as a range command here and as a parameter name further
        /// down.
        /// </summary>
        private const string SUPPORTED_RANGECOMMAND_SPEED = "SPEED";

        private const string SUPPORTED_RANGECOMMAND_VOLUME = "VOL";

        private const string SUPPORTED_RANGECOMMAND_MODE = "MODE";

        private const string SUPPORTED_RANGECOMMAND_PRIMED = "PRIMED";

        private const string SUPPORTED_RANGECOMMAND_WASTE = "WASTE";

        /// <summary>
        /// Kept apart from the shorter "VOL" range command; a request must use the full word to
        /// reach this entry.
        /// </summary>
        private const string SUPPORTED_RANGECOMMAND_PISTONVOLUME = "VOLUME";

        /// <summary>
        /// Equals the number of range command constants above: SPEED, VOL, MODE, PRIMED, WASTE and
        /// VOLUME.
        /// </summary>
        private const int ISUPPORTED_RANGECOMMANDS = 6;

        private const string SUPPORTED_INJECTIONTYPE_DISPENSE = "DISPENSE";

        private const string SUPPORTED_INJECTIONTYPE_PRIME = "PRIME";

        private const string SUPPORTED_INJECTIONTYPE_RINSE = "RINSE";

        private const string SUPPORTED_INJECTIONTYPE_REFILL = "REFILL";

        private const string SUPPORTED_INJECTIONTYPE_BACKFLUSH = "BACKFLUSH";

        /// <summary>
        /// Equals the number of injection type constants above: DISPENSE, PRIME, RINSE, REFILL and
        /// BACKFLUSH.
        /// </summary>
        private const int ISUPPORTED_RANGETYPES = 5;

        private const string SUPPORTED_PARAMETER_CHANNEL = "CHA";

        private const string SUPPORTED_PARAMETER_TYPE = "TYPE";

        private const string SUPPORTED_PARAMETER_VOLUME = "VOL";

        private const string SUPPORTED_PARAMETER_SPEED = "SPEED";

        private const string SUPPORTED_PARAMETER_MODE = "MODE";

        private const string SUPPORTED_PARAMETER_PRIMED = "PRIMED";

        /// <summary>
        /// Equals the number of parameter constants above: CHA, TYPE, VOL, SPEED, MODE and PRIMED.
        /// </summary>
        private const int ISUPPORTED_PARAMETERS = 6;

        private const int ISUPPORTED_REQUESTS = 4;

        private const int ISUPPORTEDVOLUME_REQUESTS = 5;

        private const string DELIMITER = ",";

        private const string PARALLEL_USE = "&";

        private const string SEQUENTIAL_USE = "|";

        private const string BLANK = " ";

        private const string ONLYONECHANNEL_INUSE = "1";

        private const string PRIMED_ANSWER_YES = "YES";

        private const string PRIMED_ANSWER_NO = "NO";

        private const string SET_WASTETUBE_EMPTY = "EMPTY";
        #endregion constants

        private NotifyIconForm	m_notifyIconForm;

        /// <summary>
        /// The main form caption.
        /// </summary>
		protected string m_sNotifyIconCaption;

        /// <summary>
        /// The TrayBalloonTip text.
        /// </summary>
		protected string m_sNotifyIconBalloonTip;

        /// <summary>
        /// flag increase values 
        /// </summary>
        private bool m_bIncreaseValues;

        /// <summary>
        /// the exponent which is used to increase values
        /// </summary>
        private int m_iCurrentExponent;

        /// <summary>
        /// Simulator Device
        /// </summary>
	    protected SimulatorDevice m_oSimulatorDevice;

        /// <summary>
        /// ranges
        /// </summary>
		private Ranges					m_Ranges;

        /// <summary>
        /// Read mode
        /// </summary>
		protected READMODE m_eReadMode;

        /// <summary>
        /// CommandMode
        /// </summary>
		protected CommandMode m_CommandMode;

        /// <summary>
        /// Receive mode
        /// </summary>
	    protected ReceiveMode				m_eReceiveMode;

        /// <summary>
        /// Simulator name
        /// </summary>
        protected string					m_sName;

        /// <summary>
        /// The reception thread.
        /// </summary>
		protected Thread						m_threadProcessing;	

        /// <summary>
        /// flash counter
        /// </summary>
	    private NumValue m_Timer;

        /// <summary>
        /// delay counter
        /// </summary>
	    private NumValue m_TimerWait;

        /// <summary>
        /// Motor Number
        /// </summary>
		protected int											m_iModulMotorNumber;

        /// <summary>
        /// Motor Name
        /// </summary>
		protected string										m_sModulMotorName;

        /// <summary>
        /// Measurement Settings
        /// </summary>
		private MeasurementSettings								m_MeasurementSetttings;


        /// <summary>
        /// The macro buffer.
        /// </summary>
		private List<string>[]									m_Macro;

		/// <summary>
		/// Module number containing the 24 kB free memory.
		/// </summary>
		protected int											m_iMemoryModuleNumber;
	
		/// <summary>
		/// Address of the 24 kB free memory.
		/// </summary>
		protected int											m_iMemoryAddress;
	
		/// <summary>
		/// Size of the 24 kB free memory.
		/// </summary>
		protected int											m_iMemoryCount;

        #region Download variables
        /// <summary>
        /// Download Module Number
        /// </summary>
        private int m_iDownloadModuleNumber;

        /// <summary>
        /// Download Memory
        /// </summary>
        private string m_sDownloadMemory;

        /// <summary>
        /// Download length
        /// </summary>
        private int m_iDownloadLength;

        /// <summary>
        /// Download Counter
        /// </summary>
        private int m_iDownloadCounter;

        /// <summary>
        /// Download DataLength
        /// </summary>
        private int m_iDownloadDataLength;

        /// <summary>
        /// Download offset
        /// </summary>
        private int m_iDownloadOffset;
        #endregion Download variables
		

        /// <summary>
        /// Simulator serial number
        /// </summary>
	    private string					m_sSerialNumber;

        /// <summary>
        /// Simulator port type
        /// </summary>
	    private string m_sPortType;

        /// <summary>
        /// Simulator port description
        /// </summary>
	    private string m_sPortDescription;

        /// <summary>
        /// Lock
        /// </summary>
	    private FileStream				m_oLocker;

        /// <summary>
        /// Binary data header
        /// </summary>
        protected BinaryDataHeader				m_BinaryDataHeader;
		
		/// <summary>
		/// Measurement is prepared
		/// </summary>
		protected bool							m_bMeasurementPrepared;

        /// <summary>
        /// Filter Definition
        /// </summary>
	    private GarlarioSimFilterDefinition m_oFilterDefinition;

        /// <summary>
        /// Model
        /// </summary>
	    private SimulatorModel m_oModel;

        /// <summary>
        /// Configuration loaded
        /// </summary>
	    private bool					m_bConfigurationLoaded;

        /// <summary>
        /// Dump length
        /// </summary>
        private int m_iDumpLength;

        /// <summary>
        /// Dump DataLength
        /// </summary>
        private int m_iDumpDataLength;

        /// <summary>
        /// Dump counter
        /// </summary>
        private int m_iDumpCounter;

        /// <summary>
        /// Dump memory
        /// </summary>
        private string m_sDumpMemory;

        /// <summary>
        /// Scan counter
        /// </summary>
        protected int m_iScanCounter;

        /// <summary>
        /// Application-external configuration field
        /// </summary>
		protected NumValue		m_NumberOfReadsLimit;

        /// <summary>
        /// Application-external configuration field
        /// </summary>
		protected NumValue		m_ReadingSpeedLimit;

		/// <summary>
		/// The list of supported range commands.
		/// Commands may differ from the specification. For example, the VOL command is neither specified as a
		/// range command nor supported by registers. In Magellan, however, this command is supported for the
		/// injectors.
		/// </summary>
        private string[] m_sArSupportedRangeCommands;
	 
        /// <summary>
        /// Supported injection types.
        /// </summary>
        private string[] m_sArSupportedInjectionTypes;

        /// <summary>
        /// Parameters.
        /// </summary>
        private string[] m_sArSupportedParameters;	

        /// <summary>
        /// Requests.
        /// </summary>
        private string[] m_sArSupportedRequests;	

        /// <summary>
        /// Volume requests.
        /// </summary>
        private string[] m_sArSupportedVolumeRequests;

        /// <summary>
        /// Injector configuration
        /// </summary>
		protected InjectorConfiguration m_InjectorConfiguration;

        /// <summary>
        /// Initialized
        /// </summary>
		private bool m_bInitialized;

        /// <summary>
        /// SimulateInit
        /// </summary>
        private bool m_bSimulateInitError;

        /// <summary>
        /// Beam
        /// </summary>
	    private int m_iBeam;
        
        /// <summary>
        /// Integrationtime being feed forward to the firmware for calculating the total processing time
        /// </summary>
        protected int[] m_iIntegrationTime;

        /// <summary>
        /// Lagtime
        /// </summary>
        protected int[] m_iLagTime;

        /// <summary>
        /// ReadDelay
        /// </summary>
        protected int[] m_iReadDelay;

        /// <summary>
        /// Flash time
        /// </summary>
        protected int[] m_iFlashTime;

        /// <summary>
        /// Dark time
        /// </summary>
        protected int[] m_iDarkTime;

        /// <summary>
        /// Returns the simulator definition.
        /// </summary>
        /// <returns>simulator definition</returns>
        protected abstract string GetSimulatorDefinition();

        #region command answers
        /// <summary>
        /// Reset command answer
        /// </summary>
        private void ProcessCommandReset()
        {   
        }
        #endregion command answers

        #region FilterSlideHandling
        /// <summary>
        /// Save the filter to file...
        /// </summary>
        private void SaveFilterToFile()
        {
            // Getting the folder path also creates the Filter folder if it does not exist yet.
            string sFilterPath = GetConfigFilterFilePath();

            GarlarioSimFilterDefinition filterDefinition = new GarlarioSimFilterDefinition();

            filterDefinition.EmissionSlideDescription = m_sEmissionFilterSlideDescription;
            filterDefinition.ExcitationSlideDescription = m_sExcitationFilterSlideDescription;

// Only excitation and emission entries are written; LUM entries stay in memory and are rebuilt by
// InitializeFilters. Attenuation is not among the copied fields in this overload.
string sKey;
            foreach (KeyValuePair<string, Filter> pFilter in m_Filters)
            {
                sKey = pFilter.Key;
                if (sKey.StartsWith("EM") || sKey.StartsWith("EX"))
                {   
                    FilterItemDef filterItemDefinition = new FilterItemDef();
                    filterItemDefinition.Bandwidth    = pFilter.Value.Bandwidth.ToString();
                    filterItemDefinition.BatchNumber  = pFilter.Value.BatchNumber;
                    filterItemDefinition.Key          = pFilter.Key;
                    filterItemDefinition.MaxDate      = (int)pFilter.Value.MaxDate.Value;
                    filterItemDefinition.MaxReads     = (int)pFilter.Value.MaxReads.Value;
                    filterItemDefinition.Name         = pFilter.Value.Name;
                    filterItemDefinition.OrderNumber  = pFilter.Value.OrderNumber;
                    filterItemDefinition.Type         = pFilter.Value.Type;
                    filterItemDefinition.Usage        = pFilter.Value.Usage.Value;
                    filterItemDefinition.Wavelength   = pFilter.Value.Wavelength.ToString();

                    filterDefinition.Add(filterItemDefinition);
                }
            }
                
            // The filter definition is wrapped in a file object with format name and version
            // metadata, so the loader can check the content type when it reads the file back.
            GarlarioFile garlarioFile = new GarlarioFile();

            {
                    Garlario.At.DocumentManagement.FileInfo fileInfo = new Garlario.At.DocumentManagement.FileInfo();

                    fileInfo.InfoCreatedAt = System.DateTime.Now;
                    fileInfo.InfoCreatedFrom = m_sAlias;
                    fileInfo.InfoCreatedWith = "System";
                    fileInfo.InfoDescription = 
                        "Filter slide definition for simulation mode";
                    fileInfo.InfoVersion = "1.0";
                    
                    garlarioFile.FileFormat = "GarlarioSimFilterDefinition";
                    garlarioFile.FileVersion = "1.0";
                    garlarioFile.GarlarioFileInfo = fileInfo;
                    garlarioFile.DocumentContent = filterDefinition;

                    // The file name is the current filter name plus .xml, the same name
                    // LoadFilterFromFile builds, so a saved slide can be reloaded by selecting
                    // that name.
                    string sPath = Path.Combine(sFilterPath,
                        String.Format("{0}.xml", m_sFiltername));

                    //Save filter file
                    if (File.Exists(sPath))
                    {
                        // Any existing file of that name is removed first, so the new definition
                        // replaces it completely.
                        File.Delete(sPath);
                    }

                    FileHandling.Save(garlarioFile, sPath);
            }
        }

        /// <summary>
        /// Save the filter to file...
        /// </summary>
        private void SaveFilterToFile(string sFilterCategory)
        {
            // Same as the parameterless version, but only keys starting with sFilterCategory are
            // written. For example, "EX" writes only the excitation entries, and because the file
            // name is still m_sFiltername, that file then holds no EM entries.
            string sFilterPath = GetConfigFilterFilePath();

            GarlarioSimFilterDefinition filterDefinition = new GarlarioSimFilterDefinition();

            filterDefinition.EmissionSlideDescription = m_sEmissionFilterSlideDescription;
            filterDefinition.ExcitationSlideDescription = m_sExcitationFilterSlideDescription;

            string sKey;
            foreach (KeyValuePair<string, Filter> pFilter in m_Filters)
            {
                sKey = pFilter.Key;
                if (sKey.StartsWith(sFilterCategory))
                {
                    FilterItemDef filterItemDefinition = new FilterItemDef();
                    filterItemDefinition.Bandwidth    = pFilter.Value.Bandwidth.ToString();
                    filterItemDefinition.BatchNumber  = pFilter.Value.BatchNumber;
                    filterItemDefinition.Key          = pFilter.Key;
                    filterItemDefinition.MaxDate      = (int)pFilter.Value.MaxDate.Value;
                    filterItemDefinition.MaxReads     = (int)pFilter.Value.MaxReads.Value;
                    filterItemDefinition.Name         = pFilter.Value.Name;
                    filterItemDefinition.OrderNumber  = pFilter.Value.OrderNumber;
                    filterItemDefinition.Type         = pFilter.Value.Type;
                    filterItemDefinition.Usage        = pFilter.Value.Usage.Value;
                    filterItemDefinition.Wavelength   = pFilter.Value.Wavelength.ToString();

                    filterDefinition.Add(filterItemDefinition);
                }
            }

            GarlarioFile garlarioFile = new GarlarioFile();

            {
                    Garlario.At.DocumentManagement.FileInfo fileInfo = new Garlario.At.DocumentManagement.FileInfo();

                    fileInfo.InfoCreatedAt = System.DateTime.Now;
                    fileInfo.InfoCreatedFrom = m_sAlias;
                    fileInfo.InfoCreatedWith = "System";
                    fileInfo.InfoDescription = 
                        "Filter slide definition for simulation mode";
                    fileInfo.InfoVersion = "1.0";
                    
                    garlarioFile.FileFormat = "GarlarioSimFilterDefinition";
                    garlarioFile.FileVersion = "1.0";
                    garlarioFile.GarlarioFileInfo = fileInfo;
                    garlarioFile.DocumentContent = filterDefinition;

                    string sPath = Path.Combine(sFilterPath,
                        String.Format("{0}.xml", m_sFiltername));

                    //Save filter file
                    if (File.Exists(sPath))
                    {
                        File.Delete(sPath);
                    }

                    FileHandling.Save(garlarioFile, sPath);
            }
        }

        /// <summary>
        /// Save the filter to file...
        /// </summary>
        private void SaveFilterToModel(SimulatorModel oModel)
        {
            string sFilterPath = GetConfigFilterFilePath();

            // The model's existing definition object is emptied and then refilled in place, so
            // anything holding a reference to oModel.FilterDefinition sees the new items.
            oModel.FilterDefinition.Clear();

            GarlarioSimFilterDefinition filterDefinition = oModel.FilterDefinition;

            // The slide descriptions flow from the model into the simulator fields, while the
            // filter items below flow from the simulator into the model.
            m_sEmissionFilterSlideDescription   = filterDefinition.EmissionSlideDescription;
            m_sExcitationFilterSlideDescription = filterDefinition.ExcitationSlideDescription;

            string sKey;
            foreach (KeyValuePair<string, Filter> pFilter in m_Filters)
            {
                sKey = pFilter.Key;
                if (sKey.StartsWith("EM") || sKey.StartsWith("EX"))
                {   
                    FilterItemDef filterItemDefinition = new FilterItemDef();

                    filterItemDefinition.Wavelength   = pFilter.Value.Wavelength.ToString();
                    filterItemDefinition.Bandwidth    = pFilter.Value.Bandwidth.ToString();
                    // Attenuation is included here, unlike in the file-saving versions.
                    filterItemDefinition.Attenuation  = pFilter.Value.Attenuation.ToString();
                    filterItemDefinition.Usage        = pFilter.Value.Usage.Value;
                    filterItemDefinition.Type         = pFilter.Value.Type;
                    filterItemDefinition.BatchNumber  = pFilter.Value.BatchNumber;
                    filterItemDefinition.Key          = pFilter.Key;
                    filterItemDefinition.MaxDate      = (int)pFilter.Value.MaxDate.Value;
                    filterItemDefinition.MaxReads     = (int)pFilter.Value.MaxReads.Value;
                    filterItemDefinition.Name         = pFilter.Value.Name;
                    filterItemDefinition.OrderNumber  = pFilter.Value.OrderNumber ;

                    filterDefinition.Add(filterItemDefinition);
                }
            }
        }

        /// <summary>
        /// Shows a dynamic Window for selection of the filterslide.
        /// The simulation will be restarted to load the selected filter slide
        /// 
        /// </summary>
        private void ShowFilterDialog()
        {
            // The selection dialog runs on its own thread, so the command that triggers it returns
            // at once without waiting for the user.
            Thread threadFilterSelection = new Thread(new ThreadStart(ShowFilterListThread));

            threadFilterSelection.Name = "Show filter list thread";

            // make sure the thread has the same culture as the main thread
            threadFilterSelection.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            // The thread is started and not joined; the filter is loaded later, whenever the user
            // confirms a selection.
            threadFilterSelection.Start();
        }

        /// <summary>
        /// Get the applications file path
        /// </summary>
        /// <returns></returns>
        private string GetConfigFilterFilePath()
        {
            string sConfigFilePath = GetConfigFilePath();

            // All filter slide files live in the Filter subfolder of the configuration path.
            sConfigFilePath = Path.Combine(sConfigFilePath, FILTERFOLDER);

            if (!Directory.Exists(sConfigFilePath))
            {
                Directory.CreateDirectory(sConfigFilePath);
            }

            return sConfigFilePath;
        }

        /// <summary>
        /// Returns all filter files.
        /// </summary>
        /// <returns></returns>
        private string[] GetFilterList()
        {
            string sFilterPath = GetConfigFilterFilePath();
            
            // Only .xml files directly in the folder count; subfolders are not searched.
            string [] sArFilter = Directory.GetFiles(sFilterPath, "*.xml", SearchOption.TopDirectoryOnly);

            StringCollection sCollection = new StringCollection();
            
            foreach (string sFilter in sArFilter)
            {
                sCollection.Add(Path.GetFileNameWithoutExtension(sFilter));
            }

            // The bare names are copied back over the full paths in the same array. Both have one
            // entry per file, so each path is replaced, e.g. "...\Filter\Plate1.xml" becomes
            // "Plate1".
            sCollection.CopyTo(sArFilter, 0);

            return sArFilter;
        }

        /// <summary>
        /// Filter list thread to show the filter list...
        /// </summary>
        private void ShowFilterListThread()
        {
            // ShowDialog blocks this worker thread until the user closes the form.
            FormFilterSelection formFilterSelection = new FormFilterSelection(GetFilterList());
            
            // Whether the user confirms or cancels, module 3 is set back to the IN position
            // afterwards.
            if (DialogResult.OK == formFilterSelection.ShowDialog())
            {
                // The chosen name becomes the base of the file name that LoadFilterFromFile reads.
                m_sFiltername = formFilterSelection.SelectedFilter;
                
                this.LoadFilterFromFile();
            }

            //Set the filter wheel back to IN position
            m_Moduls[3].LogicalPosition = "IN";
        }

        /// <summary>
        /// Loads the specified filter from disk...
        /// </summary>
        private void LoadFilterFromFile()
        {
            string sPath;

            GarlarioFile garlarioFile = new GarlarioFile();

            string sFilterFile;

            string sFilterPath = GetConfigFilterFilePath();

            // The path is built the same way the save methods build it: the filter name plus .xml
            // inside the Filter folder.
            sPath = m_sFiltername + ".xml";

            sFilterFile = Path.Combine(sFilterPath, sPath);

            //Load filter file
            if (File.Exists(sFilterFile))
            {   
                garlarioFile = FileHandling.Load(sFilterFile);

                // The "as" cast yields null when the file holds some other document type, which is
                // reported below instead of throwing.
                GarlarioSimFilterDefinition filterDefinition = garlarioFile.DocumentContent as GarlarioSimFilterDefinition;

                if (filterDefinition == null)
                {
                    // Error 204 is answered and the current filters are left untouched, because
                    // the EX/EM entries are removed only in the valid branch.
                    SetErrorAnswer(
                        204, 
                        String.Format("Invalid Filter definition file: {0}", sFilterFile));
                }
                else
                {
                    m_sEmissionFilterSlideDescription   = filterDefinition.EmissionSlideDescription;
                    m_sExcitationFilterSlideDescription = filterDefinition.ExcitationSlideDescription;

                    //Remove exitation / emission filters from filter dictionary
                    RemoveExEmFilterFromFilterArray();
            
                    foreach (FilterItemDef filterIntemDefinition in filterDefinition)
                    {
                         
                        // The Type text must match a FilterType member name exactly, or Enum.Parse
                        // throws.
                        Filter.FilterType eFilterType = 
                            (Filter.FilterType)Enum.Parse(typeof(CommonSimulator.Filter.FilterType), 
                            filterIntemDefinition.Type);

                        Filter filter = new Filter(eFilterType,
                                filterIntemDefinition.Name,
                                filterIntemDefinition.Wavelength,
                                filterIntemDefinition.Bandwidth,
                                filterIntemDefinition.Attenuation,
                                filterIntemDefinition.Usage,
                                filterIntemDefinition.MaxReads,
                                filterIntemDefinition.MaxDate,
                                filterIntemDefinition.BatchNumber, 
                                filterIntemDefinition.OrderNumber);

                        m_Filters.Add(filterIntemDefinition.Key, filter);   
                    }
                }
            }
            else
            {
                // With no file for the selected name, the slide is reset to the built-in defaults
                // instead.
                RemoveExEmFilterFromFilterArray();
                this.WriteDefaultExEmFilterSettings();
            }
        }

        /// <summary>
        /// Load filter from model...
        /// </summary>
        /// <param name="oModel">The simulation model</param>
        private void LoadFilterFromModel(SimulatorModel oModel)
        {
            //Load filter file
            if (oModel.FilterDefinition != null)
            {
                // Mirrors LoadFilterFromFile, but takes the definition from the model instead of a
                // file; a null definition falls back to the defaults.
                GarlarioSimFilterDefinition filterDefinition = oModel.FilterDefinition;

                m_sEmissionFilterSlideDescription   = filterDefinition.EmissionSlideDescription;
                m_sExcitationFilterSlideDescription = filterDefinition.ExcitationSlideDescription;

                //Remove exitation / emission filters from filter dictionary
                RemoveExEmFilterFromFilterArray();
                
                foreach (FilterItemDef filterIntemDefinition in filterDefinition)
                {
                    Filter.FilterType eFilterType = 
                        (Filter.FilterType)Enum.Parse(typeof(CommonSimulator.Filter.FilterType), 
                        filterIntemDefinition.Type);

                    Filter filter = new Filter(eFilterType,
                        filterIntemDefinition.Name,
                        filterIntemDefinition.Wavelength,
                        filterIntemDefinition.Bandwidth,
                        filterIntemDefinition.Attenuation,
                        filterIntemDefinition.Usage,
                        filterIntemDefinition.MaxReads,
                        filterIntemDefinition.MaxDate,
                        filterIntemDefinition.BatchNumber, 
                        filterIntemDefinition.OrderNumber);

                    m_Filters.Add(filterIntemDefinition.Key,filter);   
                }
            }
            else
            {
                // Same fallback as for a missing file: the EX/EM entries are cleared and the
                // default slide is written.
                RemoveExEmFilterFromFilterArray();
                this.WriteDefaultExEmFilterSettings();
            }
        }

		/// <summary>
		/// Initializes the filters
		/// </summary>
		protected virtual void InitializeFilters()
		{
		    //First initialize the filter used by luminenscence measurements
		    Random rnd = new Random(Environment.TickCount);	

            // There are seven luminescence entries, LUM.0 to LUM.6. Batch and order numbers are
            // random strings, so they differ between runs.
            m_Filters.Add("LUM.0", new Filter(Filter.FilterType.LUM, "Green", "5250", "300", "0",
                "BRET", 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("LUM.1", new Filter(Filter.FilterType.LUM, "Magenta", "40672", "1000", "0",
                "BRET", 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("LUM.2", new Filter(Filter.FilterType.LUM, "OD1", "0", "0", "10000",
                "OD", 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("LUM.3", new Filter(Filter.FilterType.LUM, "None", "0", "0", "0",
                SET_WASTETUBE_EMPTY, 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("LUM.4", new Filter(Filter.FilterType.LUM, "Green1", "5500", "550", "0",
                "BRET", 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("LUM.5", new Filter(Filter.FilterType.LUM, "Blue1", "4750", "0", "0",
                "BRET", 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("LUM.6", new Filter(Filter.FilterType.LUM, "Automatic", "0", "0", "0",
                "AUTOMATIC", 99999999, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            
            // The default excitation and emission slide is added after the LUM entries.
            this.WriteDefaultExEmFilterSettings();
		}

        /// <summary>
        /// Write standard Emmission / Exitation filter settings
        /// </summary>
        private void WriteDefaultExEmFilterSettings()
        {
            //Then initialize the filters to be handlet by one of the two filter slides
            Random rnd = new Random(Environment.TickCount);	
            
            // Adds four excitation entries, EX.0 to EX.3, and four emission entries, EM.0 to EM.3,
            // without removing anything first. The other callers in this code therefore call
            // RemoveExEmFilterFromFilterArray before calling this.
            m_Filters.Add("EX.0", new Filter(Filter.FilterType.FI, "Filter_1", "2100", "100", "1",
                "FI", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("EX.1", new Filter(Filter.FilterType.FI, "Filter_2", "4200", "50", "1",
                "FI", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("EX.2", new Filter(Filter.FilterType.ABS, "Filter_3", "2900", "100", "1",
                "ABS", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("EX.3", new Filter(Filter.FilterType.FI, "Filter_4", "2900", "50", "1",
                "ABS", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("EM.0", new Filter(Filter.FilterType.FI, "Filter_1", "2900", "100", "1",
                "FI", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("EM.1", new Filter(Filter.FilterType.FI, "Filter_2", "4200", "50", "1",
                "FI", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));
            m_Filters.Add("EM.2", new Filter(Filter.FilterType.ABS, "Filter_3", "5600", "50", "1",
                "ABS", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));	
            m_Filters.Add("EM.3", new Filter(Filter.FilterType.FI, "Filter_4", "5900", "100", "1",
                "ABS", int.MaxValue, 20991231, rnd.Next(Int32.MaxValue).ToString(), rnd.Next(Int32.MaxValue).ToString()));
        }

        /// <summary>
        /// Remove Excitation / Emission filter from Filter array
        /// </summary>
        private void RemoveExEmFilterFromFilterArray()
        {
            // Keys are collected in a first loop and removed in a second, so m_Filters is not
            // changed while it is being enumerated.
            StringCollection sRemovedCollection = new StringCollection();
            string sKey;
            foreach (KeyValuePair<string, Filter> pFilter in m_Filters)
            {
                sKey = pFilter.Key;
                // The prefix test keeps every LUM entry and drops any key beginning with EM or EX.
                if (sKey.StartsWith("EM") || sKey.StartsWith("EX"))
                {
                    sRemovedCollection.Add(sKey);
                }
            }

            foreach (string sFilterKey in sRemovedCollection)
            {
                m_Filters.Remove(sFilterKey);
            }
        }
        #endregion FilterSlideHandling

        /// <summary>
        /// Backward compartibility command
        /// </summary>
        /// <param name="param"></param>
        private void ProcessCommandTerminate(object param)
        {
            // get params
            string[] parameters;
            // The terminate command accepts no parameters; any parameter at all is answered with
            // error 3.
            GetParams(param, out parameters);

            if(parameters.Length!=0)
            {
                SetErrorAnswer(3,"Wrong number of parameters.");
                return;
            }
            
            // Busy is set before the answer, so the status string sent back right away reports the
            // busy state.
            SetStatus(InstrumentStatus.Status.Busy);			
				
			// Terminating discards any prepared measurement, so a new one has to be prepared
			// before it can be measured.
			m_bMeasurementPrepared=false;
		    
			SetBusyTime(800);
			// The caller gets the current status immediately, and the worker thread later switches
			// the status to StandBy.
			SetAnswer(StatusAsString());

			m_threadProcessing=new Thread(new ParameterizedThreadStart(ProcessingCommandTerminate));

            m_threadProcessing.Name="Terminate Simulation Thread";

            // make sure the thread has the same culture as the main thread
			m_threadProcessing.CurrentUICulture=Thread.CurrentThread.CurrentUICulture;

			m_threadProcessing.Priority=ThreadPriority.Normal;

			// The parameter array is passed on, but the worker does not read it.
			m_threadProcessing.Start(parameters);
		}
		/// <summary>
		/// The terminate worker waits briefly in realtime mode, then returns to StandBy and answers
		/// with the new status.
		/// </summary>
		private void ProcessingCommandTerminate(object param)
		{
			try
			{
				if(IsRealtimeSimulation)
				{
					Thread.Sleep(100);
				}				

                SetStatus(InstrumentStatus.Status.StandyBy);

                SetAnswer(StatusAsString());
			}
			catch(ThreadInterruptedException ex)
			{
                // Each failure path still returns the simulator to StandBy, so a failed terminate
                // does not leave it stuck in Busy.
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + ex.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch(ThreadAbortException ex)
			{
				SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + ex.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch(Exception ex)
			{
				SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
		}
		
        /// <summary>
        /// Get a macro from the simulator.
        /// </summary>
        /// <param name="param">
        /// The macro to get.
        /// </param>
		private void ProcessCommandMacroRequest(object param)
		{
			// get params
			string[] parameters;
			GetParams(param, out parameters);

            // Exactly one parameter is required: either the word MEMORY or a macro index.
            if (parameters.Length != 1)
			{
                SetErrorAnswer(0, "Wrong parameter.");
				return;
			}

	        SetStatus(InstrumentStatus.Status.Busy);

			switch(parameters[0].ToUpper())
			{
			case "MEMORY":
				{
					// The answer lists the number of macro slots first, followed by two fixed
					// numbers, separated by commas.
					string sAnswer=string.Format("{0},{1},{2}",m_Macro.Length,1024,123);
					SetAnswer(sAnswer);
				}break;
			default:
				{
					// Any text other than MEMORY is taken as a slot number; text that is not
					// numeric makes Convert.ToInt32 throw.
					int index=Convert.ToInt32(parameters[0]);

					if(index<0 || index>=m_Macro.Length)
					{
						SetErrorAnswer(0,"Wrong parameter");
						return;
					}

					// The stored commands are joined with "\n\r" between them. For example, the
					// commands "A" and "B" produce "A\n\rB".
					string sTemp="";

					foreach(string sS in m_Macro[index])
					{
						if(sTemp.Length==0)
						{
							sTemp=sS;
						}
						else
						{
							sTemp=sTemp+"\n\r"+sS;
						}
					}
						
					// An empty macro gets a plain OK answer instead of an empty string.
					if(sTemp.Length!=0)
					{
						SetAnswer(sTemp);
					}
					else
					{
						SetOkAnswer();
					}
				}break;
			}

            SetStatus(InstrumentStatus.Status.StandyBy);
		}

        /// <summary>
        /// The "&#95;&#95;MACRO" command programs the simulator to act as specified by the command sequence.
        /// </summary>
        /// <param name="param">
        /// The command buffer to fill.
        /// </param>
		private void ProcessCommandMacro(object param)
		{
			// get params
			string[] parameters;
			GetParams(param, out parameters);

			// At least the macro index and a subcommand (RESET, APPEND or START) are required.
			if(parameters.Length<2)
			{
				SetErrorAnswer(0,"Wrong parameter.");
				return;
			}
			
			int index = Convert.ToInt32(parameters[0]);

            // Index 0 is the first valid slot, and m_Macro.Length is the first invalid one.
            if (index < 0 || index >= m_Macro.Length)
			{
				SetErrorAnswer(0,"Macro number out of range.");
				return;
			}
	        
			SetStatus(InstrumentStatus.Status.Busy);			

            switch (parameters[1].ToUpper())
			{
			case "RESET":
				{
					// RESET replaces the slot with a new empty list, which discards any stored
					// commands.
					m_Macro[index]=new List<string>();
					SetOkAnswer();
				}break;
			case "APPEND":
				{
					// APPEND turns the remaining parameters back into one command line: the first
					// is the command name, the second follows a blank, and each later one follows
					// a comma. For example, "CMD","P1","P2" becomes "CMD P1,P2".
					string sCmd="";

					for(int i=2;i<parameters.Length;i++)
					{
						switch(i)
						{
							case 2:
							{
								sCmd = parameters[i];
							}break;
							case 3:
							{
								sCmd += " "+parameters[i];
							}break;
							default:
							{
								sCmd += ","+parameters[i];
							}break;
						}
					}

					m_Macro[index].Add(sCmd);
					SetOkAnswer();
				}break;
			case "START":
				{						
					// Playback starts only when no processing thread exists or the previous one
					// has finished; otherwise only the status is answered.
					if(m_threadProcessing==null ||
						m_threadProcessing!=null && m_threadProcessing.IsAlive==false)
					{								
						// the instrument is in idle state
						//
						ProcessCommandStatus(param);

                        m_threadProcessing=new Thread(new ParameterizedThreadStart(ProcessingCommandMacro));

                        m_threadProcessing.Name="Macro Simulation Thread";

                        // make sure the thread has the same culture as the main thread
						m_threadProcessing.CurrentUICulture=Thread.CurrentThread.CurrentUICulture;

						m_threadProcessing.Priority=ThreadPriority.Normal;

						// The worker receives the slot's list itself, and replays whatever it
						// holds in order.
						m_threadProcessing.Start(m_Macro[index]);
						// Returning here skips the StandBy at the end of the method, so the status
						// is left to the playback thread.
						return;
					}
					else
					{
						// the instrument is busy
						//
						ProcessCommandStatus(param);
					}
				}break;
			default:
				{						
			        SetErrorAnswer(0,"Wrong parameter");	
				}break;
			}

	        // Reached after RESET, APPEND, an unknown subcommand, or a START refused because a
	        // thread is still running.
	        SetStatus(InstrumentStatus.Status.StandyBy);
		}
        /// <summary>
        /// The &#95;&#95;MACRO processing thread.
        /// </summary>
        /// <param name="param">
        /// The command buffer to process.
        /// </param>
		private void ProcessingCommandMacro(object param)
		{
			try
			{
                // StandBy is set before the first command, so each replayed command begins from
                // the idle state.
                SetStatus(InstrumentStatus.Status.StandyBy);
			    List<string> commands = (List<string>)param;

				foreach(string sM in commands)
				{					
                    // Cancellation is checked before each command, so a running command finishes
                    // and no later one starts.
                    if (IsCanceled())
					{					
						// When no live processing thread is registered, the loop stops without
						// setting the Cancel status.
						if (m_threadProcessing == null || !m_threadProcessing.IsAlive)
							break;

                        // On cancel, the Cancel status is shown (held for a short delay in
                        // realtime mode), and then playback stops and ends in StandBy.
                        SetStatus(InstrumentStatus.Status.Cancel);

						if(IsRealtimeSimulation)
						{
							Thread.Sleep(350);
						}
						break;
					}
					// Process the command.
					//
					HandleCommand(sM);
				}		
				
                // Status returns to StandBy after the last command, or after a cancel.
                SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch(ThreadInterruptedException ex)
			{
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + ex.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch(ThreadAbortException ex)
			{
				SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + ex.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch(Exception ex)
			{
				SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
		}

        /// <summary>
        /// Returns the embedded firmware version.
        /// </summary>
        /// <param name="param">The module number or name as string.</param>
		private void ProcessCommandVersionRequest(object param)
		{
			// get params
			string[] parameters;
			GetParams(param, out parameters);
									
			// Zero or one parameter is accepted: none selects the default module, and one gives a
			// module number or name.
			if (parameters.Length > 1)
			{
				SetErrorAnswer(3,"Wrong number of parameters.");
				return;
			}

			SetStatus(InstrumentStatus.Status.Busy);
			// Module 51 is queried when no parameter is given.
			int moduleIndex = 51;//MODULE 51

			if(parameters.Length == 1)
			{   
				// A numeric parameter is used as an index into m_Moduls and checked against its
				// bounds.
				if(Microsoft.VisualBasic.Information.IsNumeric(parameters[0]))
				{
					moduleIndex = Convert.ToInt32(parameters[0]);

					if (moduleIndex < 0 || moduleIndex >= m_Moduls.Length)
					{	
						SetErrorAnswer(0,"Module number out of range");
						return;
					}
				}
				else
				{
					// A non-numeric parameter is looked up by name, and a negative result means no
					// module has that name.
					moduleIndex = FindModuleID(parameters[0]);

					if(moduleIndex<0)
					{	
						SetErrorAnswer(0,"Specified module name not valid.");
						return;
					}
				}

			}

			// A valid index can still point to an empty slot, which gets its own error.
			if(m_Moduls[moduleIndex]==null)
			{	
				SetErrorAnswer(0,"Specified module not available.");
				return;
			}

			// Answers with the module's firmware version text.
			SetAnswer(m_Moduls[moduleIndex].VersionInfo); 
			
			SetStatus(InstrumentStatus.Status.StandyBy);
		}

        /// <summary>
        /// Returns the module hardware version.
        /// </summary>
        /// <param name="param">The module number or name as string.</param>
		private void ProcessCommandHardwareVersionRequest(object param)
		{
			// get params
			string[] parameters;
			GetParams(param, out parameters);
									
			// Uses the same parameter rules and module lookup as ProcessCommandVersionRequest, but
			// answers with the hardware version.
			if (parameters.Length > 1)
			{
				SetErrorAnswer(3,"Wrong number of parameters.");
				return;
			}

			SetStatus(InstrumentStatus.Status.Busy);
			int moduleIndex = 51;//MODULE 51

			if(parameters.Length == 1)
			{   
				if(Microsoft.VisualBasic.Information.IsNumeric(parameters[0]))
				{
					moduleIndex = Convert.ToInt32(parameters[0]);

					if (moduleIndex < 0 || moduleIndex >= m_Moduls.Length)
					{	
						SetErrorAnswer(0,"Module number out of range");
						return;
					}
				}
				else
				{
					moduleIndex = FindModuleID(parameters[0]);

					if(moduleIndex<0)
					{	
						SetErrorAnswer(0,"Specified module name not valid.");
						return;
					}
				}
			}

			if(m_Moduls[moduleIndex]==null)
			{	
				SetErrorAnswer(0,"Specified module not available.");
				return;
			}

			SetAnswer(m_Moduls[moduleIndex].HardwareVersionInfo); 
			SetStatus(InstrumentStatus.Status.StandyBy);
		}

        /// <summary>
        /// Initializes the temperatures
        /// </summary>
		protected virtual void InitializeTemperature()
		{			
			// The setpoint starts at 370 and is limited by the range text "180~420:1"; heating
			// starts OFF and accepts only ON or OFF.
			m_Temperature.Add("PLATE",new NumValue(370, "180~420:1"));
			m_Heating.Add("PLATE",new StringValue("OFF", "ON|OFF"));
			// The environment value must be added before the current value, because the current
			// value reads it back from the dictionary.
			m_EnvironmentTemperature.Add("PLATE",218);
			m_CurrentTemperature.Add("PLATE",m_EnvironmentTemperature["PLATE"]);
			// The start temperature and start tick record the moment the temperature model begins,
			// so later readings can be computed from here.
			m_StartTemperature.Add("PLATE",m_CurrentTemperature["PLATE"]);
			m_StartTemperatureTime.Add("PLATE",Environment.TickCount);

			// The cuvette gets exactly the same initial setup as the plate.
			m_Temperature.Add("CUVETTE",new NumValue(370, "180~420:1"));
			m_Heating.Add("CUVETTE",new StringValue("OFF", "ON|OFF"));
			m_EnvironmentTemperature.Add("CUVETTE",218);
			m_CurrentTemperature.Add("CUVETTE",m_EnvironmentTemperature["CUVETTE"]);
			m_StartTemperature.Add("CUVETTE",m_CurrentTemperature["CUVETTE"]);
			m_StartTemperatureTime.Add("CUVETTE",Environment.TickCount);
		}
        /// <summary>
        /// Returns the available range of a temperature parameter.
        /// </summary>
        /// <param name="param">
        /// The parameter name, and type (if required).
        /// </param>
		private void ProcessCommandTemperatureRange(object param)
		{
			// get parameters
			string[] parameters;
			GetParams(param, out parameters);
			// More than one parameter is rejected before the status changes.
			if(parameters.Length>1)
			{
				SetErrorAnswer(0, "Wrong parameters");
				return;
			}			

			SetStatus(InstrumentStatus.Status.Busy);

			// Having no parameter passes the first check but is answered as a wrong parameter
			// here, so exactly one name is needed.
			if(parameters.Length==1)
			{
				// Names are compared in upper case, so "plate" and "Plate" both select the plate.
				switch(parameters[0].ToUpper())
				{
					case "PLATE":
					{
						// The answer is the text form of the range held by the setpoint NumValue.
						SetAnswer(m_Temperature["PLATE"].Range.ToString());	
					}break;
					case "CUVETTE":
					{
						SetAnswer(m_Temperature["CUVETTE"].Range.ToString());	
					}break;
					default:
						SetErrorAnswer(0, "Wrong parameter");	
					break;
				}
			}
			else
			{
				SetErrorAnswer(0, "Wrong parameter");	
			}
			SetStatus(InstrumentStatus.Status.StandyBy);
		}
	}
}
