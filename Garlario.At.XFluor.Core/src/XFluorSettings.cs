using System;
using System.Collections.Generic;
using System.Configuration;
using System.Collections;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Xml;
using Garlario.At.FileManagement;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Settings;


namespace Garlario.At.XFluor.Core
{
  /// <summary>
  /// Class containing the XFluor global settings.
  /// </summary>
  static public class XFluorSettings
  {
    #region Members

    private static string m_strDefPlate = "";
    private static ResultPresentationSettings m_oResultPresentationSettings = new ResultPresentationSettings();
    private static string m_sDefaultScript = "";
    private static bool m_bTestMode = false;

    private static int m_iNrOfFavoritePlates = 4;
    private static int m_nMaxRatioStripesFilter = 4;
    private static int m_nMaxRatioStripesMono = 4;
    private static int m_nMaxRatioStripesS3  = 5;
    private static int m_nMaxMultilabelStripes = 10;
    private static int m_nMinKineticCycles = 2;
    private static int m_nMaxKineticCycles = 1000;
    private static TimeSpan m_objMinKineticIntervalPlate = TimeSpan.FromMilliseconds(50d);
    /// <summary>
    /// 86399 s is one second short of a day, 23:59:59.
    /// </summary>
    private static TimeSpan m_objMaxKineticIntervalPlate = TimeSpan.FromSeconds(86399d);
    private static TimeSpan m_objMinKineticDuration = TimeSpan.FromMilliseconds(50d);
    private static TimeSpan m_objMaxKineticDuration = TimeSpan.FromSeconds(86399d);
    private static TimeSpan m_objMinKineticIntervalWell = TimeSpan.FromMilliseconds(200d);
    /// <summary>
    /// 120000 ms is two minutes.
    /// </summary>
    private static TimeSpan m_objMaxKineticIntervalWell = TimeSpan.FromMilliseconds(120000d);
    private static List<PlateListItem> m_oFavoritePlates = new List<PlateListItem>();
    /// <summary>
    /// With low word 5, middle and high words 0, positive sign and scale 1, this is 5 / 10^1 = 0.5.
    /// </summary>
    private static decimal m_dTempTolerance = new decimal(5,0,0,false,1);
    private static ArrayList m_oMRUFiles = new ArrayList();
    private static int m_iNrOfMRUFiles = 4;
    private static string m_sOpenSaveDirectory = "";
    private static string m_sGFactorDirectory = "";
    private static int m_iMinRemainingTimeOnIncubation = 3;
    private static bool m_bAutoReconnect = false;
    private static bool m_bOpenTemplate = true;
    private static string m_sLastUsedStackerPlateFile = "";
    private static string m_sLanguage = "";

    /// <summary>
    /// These NanoQuant values and ApplConfig are null or zero until LoadSettings runs, so
    /// LoadSettings must come before SaveSettings or CurrentBlanking.
    /// </summary>
    private static List<NqConfig> m_oNqMarkerConfigs;
    private static List<NqConfig> m_oNqSampleConfigs;
    private static string m_sNqPlate;
    private static OutputDestination m_oOutputDestination = OutputDestination.Excel;

    private static double m_dNqCVlimit;
    private static double m_dNqOpticalPathDefault;
    private static int m_iNqRefFilterM;
    private static int m_iNqRefFilterF;
    private static string[] m_oNqSampleRefChoice;
    private static ApplicationConfig m_oApplConfig;
    private static XFluorTab m_eViewMode = XFluorTab.tabStandard;
    private static int m_iNqMVersionBound;
    private static int m_iTabOrientation = 3;
    private static bool m_bNqIndividualBlanking;
    private static bool m_bNqResultPresentation;

    private static bool m_bNQIndividualBlankingQuantifyNucleicAcid = true;
    private static bool m_bNQIndividualBlankingLabelingEfficiency = true;
    private static Dictionary<string, string> m_sAvailableLanguages = new Dictionary<string, string>();
    #endregion Members

    /// <summary>
    /// Different types of output destination for measurement results.
    /// </summary>
    public enum OutputDestination
    {
      /// <summary>
      /// Each value is a single bit, so several destinations can be combined and their sum is the
      /// stored integer.
      /// </summary>
      NoOutput = 0,
      Excel = 1,
      Xml = 2,
      TextFile = 4,
      Dummy = 8,
      Compare = 16,
    }

    /// <summary>
    /// Convert OutputDestination to Integer
    /// </summary>
    /// <param name="oOutput"></param>
    /// <returns></returns>
    public static int OutputDestinationToInt(OutputDestination oOutput)
    {
      // Adds the weight of each known flag, so only the five defined bits survive. Excel |
      // TextFile gives 1 + 4 = 5, and NoOutput gives 0. This integer is what SaveSettings stores
      // under General/OutputDestination.
      int iOut = 0;
      if ((oOutput & OutputDestination.Excel) == OutputDestination.Excel)
      {
        ++iOut;
      }
      if ((oOutput & OutputDestination.Xml) == OutputDestination.Xml)
      {
        iOut += 2;
      }
      if ((oOutput & OutputDestination.TextFile) == OutputDestination.TextFile)
      {
        iOut += 4;
      }
      if ((oOutput & OutputDestination.Dummy) == OutputDestination.Dummy)
      {
        iOut += 8;
      }
      if ((oOutput & OutputDestination.Compare) == OutputDestination.Compare)
      {
        iOut += 16;
      }
      return iOut;
    }

    /// <summary>
    /// Convert integer to OutputDestination
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static OutputDestination IntToOutputDestination(int i)
    {
      // Reverses OutputDestinationToInt for the defined bits and ignores any other bit. For
      // example, 7 gives Excel | Xml | TextFile, and 32 gives NoOutput.
      OutputDestination oOut = OutputDestination.NoOutput;
      if ((i & (int)OutputDestination.Excel) == (int)OutputDestination.Excel)
      {
        oOut |= OutputDestination.Excel;
      }
      if ((i & (int)OutputDestination.Xml) == (int)OutputDestination.Xml)
      {
        oOut |= OutputDestination.Xml;
      }
      if ((i & (int)OutputDestination.TextFile) == (int)OutputDestination.TextFile)
      {
        oOut |= OutputDestination.TextFile;
      }
      if ((i & (int)OutputDestination.Dummy) == (int)OutputDestination.Dummy)
      {
        oOut |= OutputDestination.Dummy;
      }
      if ((i & (int)OutputDestination.Compare) == (int)OutputDestination.Compare)
      {
        oOut |= OutputDestination.Compare;
      }
      return oOut;
    }


    #region Application Settings
    /// <summary>
    /// The application config.
    /// </summary>
    static public ApplicationConfig ApplConfig
    {
      get { return m_oApplConfig; }
      set { m_oApplConfig = value; }
    }

    /// <summary>
    /// The reference choices for NanoQuant samples.
    /// </summary>
    static public string[] NqSampleRefChoice
    {
      get { return m_oNqSampleRefChoice; }
      set { m_oNqSampleRefChoice = value; }
    }

    /// <summary>
    /// The configs of NanoQuant sample.
    /// </summary>
    static public List<NqConfig> NqSampleConfigs
    {
      get { return m_oNqSampleConfigs; }
      set { m_oNqSampleConfigs = value; }
    }

    /// <summary>
    /// The configs of NanoQuant markers.
    /// </summary>
    static public List<NqConfig> NqMarkerConfigs
    {
      get { return m_oNqMarkerConfigs; }
      set { m_oNqMarkerConfigs = value; }
    }

    /// <summary>
    /// The name of the NanoQuant-Plate
    /// </summary>
    static public string NqPlate
    {
      get { return m_sNqPlate; }
      set { m_sNqPlate = value; }
    }

    /// <summary>
    /// The Tab layout.
    /// </summary>
    static public int TabOrientation
    {
      get { return m_iTabOrientation; }
      set { m_iTabOrientation = value; }
    }

    /// <summary>
    /// The CVlimit to show a warning in NanoQUant results.
    /// </summary>
    static public double NqCVlimit
    {
      get { return m_dNqCVlimit; }
      set { m_dNqCVlimit = value; }
    }

    /// <summary>
    /// The optical path default in cm.
    /// </summary>
    static public double NqOpticalPathDefault
    {
      get { return m_dNqOpticalPathDefault; }
      set { m_dNqOpticalPathDefault = value; }
    }

    /// <summary>
    /// The default reference filter M for NanoQuant.
    /// </summary>
    static public int NqRefFilterM
    {
      get { return m_iNqRefFilterM; }
      set { m_iNqRefFilterM = value; }
    }

    /// <summary>
    /// The default reference filter F for NanoQuant.
    /// </summary>
    static public int NqRefFilterF
    {
      get { return m_iNqRefFilterF; }
      set { m_iNqRefFilterF = value; }
    }

    /// <summary>
    /// The MVersion from which NanoQuant results are displayed with strings instead of filter numbers
    /// </summary>
    static public int NqMVersionBound
    {
      get { return m_iNqMVersionBound; }
      set { m_iNqMVersionBound = value; }
    }

    /// <summary>
    /// When set to false, individual blanking is not possible.
    /// </summary>
    static public bool NQIndividualBlanking
    {
      get { return m_bNqIndividualBlanking; }
      set { m_bNqIndividualBlanking = value; }
    }

    /// <summary>
    /// When set to false, individual blanking is not shown.
    /// </summary>
    static public bool NQResultPresentation
    {
      get { return m_bNqResultPresentation; }
      set { m_bNqResultPresentation = value; }
    }

    /// <summary>
    /// When set to false, individual blanking for quantify nucleic acid is not possible.
    /// </summary>
    static public bool NQIndividualBlankingQuantifyNucleicAcid
    {
      get { return m_bNQIndividualBlankingQuantifyNucleicAcid; }
      set { m_bNQIndividualBlankingQuantifyNucleicAcid = value; }
    }

    /// <summary>
    /// When set to false, individual blanking for lablel efficiency is not possible.
    /// </summary>
    static public bool NQIndividualBlankingLabelingEfficiency
    {
      get { return m_bNQIndividualBlankingLabelingEfficiency; }
      set { m_bNQIndividualBlankingLabelingEfficiency = value; }
    }
    #endregion Application Settings

    #region User Settings

    /// <summary>
    /// The User view mode.
    /// </summary>
    static public XFluorTab ViewMode
    {
      get { return m_eViewMode; }
      set { m_eViewMode = value; }
    }

    /// <summary>
    /// The default plate.
    /// </summary>
    static public string DefaultPlate
    {
      get { return m_strDefPlate; }
      set { m_strDefPlate = value; }
    }

    /// <summary>
    /// The default script the user wants to optimize methods for.
    /// </summary>
    static public string DefaultScript
    {
      get { return m_sDefaultScript; }
      set { m_sDefaultScript = value; }
    }

    /// <summary>
    /// Enable or disable test mode where internal test functions are enabled.
    /// </summary>
    static public bool TestMode
    {
      get { return m_bTestMode; }
      set { m_bTestMode = value; }
    }

    /// <summary>
    /// The max stripes allowed by the Ratio method using Filter
    /// </summary>
    static public int MaxRatioStripesFilter
    {
      get { return m_nMaxRatioStripesFilter; }
      set { m_nMaxRatioStripesFilter = value; }
    }

    /// <summary>
    /// The max stripes allowed by the Ratio method using Monochromator
    /// </summary>
    static public int MaxRatioStripesMono
    {
      get { return m_nMaxRatioStripesMono; }
      set { m_nMaxRatioStripesMono = value; }
    }

    /// <summary>
    /// The max stripes allowed by the Ratio method using S3
    /// </summary>
    static public int MaxRatioStripesS3
    {
      get { return m_nMaxRatioStripesS3; }
      set { m_nMaxRatioStripesS3 = value; }
    }

    /// <summary>
    /// The max stripes for multilabel meaurements
    /// </summary>
    static public int MaxMultilabelStripes
    {
      get { return m_nMaxMultilabelStripes; }
      set { m_nMaxMultilabelStripes = value; }
    }

    /// <summary>
    /// The min nr of kinetic cycles
    /// </summary>
    static public int MinKineticCycles
    {
      get { return m_nMinKineticCycles; }
      set { m_nMinKineticCycles = value; }
    }

    /// <summary>
    /// The max nr of kinetic cycles
    /// </summary>
    static public int MaxKineticCycles
    {
      get { return m_nMaxKineticCycles; }
      set { m_nMaxKineticCycles = value; }
    }

    /// <summary>
    /// The min kinetic interval for each well
    /// </summary>
    static public TimeSpan MinKineticIntervalWell
    {
      get { return m_objMinKineticIntervalWell; }
      set { m_objMinKineticIntervalWell = value; }
    }

    /// <summary>
    /// The max kinetic interval for each well
    /// </summary>
    static public TimeSpan MaxKineticIntervalWell
    {
      get { return m_objMaxKineticIntervalWell; }
      set { m_objMaxKineticIntervalWell = value; }
    }

    /// <summary>
    /// The min kinetic interval for each plate
    /// </summary>
    static public TimeSpan MinKineticIntervalPlate
    {
      get { return m_objMinKineticIntervalPlate; }
      set { m_objMinKineticIntervalPlate = value; }
    }

    /// <summary>
    /// The max kinetic interval for each plate
    /// </summary>
    static public TimeSpan MaxKineticIntervalPlate
    {
      get { return m_objMaxKineticIntervalPlate; }
      set { m_objMaxKineticIntervalPlate = value; }
    }

    /// <summary>
    /// The min kinetic duration for each plate
    /// </summary>
    static public TimeSpan MinKineticDuration
    {
      get { return m_objMinKineticDuration; }
      set { m_objMinKineticDuration = value; }
    }

    /// <summary>
    /// The max kinetic duration for each plate
    /// </summary>
    static public TimeSpan MaxKineticDuration
    {
      get { return m_objMaxKineticDuration; }
      set { m_objMaxKineticDuration = value; }
    }

    /// <summary>
    /// The temperature tolerance.
    /// </summary>
    static public decimal TempTolerance
    {
      get { return m_dTempTolerance; }
      set { m_dTempTolerance = value; }
    }

    /// <summary>
    /// The number of favorite plates
    /// </summary>
    static public int NrOfFavoritePlates
    {
      get { return m_iNrOfFavoritePlates; }
      set
      {
        // Only shrinks the list, dropping entries from the end until it fits. Raising the number
        // adds nothing.
        m_iNrOfFavoritePlates = value;

        // When decreasing the number of FavoritePlates, check saved FavoritePlates and eliminate wasted entries.
        while (m_iNrOfFavoritePlates < m_oFavoritePlates.Count)
        {
          m_oFavoritePlates.RemoveAt(m_oFavoritePlates.Count - 1);
        }
      }
    }

    /// <summary>
    /// List of favorite plates.
    /// </summary>
    static public List<PlateListItem> FavoritePlates
    {
      get { return m_oFavoritePlates; }
    }

    /// <summary>
    /// List of the most recently used files.
    /// </summary>
    static public ArrayList MRUFiles
    {
      get { return m_oMRUFiles; }
    }

    /// <summary>
    /// Number of most recently used files to keep in list.
    /// </summary>
    static public int NrOfMRUFiles
    {
      get { return m_iNrOfMRUFiles; }
      set
      {
        // Only shrinks the list, dropping entries from the end until it fits. Raising the number
        // adds nothing.
        m_iNrOfMRUFiles = value;

        // When decreasing the number of MRUFiles, check saved MRUFiles and eliminate wasted entries.
        while (m_iNrOfMRUFiles < m_oMRUFiles.Count)
        {
          m_oMRUFiles.RemoveAt(m_oMRUFiles.Count - 1);
        }
      }
    }

    /// <summary>
    /// The open/save directory
    /// </summary>
    static public string OpenSaveDirectory
    {
      get { return m_sOpenSaveDirectory; }
      set { m_sOpenSaveDirectory = value; }
    }

    /// <summary>
    /// The open/save directory for G-Factor files
    /// </summary>
    static public string GFactorDirectory
    {
      get { return m_sGFactorDirectory; }
      set { m_sGFactorDirectory = value; }
    }

    /// <summary>
    /// The Last Used Directory between Application-Runs
    /// </summary>
    static public string LastUsedStackerPlateFile
    {
      get { return m_sLastUsedStackerPlateFile; }
      set { m_sLastUsedStackerPlateFile = value; }
    }
    #endregion User Settings

    #region Methods

    #region LoadSettings



    /// <summary>
    /// Load the given plate files and return the found PlateListItems for the plate files that could be read.
    /// </summary>
    /// <param name="oFavoriteList"></param>
    /// <returns></returns>
    private static List<PlateListItem> LoadFavorites(ArrayList oFavoriteList)
    {
      List<PlateListItem> oList = new List<PlateListItem>();
      FileHandling oFileHandling = new FileHandling();
      // Entries that are not strings are skipped.
      foreach (object oItem in oFavoriteList)
      {
        string sFile = oItem as string;
        // Check what kind of object we encountered during deserialization. If it's a string, assume it's a plate file path.
        if (sFile != null)
        {
          // We only give back the plates file in the off we have been indicated
          // because the user can change the location of the measurement folder after saving the list.
          if (File.Exists(sFile))
          {
            PlateListItem oPLI = oFileHandling.GetPlateDescription(sFile);
            if (oPLI != null)
              oList.Add(oFileHandling.GetPlateDescription(sFile));
          }
        }
      }
      return oList;
    }

    /// <summary>
    /// Save the current file paths and return an array list of those file paths.
    /// </summary>
    /// <returns></returns>
    private static ArrayList SaveFavorites()
    {
      // Only the full paths are stored. LoadFavorites rebuilds the plate descriptions from those
      // files.
      ArrayList oList = new ArrayList();
      foreach (PlateListItem oPLI in m_oFavoritePlates)
      {
        oList.Add(oPLI.FullPath);
      }
      return oList;
    }

    /// <summary>
    /// Result Presentation Settings.
    /// </summary>
    static public ResultPresentationSettings ResultPresentationSettings
    {
      get { return m_oResultPresentationSettings; }
      set { m_oResultPresentationSettings = value; }
    }

    /// <summary>
    /// Minimum remaining time on incubation before your measurement is started.
    /// </summary>
    static public int MinRemainingTimeOnIncubation
    {
      get { return m_iMinRemainingTimeOnIncubation; }
      set { m_iMinRemainingTimeOnIncubation = value; }
    }

    /// <summary>
    /// Auto Reconnect after connection interruption to the instrument.
    /// </summary>
    static public bool AutoReconnect
    {
      get { return m_bAutoReconnect; }
      set { m_bAutoReconnect = value; }
    }

    /// <summary>
    /// Open the template file after creation.
    /// </summary>
    static public bool OpenTemplate
    {
      get { return m_bOpenTemplate; }
      set { m_bOpenTemplate = value; }
    }

    /// <summary>
    /// The selected language of the user interface.
    /// </summary>
    static public string Language
    {
      get { return m_sLanguage; }
      set { m_sLanguage = value; }
    }

    /// <summary>
    /// Where the measurement results where sent to
    /// </summary>
    static public OutputDestination OutputDest
    {
      get { return m_oOutputDestination; }
      set { m_oOutputDestination = value; }
    }

    /// <summary>
    /// The available languages.
    /// </summary>
    static public Dictionary<string, string> AvailableLanguages
    {
      get { return m_sAvailableLanguages; }
    }

    /// <summary>
    /// Load application settings from Tada configuration objects
    /// </summary>
    /// <param name="objApplSettings"></param>
    /// <param name="objUserSettings"></param>
    static public void LoadSettings(AppSettings objApplSettings, AppSettings objUserSettings)
    {
      // read application config
      m_strDefPlate = (string)objUserSettings.GetVal("General", "DefaultPlate", "");
      m_sDefaultScript = (string)objUserSettings.GetVal("General", "DefaultScript", "");
      m_bTestMode = (bool)objUserSettings.GetVal("General", "TestMode", false); // FALSE!!!
      // Each cast unboxes the stored object, so a value stored under a different type throws
      // InvalidCastException instead of falling back to the default.
      m_bAutoReconnect = (bool)objUserSettings.GetVal("General", "AutoReconnect", false);
      m_bOpenTemplate = (bool)objUserSettings.GetVal("General", "OpenTemplate", true);
      // Assigned to the field rather than the property, so the favorites read on the next line are
      // not trimmed to this number.
      m_iNrOfFavoritePlates = (int)objUserSettings.GetVal("General", "NrOfFavoritePlates", 4);
      // Keeps only paths of files that still exist and yield a plate description. Other entries
      // are dropped here and are gone after the next save.
      m_oFavoritePlates = LoadFavorites((ArrayList)objUserSettings.GetVal("General", "FavoritePlates", new ArrayList()));
      // The fallback folder is computed on every load, even when a stored value exists, because
      // the argument is evaluated before GetVal runs.
      m_sOpenSaveDirectory = (string)objUserSettings.GetVal("General", "OpenSaveDirectory", new FileHandling(Application.ProductName, Application.ProductVersion).MeasurementScriptsFolder);
      m_sLastUsedStackerPlateFile = (string)objUserSettings.GetVal("Stacker", "LastUsedPlateFile", "");
      m_sLanguage = (string)objUserSettings.GetVal("General", "Language", "");
      m_sDefaultScript = (string)objUserSettings.GetVal("General", "DefaultScript", "");
      // Both the stored value and the default pass through IntToOutputDestination, so unknown bits
      // are discarded on load.
      m_oOutputDestination = IntToOutputDestination((int)objUserSettings.GetVal("General", "OutputDestination", (int)OutputDestination.Excel));

      m_iTabOrientation = (int)objUserSettings.GetVal("General", "TabOrientation", 3);

      // The NanoQuant limits read here come only from the application store. SaveSettings does not
      // write CVlimit, OpticalPathDefault, RefFilterM, RefFilterF or MVersionBound back.
      m_dNqCVlimit = (double)objApplSettings.GetVal("NanoQuant", "CVlimit", (double)10);
      m_dNqOpticalPathDefault = (double)objApplSettings.GetVal("NanoQuant", "OpticalPathDefault", .05);
      m_iNqRefFilterM = (int)objApplSettings.GetVal("NanoQuant", "RefFilterM", 3100);
      m_iNqRefFilterF = (int)objApplSettings.GetVal("NanoQuant", "RefFilterF", 3400);
      m_iNqMVersionBound = (int)objApplSettings.GetVal("NanoQuant", "MVersionBound", 210);
      m_bNqIndividualBlanking = (bool)objApplSettings.GetVal("NanoQuant", "IndividualBlanking", false);
      // "ResultPresentaion" is the key used in both LoadSettings and SaveSettings. Renaming it in
      // only one place loses the stored value.
      m_bNqResultPresentation = (bool)objApplSettings.GetVal("NanoQuant", "ResultPresentaion", false);

      //parsing language data from application config
      string l_sAvailableLanguages = (string)objApplSettings.GetVal("General", "AvailableLanguages", "en-US|English|de-DE|Deutsch");
      // Rebuilds the dictionary from scratch. With the default string this gives two entries,
      // en-US to English and de-DE to Deutsch.
      SetAvailableLanguages(l_sAvailableLanguages);

      // Try to read language from executable config if there was no setting in user config
      if (string.IsNullOrEmpty(m_sLanguage))
      {
        // Consulted only when the user store has no language. The value is a comma-separated list
        // and the last entry wins, so "en-US,de-DE" gives "de-DE".
        string l_sLanguages = ConfigurationManager.AppSettings["Language"];
        if (!string.IsNullOrEmpty(l_sLanguages))
        {
          try
          {
            string[] l_array = l_sLanguages.Split(',');
            // Overwrite the language setting with the last one that is allowed by this assembly (Core cannot contain e.g. German and UPS)
            m_sLanguage = l_array[l_array.Length - 1];
          }
          catch (Exception) { }
        }
      }

      // Keeps only files that still exist, appending them to the current list.
      ArrayList oMRUFileWaste = (ArrayList)objUserSettings.GetVal("General", "MRUFiles", new ArrayList());
      foreach (string sItem in oMRUFileWaste)
      {
        if (System.IO.File.Exists(sItem))
          m_oMRUFiles.Add(sItem);
      }
      // Set through the field, so the list read above is not trimmed to this count.
      m_iNrOfMRUFiles = (int)objUserSettings.GetVal("General", "NrOfMRUFiles", 4);

      #region ResultPresentation

      m_oResultPresentationSettings.LoadSettings(objUserSettings);

      #endregion ResultPresentation



      // Replaces the current limit only when the executable config holds a parseable integer.
      // Otherwise the existing value stays.
      string l_sInstRefNr = ConfigurationManager.AppSettings["MaxKineticCycles"];
      int iInstRefNr;
      if(!string.IsNullOrEmpty(l_sInstRefNr))
      {
        try
        {
         iInstRefNr = Int32.Parse(l_sInstRefNr);
        m_nMaxKineticCycles = iInstRefNr;
        }
        catch (Exception) { }
      }

      // Each of these falls back to built-in defaults when the application store has none.
      SetNqSamples((ArrayList)objApplSettings.GetVal("NanoQuant", "SampleTypes", new ArrayList()));
      SetNqMarkers((ArrayList)objApplSettings.GetVal("NanoQuant", "MarkerTypes", new ArrayList()));
      SetNqSampleRefChoice((ArrayList)objApplSettings.GetVal("NanoQuant", "SampleRefChoice", new ArrayList()));
      m_sNqPlate = (string)objApplSettings.GetVal("NanoQuant", "NqPlate", "NanoQuantPlate");

      // An empty stored string yields a default ApplicationConfig, so ApplConfig is never null
      // after LoadSettings returns.
      SetApplConfig((string)objUserSettings.GetVal("ApplTab", "ApplConfig", string.Empty));
    }

    /// <summary>
    /// accesses the xml of the fluorescent applications configured with the Setup Editing Tools
    /// </summary>
    /// <param name="sApplConf"></param>
    static private void SetApplConfig(string sApplConf)
    {
      // GetApplConfig stores string.Empty when ApplConfig is null, and that maps back to a default
      // config here.
      if (sApplConf != string.Empty)
      {
        XmlDocument doc = new XmlDocument();
        // With no resolver, DTDs and external entities in the stored XML are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(sApplConf);
        // FirstChild is used as the config element, so that element must be the first node of the
        // stored string.
        ApplConfig = new ApplicationConfig(doc.FirstChild);
      }
      else
        ApplConfig = new ApplicationConfig();
    }

    /// <summary>
    /// Sets the NanoQuant sample reference choices, using defaults when none are configured
    /// </summary>
    /// <param name="oChoices"></param>
    static private void SetNqSampleRefChoice(ArrayList oChoices)
    {
      // ToArray(typeof(string)) throws InvalidCastException if any stored entry is not a string.
      NqSampleRefChoice = (string[])oChoices.ToArray(typeof(string));
      // An empty store falls back to two built-in reference choices, so the array is never empty
      // after this.
      if (NqSampleRefChoice.Length == 0)
      {
        string[] sChoices = {"230", "280"};
        NqSampleRefChoice = sChoices;
      }
    }

    /// <summary>
    /// Access the xml of the markers configured in the application settings
    /// </summary>
    /// <param name="oMarkers"></param>
    static private void SetNqMarkers(ArrayList oMarkers)
    {
      // A new list replaces the previous one on every call, so earlier markers are discarded.
      NqMarkerConfigs = new List<NqConfig>();
      // When the store holds no markers, the defaults are added to the passed list itself and then
      // parsed like stored entries. SaveSettings later writes them to the application store.
      if (oMarkers.Count == 0)
      {
        oMarkers.Add(@"<ConcentrationParameters type=""MarkerTypeAny"" name=""Alexa 555"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""5550"" absorbance=""150000"" /><ExtinctionCoefficient wavelength=""2600"" absorbance=""0.04"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""0"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
        oMarkers.Add(@"<ConcentrationParameters type=""MarkerTypeAny"" name=""Alexa 647"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""6470"" absorbance=""239000"" /><ExtinctionCoefficient wavelength=""2600"" absorbance=""0"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""0.03"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
        oMarkers.Add(@"<ConcentrationParameters type=""MarkerTypeAny"" name=""Cy3"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""5500"" absorbance=""150000"" /><ExtinctionCoefficient wavelength=""2600"" absorbance=""0.08"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""0.05"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
        oMarkers.Add(@"<ConcentrationParameters type=""MarkerTypeAny"" name=""Cy5"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""6490"" absorbance=""250000"" /><ExtinctionCoefficient wavelength=""2600"" absorbance=""0.05"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""0.05"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
      }

      // Each entry must be well-formed XML with the element as its first node. A malformed entry
      // makes LoadXml throw XmlException, which ends LoadSettings.
      foreach (string sItem in oMarkers)
      {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(sItem);
        NqMarkerConfigs.Add(new ConcentrationParameters(doc.FirstChild));
      }
    }


    /// <summary>
    /// Access the xml of the samples configured in the application settings
    /// </summary>
    /// <param name="oSamples"></param>
    static private void SetNqSamples(ArrayList oSamples)
    {
      // A new list replaces the previous one on every call, so earlier samples are discarded.
      NqSampleConfigs = new List<NqConfig>();
      if (oSamples.Count == 0)
      {
        // Each name appears twice. The last three entries differ from the first three only in the
        // wavelength of the final ExtinctionCoefficient.
        oSamples.Add(@"<ConcentrationParameters type=""SampleType"" name=""dsDNA"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""2600"" absorbance=""50"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""1"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
        oSamples.Add(@"<ConcentrationParameters type=""SampleType"" name=""RNA"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""2600"" absorbance=""40"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""1"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
        oSamples.Add(@"<ConcentrationParameters type=""SampleType"" name=""ssDNA"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""2600"" absorbance=""33"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""1"" /><ExtinctionCoefficient wavelength=""3100"" absorbance=""1"" /></ConcentrationParameters>");
        oSamples.Add(@"<ConcentrationParameters type=""SampleType"" name=""dsDNA"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""2600"" absorbance=""50"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""1"" /><ExtinctionCoefficient wavelength=""3400"" absorbance=""1"" /></ConcentrationParameters>");
        oSamples.Add(@"<ConcentrationParameters type=""SampleType"" name=""RNA"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""2600"" absorbance=""40"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""1"" /><ExtinctionCoefficient wavelength=""3400"" absorbance=""1"" /></ConcentrationParameters>");
        oSamples.Add(@"<ConcentrationParameters type=""SampleType"" name=""ssDNA"" xmlns=""garlario.at.schema.documents""><ExtinctionCoefficient wavelength=""2600"" absorbance=""33"" /><ExtinctionCoefficient wavelength=""2800"" absorbance=""1"" /><ExtinctionCoefficient wavelength=""3400"" absorbance=""1"" /></ConcentrationParameters>");
      }

      // Each entry must be well-formed XML with the element as its first node. A malformed entry
      // makes LoadXml throw XmlException.
      foreach (string sItem in oSamples)
      {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(sItem);
        NqSampleConfigs.Add(new ConcentrationParameters(doc.FirstChild));
      }
    }

    /// <summary>
    /// Splits the string containing the available languages and stores them separately in a dictionary.
    /// </summary>
    /// <param name="sAvailableLanguages">Has to contain language shortcuts AND language names, e.g. "de-CH|German|en|English"</param>
    static private void SetAvailableLanguages(string sAvailableLanguages)
    {
      // Cleared first so a repeated load does not collide with earlier keys. A null or empty
      // string leaves the dictionary empty.
      m_sAvailableLanguages.Clear();

      // Exit when the supplied languages string is empty or null
      if (string.IsNullOrEmpty(sAvailableLanguages)) return;

      // Split the Languages string and add them to the dictionary ( Shortcut - Name, e.g. "en" - "English" )
      string[] sLang = sAvailableLanguages.Split('|');
      // Reads pairs as shortcut, then name. The bound i < Length - 1 drops a trailing unpaired
      // item, so "en|English|de" yields only en. A repeated shortcut makes Dictionary.Add throw
      // ArgumentException.
      for (int i = 0; i < sLang.Length - 1; i += 2)
      {
        m_sAvailableLanguages.Add(sLang[i], sLang[i + 1]);
      }
    }

    #endregion LoadSettings

    #region SaveSettings

    /// <summary>
    /// Save settings to the Tada configuration objects
    /// </summary>
    /// <param name="objApplSettings"></param>
    /// <param name="objUserSettings"></param>
    static public void SaveSettings(AppSettings objApplSettings, AppSettings objUserSettings)
    {
      // save application config
      objUserSettings.SetVal("General", "DefaultPlate", m_strDefPlate);
      objUserSettings.SetVal("General", "DefaultScript", m_sDefaultScript);
      objUserSettings.SetVal("General", "TestMode", m_bTestMode);
      objUserSettings.SetVal("General", "NrOfFavoritePlates", m_iNrOfFavoritePlates);
      objUserSettings.SetVal("General", "FavoritePlates", SaveFavorites());
      objUserSettings.SetVal("General", "MRUFiles", m_oMRUFiles);
      objUserSettings.SetVal("General", "NrOfMRUFiles", m_iNrOfMRUFiles);
      objUserSettings.SetVal("General", "OpenSaveDirectory", m_sOpenSaveDirectory);
      objUserSettings.SetVal("General", "AutoReconnect", m_bAutoReconnect);
      objUserSettings.SetVal("General", "OpenTemplate", m_bOpenTemplate);
      objUserSettings.SetVal("Stacker", "LastUsedPlateFile", m_sLastUsedStackerPlateFile);
      objUserSettings.SetVal("General", "Language", m_sLanguage);
      objUserSettings.SetVal("General", "OutputDestination", OutputDestinationToInt(m_oOutputDestination));

      objUserSettings.SetVal("ApplTab", "ApplConfig", GetApplConfig());

      // Application-store values are written back here, including the built-in NanoQuant defaults
      // when the store had none.
      objApplSettings.SetVal("General", "AvailableLanguages", GetAvailableLanguage());
      objApplSettings.SetVal("NanoQuant", "SampleTypes", GetNqSamples());
      objApplSettings.SetVal("NanoQuant", "MarkerTypes", GetNqMarkers());
      objApplSettings.SetVal("NanoQuant", "SampleRefChoice", GetSampleRefChoice());
      objApplSettings.SetVal("NanoQuant", "IndividualBlanking", m_bNqIndividualBlanking);
      objApplSettings.SetVal("NanoQuant", "ResultPresentaion", m_bNqResultPresentation);

      // Result presentation settings go to the user store, the same store LoadSettings reads them
      // from.
      m_oResultPresentationSettings.SaveSettings(objUserSettings);
    }

    /// <summary>
    /// Get the string representation of ArrayList of string ApplConfig or Nanoquant types and markers
    /// </summary>
    /// <returns></returns>
    static private string GetApplConfig()
    {
      // A null config is stored as an empty string, which SetApplConfig turns back into a default
      // config on load.
      if (ApplConfig == null)
        return string.Empty;
      else
      {
        Document oDoc = new Document();
        oDoc.AddXmlNode(ApplConfig.GetXmlNode(oDoc));
        return oDoc.XmlDocumentAsString();
      }
    }

    /// <summary>
    /// Get the string representation of ArrayList of ArrayList NqSampleRefChoice
    /// </summary>
    /// <returns></returns>
    static private ArrayList GetSampleRefChoice()
    {
      // Copies to an ArrayList of strings, the shape SetNqSampleRefChoice reads back.
      ArrayList res = new ArrayList();
      foreach (string strRefWL in NqSampleRefChoice)
      {
        res.Add(strRefWL);
      }
      return res;
    }

    /// <summary>
    /// Get the string representation of ArrayList of string NqMarkers.
    /// </summary>
    /// <returns></returns>
    static private ArrayList GetNqMarkers()
    {
      ArrayList oSerializableNqMarker = new ArrayList();

      // Each config is converted with ConcentrationParameters.CommonToDoc and serialized to one
      // XML string per entry, in list order. This is the shape SetNqMarkers parses on load.
      // NqMarkerConfigs is only set by LoadSettings.
      List<ConcentrationParameters> oNqMarkerSave = NqMarkerConfigs.ConvertAll<ConcentrationParameters>(ConcentrationParameters.CommonToDoc);
      foreach (ConcentrationParameters oParameters in oNqMarkerSave)
      {
        Document oDoc = new Document();
        oDoc.AddXmlNode(oParameters.GetXmlNode(oDoc));
        oSerializableNqMarker.Add(oDoc.XmlDocumentAsString());
      }

      return oSerializableNqMarker;
    }

    /// <summary>
    /// Get the string representation of ArrayList of string NqSamples.
    /// </summary>
    /// <returns></returns>
    static private ArrayList GetNqSamples()
    {
      ArrayList oSerializableNqSample = new ArrayList();
      // Produces one XML string per sample in list order, the shape SetNqSamples parses on load.
      List<ConcentrationParameters> oNqSampleSave = NqSampleConfigs.ConvertAll<ConcentrationParameters>(ConcentrationParameters.CommonToDoc);
      foreach (ConcentrationParameters oParameters in oNqSampleSave)
      {
        Document oDoc = new Document();
        oDoc.AddXmlNode(oParameters.GetXmlNode(oDoc));
        oSerializableNqSample.Add(oDoc.XmlDocumentAsString());
      }
      return oSerializableNqSample;
    }

    /// <summary>
    /// Get a string containing the available languages separated with the | character.
    /// </summary>
    /// <returns></returns>
    static private string GetAvailableLanguage()
    {
      string sAvailableLanguage = "";
      // Writes the inverse of SetAvailableLanguages, so {en-US: English, de-DE: Deutsch} becomes
      // "en-US|English|de-DE|Deutsch". Pair order follows the dictionary's enumeration.
      foreach (string s in m_sAvailableLanguages.Keys)
      {
        // Don't append the "|" for the first entry.
        if (!string.IsNullOrEmpty(sAvailableLanguage)) sAvailableLanguage += "|";
        sAvailableLanguage += s;
        sAvailableLanguage += "|";
        sAvailableLanguage += m_sAvailableLanguages[s];
      }

      return sAvailableLanguage;
    }
    #endregion SaveSettings

    /// <summary>
    /// checks the Blanking if it is suited for the current Measurement
    /// </summary>
    /// <param name="blank"></param>
    /// <returns></returns>
    static public bool CurrentBlanking(NqBlankingResult blank)
    {
      // Counts every (i, j) pair whose configs are equal, so the order of configs does not matter.
      // For example, blank {A, B} against current {B, A} gives two matches and returns true.
      // ApplConfig must already be set, and LoadSettings always sets it.
      int iIdentical = 0;
      // Type and config count must match first. This also lets the inner loop use the blank's
      // length as the bound for ApplConfig.Configs. Two empty config lists of the same type return
      // true.
      if (blank.NqKey.Type == ApplConfig.Type && blank.NqKey.Configs.Length == ApplConfig.Configs.Length)
      {
        for (int i = 0; i < blank.NqKey.Configs.Length; i++)
        {
          for (int j = 0; j < blank.NqKey.Configs.Length; j++)
          {
            if (blank.NqKey.Configs[i].Equals(ApplConfig.Configs[j]))
              iIdentical++;
          }
        }
        // True only when the number of matching pairs equals the number of configs.
        return iIdentical == blank.NqKey.Configs.Length;
      }
      return false;
    }

    #endregion Methods

  }
}
