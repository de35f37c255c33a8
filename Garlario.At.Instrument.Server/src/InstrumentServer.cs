/*
 * Discovers instrument drivers in assemblies beside this one, detects devices on the communication
 * server's ports, initializes each device as an instrument and filters the results against a
 * comma-separated KEY=VALUE connection string. Connect chooses one of several connection methods
 * (dialog, type and alias, saved settings, search, download). Each method fills
 * m_CurrentInstrument, opens the ports, wires the message and park callbacks and attaches the
 * instruments, and Connect then starts a state channel watcher on the first instrument. Disconnect
 * saves each connected instrument to the application settings as a '$'-joined record, which the
 * saved-settings and download methods later read back and match against freshly detected
 * instruments. Two AutoResetEvents and the m_IsBusy flag coordinate a busy dialog thread with the
 * connect steps and the initialization messages.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Server;
using Garlario.At.Communication;
using Garlario.At.Communication.Port;
using Garlario.At.Settings;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using static Garlario.At.Common.Controls.Checks;
using Garlario.At.Common.Dialogs;

namespace Garlario.At.Instrument
{
  /// <summary>
  /// InstrumentServer
  /// The InstrumentServer class is the central class for the connection to an Garlario instrument.
  /// Behind its general methods to create and connect with an instrument there are hidden all third level instrument parts and subclasses,
  /// such as devices and syringes, plus all needed communication system parts.
  /// </summary>
  public class InstrumentServer : IInstrumentServer
  {
    //internal attributes
    private List<InstrumentOnPort> m_CurrentInstrument = new List<InstrumentOnPort>();
    /// <summary>
    /// Parsed form of the connection string from the last Connect call. ThreadConnectToInstrument
    /// reads its OPTION key, so Connect must set it before any path reaches that method.
    /// </summary>
    private Dictionary<string, string> m_DictConnectionString;
    /// <summary>
    /// Filled once in the constructor by InitInstance; DetectDevices enumerates it for validators,
    /// and CreateInstrument and GetRawInstruments create driver instances from it.
    /// </summary>
    private InstrumentDriverList m_DriverList = new InstrumentDriverList();
    private AppSettings m_AppSettings;
    /// <summary>
    /// Holds the AutoReconnect flag that seeds the connect dialog's reconnect option and receives
    /// its final state.
    /// </summary>
    private AppSettings m_oUserSettings;
    private IWin32Window m_oParent;
    /// <summary>
    /// Handed unchanged to every connect dialog this class creates.
    /// </summary>
    private Dictionary<string, string> m_oDictProductNameTranslation;
    /// <summary>
    /// Result slot for SearchInstruments, which runs as the FormBreakThread work method and returns
    /// void. GetInstruments reads it after the dialog closes, so it holds the last completed search
    /// until the next one replaces it.
    /// </summary>
    private List<InstrumentOnPort> m_oTmpInstrumentList;
    /// <summary>
    /// Created on the StartInitializeInstrument message and closed and nulled on
    /// EndInitializeInstrument. Connect's catch forwards exceptions to its listener only while it
    /// exists.
    /// </summary>
    private ProgressFormInitChecks m_oProgressFormInit;
    private CommServer m_comServer = new CommServer();
    /// <summary>
    /// Becomes true on the first progress message of an initialization. DoUnpark and
    /// ShowServiceNotification use it to tell whether initialization has reached the point where
    /// the progress form is visible.
    /// </summary>
    private bool m_bProgressFormShown;
    /// <summary>
    /// Refilled on each SearchInstruments run. Every device whose instrument creation,
    /// initialization or filtering threw gets one entry, and the FullManual path lists them in a
    /// warning box.
    /// </summary>
    private List<FailedDevice> m_oFailedDevices = new List<FailedDevice>();
    /// <summary>
    /// Changed only when a connect dialog closes with OK; ThreadConnectToInstrument reads it
    /// through MinimalConnect to choose a minimal connect.
    /// </summary>
    private bool m_MinimalConnect;
    /// <summary>
    /// True for the whole of ConnectToInstrument; WaitFunction polls it so the busy dialog stays
    /// open until connecting is over.
    /// </summary>
    private bool m_IsBusy;
    /// <summary>
    /// Releases the busy dialog's first wait stage. It is set at the end of Connect, in Connect's
    /// catch, on the start-of-initialization message and in the unpark and service-notification
    /// paths. ConnectToInstrument resets it before starting the dialog thread.
    /// </summary>
    private AutoResetEvent m_oConnectedEvent = new AutoResetEvent(false);
    /// <summary>
    /// Set by ShowBusyDialog right before the busy dialog is shown.
    /// </summary>
    private AutoResetEvent m_oBusyDialogEvent = new AutoResetEvent(false);
    /// <summary>
    /// Assigned by ConnectStatusChannel only when the first instrument appears in the state
    /// channel's device list; Disconnect disposes and clears it.
    /// </summary>
    private IStateChannelWatcher m_oStateChannelWatcher;

    /// <summary>
    /// Standardconstructor
    /// </summary>
    public InstrumentServer()
    {
      // Only drivers are loaded here; ports, settings and connections are untouched until later
      // calls.
      InitInstance();
    }

    private void InitInstance()
    {
      // search for all drivers
      Assembly assembly = Assembly.GetAssembly(GetType());
      // Drivers are searched in the directory of the assembly that defines this class, not in the
      // working directory.
      string driverPath = Path.GetDirectoryName(assembly.Location);
      // Directory.GetFiles expands the wildcards, so any DLL with the instrument prefix followed
      // by at least two more dot-separated parts before .dll is a candidate.
      string[] dllNames = Directory.GetFiles(driverPath, "Garlario.At.Instrument.*.*.dll");

      foreach (string path in dllNames)
      {
        string name = Path.GetFileName(path);
        // The common assembly fits the same pattern, so it is excluded by name; only the file
        // name, not the full path, is handed to the driver list.
        if (!name.Contains("Garlario.At.Instrument.Common"))
        {
          m_DriverList.GetInstrumentDriver(Path.GetFileName(path));
        }
      }
    }

    /// <summary>
    /// List of the possible port to connect
    /// </summary>
    public List<IPort> Ports
    {
      // Comes straight from the communication server; the detection methods below walk the same
      // list.
      get { return m_comServer.Ports; }
    }

    /// <summary>
    /// List of devices with connection parameters and possible subtypes.
    /// </summary>
    public List<DeviceOnPort> Devices
    {
      // Each read runs a full detection over all ports with every driver's validators, without
      // caching, so reading this property talks to hardware.
      get { return DetectDevices(null, null); }
    }

    /// <summary>
    /// List of instruments with and its connection parameters.
    /// </summary>
    public List<InstrumentOnPort> Instruments
    {
      // Each read runs a search with an empty filter and shows the searching dialog. An empty
      // filter parses to no keys, so name, type and serial default to '*' and every successfully
      // initialized device with those values set passes.
      get { return this.GetInstruments(""); }
    }

    /// <summary>
    /// Application settings
    /// </summary>
    public AppSettings AppSettings
    {
      get { return m_AppSettings; }
      set { m_AppSettings = value; }
    }

    /// <summary>
    /// User settings
    /// </summary>
    public AppSettings UserSettings
    {
      get { return m_oUserSettings; }
      set { m_oUserSettings = value; }
    }

    /// <summary>
    /// ProductNameTranslation
    /// </summary>
    public Dictionary<string, string> ProductNameTranslation
    {
      get { return m_oDictProductNameTranslation; }
      set { m_oDictProductNameTranslation = value; }
    }

    /// <summary>
    /// CurrentInstrument
    /// </summary>
    public List<InstrumentOnPort> CurrentInstrument
    {
      // Returns the live list itself. After a cancelled dialog or a failed search-and-connect it
      // can be null.
      get { return m_CurrentInstrument; }
    }

    /// <summary>
    /// Devices including instruments that failed to initialize during detection.
    /// </summary>
    public List<FailedDevice> FailedDevices
    {
      // SearchInstruments clears this same list at its start, so it reflects only the most recent
      // search.
      get { return m_oFailedDevices; }
    }

    /// <summary>
    /// MinimalConnect
    /// </summary>
    public bool MinimalConnect
    {
      // Read-only here; only the connect dialogs set it, and only when they close with OK.
      get { return m_MinimalConnect; }
    }

    /// <summary>
    /// Matches a string case-insensitively against a wildcard pattern (*,?) by converting it into a regular expression.
    /// </summary>
    /// <param name="sString">The sString.</param>
    /// <param name="sMask">The sMask.</param>
    /// <returns>true if the sString contains the sMask.</returns>
    private bool MatchString(string sString, string sMask)
    {
      // Only '*' and '?' are translated; any other regex character in the mask keeps its regex
      // meaning. The pattern is not anchored, so the mask may match anywhere inside the string.
      // For example, mask 'AB*' becomes 'AB.*' and matches both 'XAB1' and 'AB'.
      String sMaskEvaluateString = sMask;

      sMaskEvaluateString = sMaskEvaluateString.Replace("*", ".*");
      // '?' stands for exactly one arbitrary character: 'A?C' becomes 'A.{1}C', which matches
      // 'ABC' but not 'AC'. A bare '*' becomes '.*', which matches any string, including an empty
      // one.
      sMaskEvaluateString = sMaskEvaluateString.Replace("?", ".{1}");

      // Only the success flag is used, so ExplicitCapture just avoids capturing groups that nobody
      // reads.
      Regex match = new Regex(sMaskEvaluateString, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

      Match m = match.Match(sString);
      return m.Success;
    }

    /// <summary>
    /// Parse the connection filter string.
    /// </summary>
    /// <param name="sFilter">The instrument connection filter string</param>
    /// <returns>Dictionary of instrument restriction settings</returns>
    public static Dictionary<string, string> ParseConnectionFilterString(string sFilter)
    {
      Dictionary<string, string> oDictParseResult = new Dictionary<string, string>();

      // A null or empty filter is not an error. The empty dictionary makes every caller fall back
      // to its defaults.
      if (string.IsNullOrEmpty(sFilter))
      {
        // no params available
        return oDictParseResult;
      }

      // A key is letters only. A value runs up to the next comma or whitespace, one optional space
      // is allowed on each side of '=', and the comma is optional. For example, 'porttype =
      // usb,name=a*' gives PORTTYPE→USB and NAME→A*, and 'A=1 B=2' also yields two pairs.
      Regex expression = new Regex(@"\s?(?<token>[a-zA-Z]+)\s?=\s?(?<tokenparams>[^,\s]+),?",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

      Match match = expression.Match(sFilter);
      // Only a string with no KEY=VALUE anywhere in it throws. Text between matches is skipped
      // silently because Match and NextMatch search ahead.
      if (!match.Success)
      {
        // During parse
        throw new InstrumentException("ERR_PARAMETER_FORMAT|connection filter");
      }

      do
      {
        string sToken = match.Groups["token"].Value;
        string sTokenParams = match.Groups["tokenparams"].Value;
        // Keys and values are stored upper-cased. A key repeated in any casing, such as 'TYPE=A,
        // type=B', makes Dictionary.Add throw ArgumentException.
        oDictParseResult.Add(sToken.ToUpper(), sTokenParams.ToUpper());
        match = match.NextMatch();
      }
      while (match.Success);

      return oDictParseResult;
    }

    /// <summary>
    /// Returns a list of instruments with connection parameters.
    /// </summary>
    /// <param name="sFilter">Connectionstring</param>
    /// <returns>List of instruments</returns>
    public List<InstrumentOnPort> GetInstruments(string sFilter)
    {
      // Uses the default searching title and shows the dialog.
      return GetInstruments(sFilter, ResourceInstrumentServer.SearchingInstruments);
    }

    /// <summary>
    /// Returns a list of instruments with connection parameters.
    /// </summary>
    /// <param name="sFilter">Connectionstring</param>
    /// <param name="sTitle">Title of searching dialog</param>
    /// <returns>List of instruments</returns>
    public List<InstrumentOnPort> GetInstruments(string sFilter, string sTitle)
    {
      // Shows the searching dialog unless the three-argument overload is called with false.
      return GetInstruments(sFilter, sTitle, true);
    }

    /// <summary>
    /// Returns a list of instruments with connection parameters.
    /// </summary>
    /// <param name="sFilter">Connectionstring</param>
    /// <param name="sTitle">Title of searching dialog</param>
    /// <param name="bShowDialog">Show searching dialog</param>
    /// <returns>List of instruments</returns>
    public List<InstrumentOnPort> GetInstruments(string sFilter, string sTitle, bool bShowDialog)
    {
      // SearchInstruments runs as the work method of FormBreakThread and receives the filter
      // string as its parameter.
      FormBreakThread formThread = new FormBreakThread(SearchInstruments, null);
      formThread.WaitWithoutThread = true;
      formThread.Param = sFilter;
      formThread.WindowText = sTitle;
      formThread.Message = ResourceInstrumentServer.PleaseWait;
      formThread.ShowDialogWhileRunning = bShowDialog;
      formThread.ShowDialog();
      // SearchInstruments assigns this field only as its very last step, after every device has
      // been processed.
      return m_oTmpInstrumentList;
    }

    /// <summary>
    /// Detection method which executes in a separate thread during the FormBreakThread thread process.
    /// </summary>
    /// <param name="param">Object input for FormBreakThread</param>
    public void SearchInstruments(object param)
    {
      ///////////////////// get instrument object by connection type /////////////////////
      m_oFailedDevices.Clear();
      // A malformed filter throws here, before any device is touched or the failed list is
      // refilled.
      Dictionary<string, string> dictParams = ParseConnectionFilterString(param as string);
      string sPortType = string.Empty;
      // TryGetValue leaves sPortType null when PORTTYPE is absent, and DetectDevices treats a null
      // filter as all port types.
      dictParams.TryGetValue("PORTTYPE", out sPortType);

      //SearchInstruments can only search for one type
      List<DeviceOnPort> devices = DetectDevices(sPortType, null);

      // Matching instruments are collected here. Each match is inserted at index 0, so devices
      // detected later come first, while an enabled built-in stacker entry is appended.
      List<InstrumentOnPort> matchingInstruments = new List<InstrumentOnPort>();
      ///////////////////// fill instrumentlist by connection type /////////////////////
      for (int i = 0; i < devices.Count; i++)
      {
        // give the forms a chance to paint
        Application.DoEvents();

        // A fresh entry per device, so a failure affects only this device; the finally block
        // closes whatever port it got.
        InstrumentOnPort newInstrument = new InstrumentOnPort();

        try
        {
          // Instrument
          newInstrument.Device = devices[i];
          // An empty instrument type is passed, so the driver name and driver parameter found
          // during detection select the driver. Port and driver failures surface as exceptions
          // caught below.
          newInstrument.Instrument = CreateInstrument(
            devices[i].m_sPortType,
            devices[i].m_sPort,
            devices[i].m_sPortParams,
            "",
            devices[i].m_sDriver,
            devices[i].m_sDriverParam
            );

          // Port
          newInstrument.Port = newInstrument.Instrument.GetComPort("*");

          // scan the device
          string option = "";
          // OPTION sets the init depth. A value containing MINIMAL gives a minimal init, unless it
          // also contains DEFAULT or MAXIMAL, which is rejected. Without MINIMAL, or without
          // OPTION at all, a normal init runs. The rejection is thrown inside the try, so each
          // device is recorded as failed rather than the whole search aborting.
          if (dictParams.TryGetValue("OPTION", out option))
          {
            if (option.Contains("MINIMAL"))
            {
              if (option.Contains("DEFAULT") || option.Contains("MAXIMAL"))
              {
                // bad format
                throw new InstrumentException("ERR_PARAMETER_FORMAT|connection filter string OPTION");
              }
              newInstrument.Instrument.InitInstrument(newInstrument.Device, InitInstrumentType.Minimal);
            }
            else
            {
              // Since now, the full initialization is the default when querying instrument parameters
              newInstrument.Instrument.InitInstrument(newInstrument.Device, InitInstrumentType.Normal);
            }
          }
          else
          {
            // Since now, the full initialization is the default when querying instrument parameters
            newInstrument.Instrument.InitInstrument(newInstrument.Device, InitInstrumentType.Normal);
          }

          // All three flags must end true. Each restriction defaults to '*' when its key is
          // missing from the filter.
          bool bMatchingName = false;
          bool bMatchingType = false;
          bool bMatchingSerial = false;

          string sFilteredName = string.Empty;
          string sFilteredType = string.Empty;
          string sFilteredSerial = string.Empty;

          // Check the restrictions
          if (!dictParams.TryGetValue("NAME", out sFilteredName))
          {
            sFilteredName = "*";
          }

          if (!dictParams.TryGetValue("TYPE", out sFilteredType))
          {
            sFilteredType = "*";
          }

          if (!dictParams.TryGetValue("SERIAL", out sFilteredSerial))
          {
            sFilteredSerial = "*";
          }

          // A serial filter containing _SIM_ is widened to '*', so for such a filter only name and
          // type restrict the match.
          if (sFilteredSerial.Contains("_SIM_"))
          {
            // For simulation devices the serial number must be set to "*"
            // to avoid problems when the device reports the serial number
            // of the simulated device instead of the serial of the template device.
            sFilteredSerial = "*";
          }

          // A null name, a null type list or a null device serial leaves its flag false, so such
          // an instrument is not added even when every filter is '*'.
          if (newInstrument.Instrument.InstrumentName != null)
          {
            if (MatchString(newInstrument.Instrument.InstrumentName, sFilteredName))
            {
              bMatchingName = true;
            }
          }

          if (newInstrument.Instrument.InstrumentTypes != null)
          {
            foreach (string sType in newInstrument.Instrument.InstrumentTypes)
            {
              // Any one of the instrument's types matching is enough. Both sides are upper-cased,
              // and MatchString ignores case as well.
              if (MatchString(sType.ToUpper(), sFilteredType.ToUpper()))
              {
                bMatchingType = true;
                break; //leave for-loop because type has been found
              }
            }
          }

          // The serial is taken from the detected device data, while name and type come from the
          // initialized instrument.
          if (newInstrument.Device.m_sInstrumentSerial != null)
          {
            if (MatchString(newInstrument.Device.m_sInstrumentSerial, sFilteredSerial))
            {
              bMatchingSerial = true;
            }
          }

          if (bMatchingName && bMatchingType && bMatchingSerial)
          {
            // fits all requirements so can be added to matchingInstruments List...
            if (newInstrument.Instrument is IInstrumentWithBuiltInStacker instrumentWithBuiltInStacker)
            {
              // A stacker is considered only after a normal init, that is when OPTION is absent,
              // empty or lacks MINIMAL; the format check above rules out the other combinations.
              if (string.IsNullOrEmpty(option) || !option.Contains("MINIMAL"))
              {
                // check if built-in stacker is enabled
                bool enableBuiltInStacker = false;
                // Only the first m_sBuiltInStacker entry is read. Its first '|'-separated part
                // must have the form KEY=VALUE with VALUE equal to YES in any case. 'X=yes|…'
                // enables the stacker; 'X' alone or 'X=NO' does not.
                if (newInstrument.Device.m_sBuiltInStacker.Length > 0)
                {
                  var parts = newInstrument.Device.m_sBuiltInStacker[0].Split(new[] { '|' });
                  if (parts.Length > 0)
                  {
                    var subparts = parts[0].Split(new[] { '=' });
                    if (subparts.Length > 1)
                    {
                      enableBuiltInStacker = subparts[1].Equals("YES", StringComparison.OrdinalIgnoreCase);
                    }
                  }
                }

                if (enableBuiltInStacker)
                {
                  // add the embedded stacker as an own instrument on the same device;
                  // the main instrument is inserted in front of it below
                  var mainInstrumentOnPort = newInstrument;
                  // The instrument returned by GetStackerInstrument is placed in this entry, whose
                  // Device and Port values come from the detected device, and the entry is
                  // appended to the results.
                  mainInstrumentOnPort.Instrument = instrumentWithBuiltInStacker.GetStackerInstrument();
                  matchingInstruments.Add(mainInstrumentOnPort);
                }
              }
            }

            // The main instrument goes to the front of the result list.
            matchingInstruments.Insert(0, newInstrument);
          }
        }
        catch (Exception e)
        {
          // Any exception from creation, init, option checking or filtering lands here. The device
          // is skipped instead of stopping the loop, and the FullManual path later lists these
          // failures.
          FailedDevice failed = new FailedDevice();
          failed.Device = devices[i];
          failed.Exception = e;
          m_oFailedDevices.Add(failed);
        }
        finally
        {
          // Close port in any case
          if (newInstrument.Port != null)
          {
            // The port is closed on every path through the try, so the connect paths reopen it
            // later with Port.Open and the device's port and parameters.
            newInstrument.Port.Close();
          }
        }
      }
      // Published only after the loop, as the one result GetInstruments returns.
      m_oTmpInstrumentList = matchingInstruments;
    }

    /// <summary>
    /// Returns the raw access module to a specific instrument.
    /// </summary>
    /// <param name="sPortType">Porttype</param>
    /// <param name="sPort">Port</param>
    /// <param name="sPortParams">Port parameters</param>
    /// <param name="sInstrumentType">Instrumenttype</param>
    /// <param name="sInstrumentName">Instrument</param>
    /// <param name="sInstrumentParams">Instrument parameters</param>
    /// <returns>Raw access module to a specific instrument</returns>
    public IInstrumentCom GetRawInstruments(string sPortType, string sPort,
      string sPortParams, string sInstrumentType, string sInstrumentName,
      string sInstrumentParams)
    {
      // The port is created first, so a missing port fails with ERR_NO_INSTRUMENT_BECAUSE_NO_PORT
      // before any driver object exists.
      IPortCom port = m_comServer.CreatePort(sPortType, sPort, sPortParams);
      if (port == null)
      {
        throw new InstrumentException("ERR_NO_INSTRUMENT_BECAUSE_NO_PORT");
      }

      // The direct cast throws InvalidCastException when the created object is not an
      // IInstrumentCom; only a null result gives ERR_CREATE_INSTRUMENT.
      IInstrumentCom instrument = (IInstrumentCom)m_DriverList.CreateInstance(sInstrumentType, sInstrumentName, sInstrumentParams);

      if (instrument == null)
      {
        throw new InstrumentException("ERR_CREATE_INSTRUMENT");
      }

      // The port is attached under the key '*', the same key SearchInstruments uses with
      // GetComPort.
      instrument.AttachPort("*", port);
      return instrument;
    }

    /// <summary>
    /// Returns the instrument path to the specified device
    /// </summary>
    /// <param name="portFilter">Port</param>
    /// <param name="instrFilter">Accepts instrumentfilter or "*"</param>
    /// <returns>Instrument path to the specified device</returns>
    public List<DeviceOnPort> DetectDevices(string portFilter, string instrFilter)
    {
      // get all PingValidators of the available drivers
      PingDetectionItemList pingValidators = new PingDetectionItemList();
      // Both loops cast each driver's GetInstance result directly. A null result is skipped, but
      // any non-null instance must implement both validator interfaces or the cast throws
      // InvalidCastException.
      foreach (InstrumentDriver driver in m_DriverList)
      {
        IPingDetectionValidator validator = (IPingDetectionValidator)driver.GetInstance();
        if (validator != null)
        {
          // Ping validators are stored under their ping symbol; the other validators form a plain
          // list.
          pingValidators.Add(validator.PingSymbole, validator);
        }
      }

      // get all NoPingValidators of the available drivers
      DetectionValidatorList noPingValidators = new DetectionValidatorList();
      foreach (InstrumentDriver driver in m_DriverList)
      {
        IDetectionValidator validator = (IDetectionValidator)driver.GetInstance();
        if (validator != null)
        {
          noPingValidators.Add(validator);
        }
      }

      // Every port is visited, and its buffers are cleared even when the port filter below
      // excludes it.
      List<IPort> ports = m_comServer.Ports;

      List<DeviceOnPort> devList = new List<DeviceOnPort>();
      foreach (IPort port in ports)
      {
        // Remove invalid content to get only the command answer in the portbuffers.
        port.ClearReadBuffer();
        port.ClearWriteBuffer();

        // A null filter takes every port. Otherwise MatchString runs against PortType, which is
        // unanchored, so a filter 'COM' also takes any port type containing COM.
        if (portFilter == null || MatchString(port.PortType, portFilter))
        {
          // A port supporting IPortDeviceDetection uses the non-ping validators and is not
          // ping-scanned even if it supports both. A port supporting neither leaves this null and
          // adds nothing.
          DeviceOnPort[] devListNew = null;

          // decide whether to use the "old NoPing detection" or the new "PingDetection"
          if (port is IPortDeviceDetection)
          {
            IPortDeviceDetection portDeviceDetection = port.GetPortDeviceDetection();
            devListNew = portDeviceDetection.GetDevicesOnPort(noPingValidators);
          }
          else
          {
            if (port is IPortPingDetection)
            {
              IPortPingDetection portPingDetection = port.GetPortPingDetection();
              devListNew = portPingDetection.PingDevicesOnPort(pingValidators);
            }
          }
          if (devListNew != null)
            devList.AddRange(devListNew);
        }
      }
      // Devices are concatenated in port order, in the order each port reported them.
      return devList;
    }

    /// <summary>
    /// Creates an instrument with access to all of its functions.
    /// </summary>
    /// <param name="sPortType">Porttype</param>
    /// <param name="sPort">Port</param>
    /// <param name="sPortParams">Port parameters</param>
    /// <param name="sInstrumentType">Instrumenttype</param>
    /// <param name="sInstrument">Instrument</param>
    /// <param name="sInstrumentParams">Instrument parameters</param>
    /// <returns>Instrument</returns>
    public IInstrumentCom CreateInstrument(string sPortType, string sPort,
      string sPortParams, string sInstrumentType, string sInstrument, string sInstrumentParams)
    {
      // Same sequence as GetRawInstruments: port creation, then driver instance, then attaching
      // the port under '*'. Port and driver failures throw the same two InstrumentException codes.
      IPortCom port = m_comServer.CreatePort(sPortType, sPort, sPortParams);
      if (port == null)
      {
        throw new InstrumentException("ERR_NO_INSTRUMENT_BECAUSE_NO_PORT");
      }

      IInstrumentCom instrument = (IInstrumentCom)m_DriverList.CreateInstance(sInstrumentType, sInstrument, sInstrumentParams);

      if (instrument == null)
      {
        throw new InstrumentException("ERR_CREATE_INSTRUMENT");
      }

      instrument.AttachPort("*", port);
      return instrument;
    }

    /// <summary>
    /// Shows the available instruments in the standard detection form.
    /// </summary>
    /// <param name="method">Connectionmethod</param>
    /// <param name="sConnectionString">Connectionstring</param>
    public void ShowAvailableInstruments(InstrumentConnectionMethod method, string sConnectionString, UserControlConnect userControlConnect,
      Form parentForm)
    {
      Cursor tmp = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      Application.DoEvents();

      // Disconnect with settings saved runs first, so current instruments are recorded and their
      // ports closed before detection scans the ports again.
      Disconnect();

      // The search always shows the searching dialog with the default title.
      List<InstrumentOnPort> instrumentList = this.GetInstruments(sConnectionString);
      Dictionary<string, string> dictConnectionString = InstrumentServer.ParseConnectionFilterString(sConnectionString);

      // Only DetectAuto with both a control and a parent form hands the list to the control; every
      // other call just runs the search.
      if (method == InstrumentConnectionMethod.DetectAuto && userControlConnect != null && (parentForm != null))
      {
        userControlConnect.initUserControlConnect(ref instrumentList, sConnectionString, parentForm);
      }
    }

    /// <summary>
    /// Connects
    /// </summary>
    /// <param name="method">Connectionmethod</param>
    /// <param name="sConnectionString">Connectionstring</param>
    /// <param name="parent">Parent</param>
    /// <returns>Instrumentlist</returns>
    public List<InstrumentOnPort> Connect(InstrumentConnectionMethod method, string sConnectionString, IWin32Window parent)
    {
      if (parent != null)
      {
        // A null parent keeps the previously stored owner instead of clearing it.
        m_oParent = parent;
      }

      return Connect(method, sConnectionString);
    }

    /// <summary>
    /// Connects
    /// </summary>
    /// <param name="method">Connectionmethod</param>
    /// <param name="sConnectionString">Connectionstring</param>
    /// <returns>Instrumentlist</returns>
    public List<InstrumentOnPort> Connect(InstrumentConnectionMethod method, string sConnectionString)
    {
      // The wait cursor covers the disconnect and the search and is restored before any dialog
      // below is shown.
      Cursor tmpCursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      Application.DoEvents();

      // Disconnect saves the current instruments to the settings, and the LastSettings and
      // DownloadProcess paths read those records back afterwards.
      Disconnect();

      // Fix for USB devices. The time until the detection can proceed can last some time until 
      // the BOOTLOADER device is detected by Windows.
      if (method == InstrumentConnectionMethod.DownloadProcess)
      {
        // i starts at 60 and the loop runs while i-- > 1, so there are at most 59 detection
        // passes, each failed pass followed by a one-second sleep, before giving up with an
        // exception.
        int i = 60;   // retry about 60 seconds at 1s retry interval plus time for detection
        bool found = false;
        while (i-- > 1)
        {
          List<DeviceOnPort> devices = DetectDevices(null, null);
          foreach (DeviceOnPort device in devices)
          {
            // Devices without a serial are skipped.
            if (device.m_sInstrumentSerial != null && device.m_sInstrumentSerial.Contains("BOOTLOADER"))
            {
              found = true;
              break;
            }
          }
          if (found)
          {
            break; // while loop
          }
          Thread.Sleep(1000);
          Application.DoEvents();
        }
        if (!found)
        {
          throw new InstrumentException("USB-Device with Bootloader not found. Download will fail");
        }
      }

      List<InstrumentOnPort> instrumentList = null;
      // TypeAndAlias searches without showing the dialog or a title; all other methods show the
      // searching dialog.
      if (method == InstrumentConnectionMethod.TypeAndAlias)
      {
        instrumentList = this.GetInstruments(sConnectionString, "", false);
      }
      else
      {
        instrumentList = this.GetInstruments(sConnectionString);
      }
      // Parsed after the search, this dictionary drives the switch below and
      // ThreadConnectToInstrument. The SHOW keys appended next change only sConnectionString, not
      // this dictionary.
      m_DictConnectionString = ParseConnectionFilterString(sConnectionString);

      if (m_AppSettings != null)
      {
        string strVal;
        if (!m_DictConnectionString.TryGetValue("SHOWSIMULATOR", out strVal))
        {
          // A missing SHOWSIMULATOR key is taken from the saved settings, FALSE by default, and
          // appended in the same KEY=VALUE form so the connect dialog receives it; the following
          // key is handled the same way.
          sConnectionString = sConnectionString + ", SHOWSIMULATOR=" + m_AppSettings.GetVal("Connection", "ShowSimulators", "FALSE");
        }

        if (!m_DictConnectionString.TryGetValue("SHOWTECANINSTRUMENTS", out strVal))
        {
          sConnectionString = sConnectionString + ", SHOWTECANINSTRUMENTS=" + m_AppSettings.GetVal("Connection", "ShowGarlarioInstruments", "FALSE");
        }
      }

      // The cursor is restored before the switch, so dialogs and message boxes show the normal
      // cursor.
      Cursor.Current = tmpCursor;

      try
      {
        switch (method)
        {
          case InstrumentConnectionMethod.TypeAndAlias:
            {
              string sType = null;
              string sAlias = null;
              // Both TYPE and ALIAS must be present in the connection string, or this method fails
              // with an exception.
              if (!m_DictConnectionString.TryGetValue("TYPE", out sType) || !m_DictConnectionString.TryGetValue("ALIAS", out sAlias))
              {
                throw new Exception(string.Format("Wrong Connectionstring: '{0}' fpr this connection method", sConnectionString));
              }

              if (m_CurrentInstrument == null)
                m_CurrentInstrument = new List<InstrumentOnPort>();

              // The detected device's type and alias are compared case-insensitively through
              // ToUpper, and every matching entry is added, not only the first.
              foreach (InstrumentOnPort instrOnPort in instrumentList)
              {
                if (instrOnPort.Device.m_sInstrumentType.ToUpper() == sType.ToUpper()
                  && instrOnPort.Device.m_sInstrumentAlias.ToUpper() == sAlias.ToUpper())
                {
                  m_CurrentInstrument.Add(instrOnPort);
                }
              }

              if ((m_CurrentInstrument != null) && (m_CurrentInstrument.Count > 0))
              {
                // ThreadConnectToInstrument is called directly, without the busy dialog thread
                // that ConnectToInstrument starts; DoPark reconnects through this path.
                ThreadConnectToInstrument(null);
              }
              break;
            }

          case InstrumentConnectionMethod.FullManual:
            {
              // The owner is the stored parent, else the first open form. Without a stored parent,
              // at least one form must be open or the indexer throws.
              IWin32Window owner = null;
              if (m_oParent != null)
              {
                owner = m_oParent;
                if (owner == null)
                {
                  owner = Application.OpenForms[0];
                }
              }
              else
              {
                owner = Application.OpenForms[0];
              }

              // The detected list is passed by reference, so the dialog may replace it.
              FrmConnect formConnect = new FrmConnect(ref instrumentList, sConnectionString, m_oDictProductNameTranslation);

              #region Show detection errors
              // Failures recorded by the search are shown in one warning box before the dialog
              // opens, giving each device's name, serial, port and exception message.
              if (m_oFailedDevices.Count > 0)
              {
                string sText = Application.ProductName + " failed to initialize the following devices: \n\n";
                foreach (FailedDevice failed in m_oFailedDevices)
                {
                  sText += string.Format("Device: {0}; Serial Number: {1}; Port: {2}\n with exception: {3}",
                    failed.Device.m_sInstrumentName, failed.Device.m_sInstrumentSerial,
                    failed.Device.m_sPort, failed.Exception.Message);
                }
                MessageBox.Show(owner, sText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              }
              #endregion

              // The reconnect option starts from the user setting and its final state is written
              // back only when the dialog closes with OK.
              bool bAutoReconnect = false;
              if (m_oUserSettings != null)
              {
                bAutoReconnect = (bool)m_oUserSettings.GetVal("General", "AutoReconnect", false);
              }
              formConnect.Reconnect = bAutoReconnect;

              // Only OK saves the dialog's settings and connects. Any other result sets
              // m_CurrentInstrument to null, which Connect then returns.
              if (formConnect.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
              {
                this.m_MinimalConnect = formConnect.MinimalConnect;
                if (m_AppSettings != null)
                {
                  m_AppSettings.SetVal("Connection", "ShowSimulators", formConnect.ShowSimulators.ToString().ToUpper());
                  m_AppSettings.SetVal("Connection", "ShowGarlarioInstruments", formConnect.ShowGarlarioInstruments.ToString().ToUpper());
                  // The simulation model is saved only for a simulated device and cleared to an
                  // empty string otherwise.
                  if (formConnect.isSimulatedDevice)
                  {
                    m_AppSettings.SetVal("Connection", "SimulationModel", formConnect.SimulationModel);
                  }
                  else
                  {
                    m_AppSettings.SetVal("Connection", "SimulationModel", "");
                  }
                }

                if (m_oUserSettings != null)
                {
                  m_oUserSettings.SetVal("General", "AutoReconnect", formConnect.Reconnect);
                }

                if (m_CurrentInstrument == null)
                  m_CurrentInstrument = new List<InstrumentOnPort>();

                // The first selected instrument is added, plus the first additional one if any;
                // ConnectToInstrument then opens and attaches every entry in the list.
                m_CurrentInstrument.Add(formConnect.Instrument[0]);
                if (formConnect.AdditionalInstrument != null
                  && formConnect.AdditionalInstrument.Count > 0)
                {
                  m_CurrentInstrument.Add(formConnect.AdditionalInstrument[0]);
                }

                Application.DoEvents();
                ConnectToInstrument();
              }
              else
              {
                m_CurrentInstrument = null;
              }
              formConnect.Dispose();
              formConnect = null;
              break;
            }

          case InstrumentConnectionMethod.DetectMinimal:
            {
              IWin32Window owner = null;
              if (m_oParent != null)
              {
                owner = m_oParent;
                if (owner == null)
                {
                  owner = Application.OpenForms[0];
                }
              }
              else
              {
                owner = Application.OpenForms[0];
              }

              FrmConnect formConnect = new FrmConnect(ref instrumentList, sConnectionString,
                m_oDictProductNameTranslation);
              // The dialog starts in minimal mode. Its whole Instrument list then replaces
              // m_CurrentInstrument, whereas FullManual adds single entries.
              formConnect.MinimalConnect = true;
              if (formConnect.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
              {
                if (m_AppSettings != null)
                {
                  m_AppSettings.SetVal("Connection", "ShowSimulators", formConnect.ShowSimulators.ToString().ToUpper());
                  m_AppSettings.SetVal("Connection", "ShowGarlarioInstruments",
                    formConnect.ShowGarlarioInstruments.ToString().ToUpper());
                }
                this.m_MinimalConnect = formConnect.MinimalConnect;
                m_CurrentInstrument = formConnect.Instrument;
                ConnectToInstrument();
              }
              else
              {
                m_CurrentInstrument = null;
              }
              formConnect.Dispose();
              formConnect = null;
              break;
            }

          case InstrumentConnectionMethod.LastSettings:
            // Without application settings this path does nothing, and Connect returns what
            // Disconnect left, an empty list or null.
            if (m_AppSettings != null)
            {
              try
              {
                // The count was written by Disconnect. Each Instrument.i setting is one '$' record
                // that must match an instrument found by the search above, or
                // DeserializeInstrument throws.
                int iCount = (int)m_AppSettings.GetVal("Connection", "Instrument.Count", 0);
                m_CurrentInstrument = new List<InstrumentOnPort>();

                // retrieve last settings
                for (int i = 0; i < iCount; i++)
                {
                  InstrumentOnPort instrument = DeserializeInstrument(instrumentList, (string)m_AppSettings.GetVal("Connection", string.Format("Instrument.{0}", i)));
                  m_CurrentInstrument.Add(instrument);
                  // Ports are opened and instruments attached inline rather than through
                  // ThreadConnectToInstrument, so OPTION and MinimalConnect are not consulted and
                  // a normal attach always runs.
                  instrument.Port.Open(instrument.Device.m_sPort,
                                       instrument.Device.m_sPortParams);
                  instrument.Instrument.MessageArrived = InstrumentMessageArrived;
                  instrument.Instrument.DoPark = DoPark;
                  instrument.Instrument.DoUnpark = DoUnpark;

                  // attach instrument with normal init
                  instrument.Instrument.AttachInstrument(instrument.Device, InitInstrumentType.Normal);
                }

                // Zero saved records fall back to the manual dialog.
                if (m_CurrentInstrument.Count < 1)
                {
                  m_CurrentInstrument = Connect(InstrumentConnectionMethod.FullManual, sConnectionString);
                }
              }
              catch (System.Exception)
              {
                // On any failure the ports of entries already added are closed, the list is
                // emptied, and the manual dialog's result replaces it.
                foreach (InstrumentOnPort instrument in m_CurrentInstrument)
                {
                  instrument.Port.Close();
                }
                m_CurrentInstrument.Clear();
                m_CurrentInstrument = Connect(InstrumentConnectionMethod.FullManual, sConnectionString);
              }
            }
            break;

          case InstrumentConnectionMethod.SearchAndConnect:
            try
            {
              string sModel;
              string sName;
              // MODEL and NAME are optional; TryGetValue leaves them null when missing.
              m_DictConnectionString.TryGetValue("MODEL", out sModel);
              m_DictConnectionString.TryGetValue("NAME", out sName);

              m_CurrentInstrument = new List<InstrumentOnPort>();
              for (int i = 0; i < instrumentList.Count; i++)
              {
                // With MODEL set, entries whose instrument name differs from a given NAME are
                // skipped, and the rest get SUBTYPE=MODEL written into their port parameters
                // before opening. Without MODEL, every found instrument is connected unchanged and
                // NAME is ignored.
                if (!string.IsNullOrEmpty(sModel))
                {
                  if (!string.IsNullOrEmpty(sName))
                  {
                    if (instrumentList[i].Instrument.InstrumentName != sName)
                    {
                      continue;
                    }
                    InstrumentOnPort instrOnPort = instrumentList[i];
                    DeviceOnPort dev = instrOnPort.Device;
                    // Example: port parameters 'BAUD=9600' with model 'X' become
                    // 'BAUD=9600@SUBTYPE=X'.
                    dev.m_sPortParams = InstrumentServer.SetSubmodel(dev.m_sPortParams, sModel);
                    // The changed device is assigned back to the entry and the entry back to the
                    // list, so Port.Open below receives the new parameters.
                    instrOnPort.Device = dev;
                    instrumentList[i] = instrOnPort;
                  }
                  else
                  {
                    InstrumentOnPort instrOnPort = instrumentList[i];
                    DeviceOnPort dev = instrOnPort.Device;
                    dev.m_sPortParams = InstrumentServer.SetSubmodel(dev.m_sPortParams, sModel);
                    instrOnPort.Device = dev;
                    instrumentList[i] = instrOnPort;
                  }
                }

                // add instruments
                m_CurrentInstrument.Add(instrumentList[i]);

                instrumentList[i].Port.Open(instrumentList[i].Device.m_sPort,
                                            instrumentList[i].Device.m_sPortParams);
                instrumentList[i].Instrument.MessageArrived = InstrumentMessageArrived;
                instrumentList[i].Instrument.DoPark = DoPark;
                instrumentList[i].Instrument.DoUnpark = DoUnpark;

                // attach instrument with normal init
                instrumentList[i].Instrument.AttachInstrument(instrumentList[i].Device, InitInstrumentType.Normal);
              }
            }
            catch
            {
              // Any failure disconnects what was attached so far, which saves settings, and then
              // leaves m_CurrentInstrument null.
              if (m_CurrentInstrument != null)
              { Disconnect(); }
              m_CurrentInstrument = null;
            }
            break;

          case InstrumentConnectionMethod.DownloadProcess:
            if (m_AppSettings != null)
            {
              try
              {
                int iCount = (int)m_AppSettings.GetVal("Connection", "Instrument.Count", 0);
                m_CurrentInstrument = new List<InstrumentOnPort>();

                // retrieve last settings
                for (int i = 0; i < iCount; i++)
                {
                  string sAlias = "";
                  string sSerial = "";
                  // Only the first saved record has its alias and serial replaced with NO_ALIAS
                  // and BOOTLOADER before matching, so it matches the bootloader device waited for
                  // above; the other records match as saved.
                  if (i == 0)
                  {
                    // overwrite 1st instrument for downloading: normally a Magellan-simulation doesn't have a serial number nor its alias saved
                    sAlias = "NO_ALIAS";
                    sSerial = "BOOTLOADER";
                  }
                  InstrumentOnPort instrument = DeserializeInstrument(instrumentList, (string)m_AppSettings.GetVal("Connection", string.Format("Instrument.{0}", i)), sAlias, sSerial);
                  instrument.Port.Open(instrument.Device.m_sPort,
                                       instrument.Device.m_sPortParams);

                  // attach instrument with normal init
                  instrument.Instrument.InitInstrument(instrument.Device, InitInstrumentType.Normal);
                  m_CurrentInstrument.Add(instrument);
                }
              }
              catch (System.Exception)
              {
                // Any failure, including a record without a match, falls back to the manual
                // dialog.
                m_CurrentInstrument = Connect(InstrumentConnectionMethod.FullManual, sConnectionString);
              }
            }
            break;
        }
      }
      catch (Exception e)
      {
        // The event is set before rethrowing so a waiting busy dialog is released. The exception
        // also goes to the progress form's listener while that form exists.
        m_oConnectedEvent.Set();
        if ((m_oProgressFormInit != null) && (m_oProgressFormInit.ExceptionListener != null))
        {
          m_oProgressFormInit.ExceptionListener(this, e);
        }
        throw e;
      }

      // set inititalized event to unblock waiting thread
      m_oConnectedEvent.Set();

      // When the first instrument's alias contains 'Simulation', its name, alias and serial are
      // copied into the shared simulator information.
      SimulatorInformation simInfo = SimulatorInformation.Instance;
      if ((simInfo != null) && (m_CurrentInstrument != null) && (m_CurrentInstrument.Count > 0))
      {
        InstrumentOnPort instr = m_CurrentInstrument[0];
        if (instr.Instrument.InstrumentAlias.Contains("Simulation"))
        {
          simInfo.Name = m_CurrentInstrument[0].Instrument.InstrumentName;
          simInfo.Alias = m_CurrentInstrument[0].Instrument.InstrumentAlias;
          simInfo.SerialNumber = m_CurrentInstrument[0].Instrument.InstrumentSerialNumber;
        }
      }

      if ((m_CurrentInstrument != null) && (m_CurrentInstrument.Count > 0))
      {
        // The state channel is started only when at least one instrument is connected.
        ConnectStatusChannel(m_CurrentInstrument);
      }

      return m_CurrentInstrument;
    }

    /// <summary>
    /// StateChannelWatcher
    /// </summary>
    public IStateChannelWatcher StateChannelWatcher
    {
      get { return m_oStateChannelWatcher; }
    }

    /// <summary>
    /// Create a StateChannelWatcher of the IStateChannelServer for this connection.
    /// </summary>
    /// <param name="oInstruments"></param>
    private void ConnectStatusChannel(List<InstrumentOnPort> oInstruments)
    {
      // The manager is built on the first instrument's port and started. It becomes the watcher
      // only if its device list has an entry whose short name and serial number both equal the
      // first instrument's.
      InstrumentOnPort instr = oInstruments[0];
      IStateChannelManager manager = new StateChannelManager(instr.Port);
      manager.Start();

      // set state channel watcher if the connected instrument is supporting it
      List<DeviceIdent> identList = manager.DeviceList;
      foreach (DeviceIdent ident in identList)
      {
        if (ident.ShortName == oInstruments[0].Instrument.InstrumentName)
        {
          if (ident.SerialNumber == oInstruments[0].Instrument.InstrumentSerialNumber)
          {
            m_oStateChannelWatcher = manager as IStateChannelWatcher;
          }
        }
      }
    }

    internal void ConnectToInstrument()
    {
      // The flag is raised before the dialog thread starts, so WaitFunction cannot see it false
      // before connecting begins.
      m_IsBusy = true;

      // The reset clears a set left by an earlier Connect, so the new busy dialog waits for this
      // connection's own signal.
      m_oConnectedEvent.Reset();
      Control parentControl = GetParentControl();
      Thread showBusyThread = new Thread(ShowBusy);
      showBusyThread.Name = "Init Instr. Thread";
      showBusyThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      // The busy dialog runs on its own low-priority thread with the caller's UI culture, so its
      // texts match the caller's language.
      showBusyThread.Priority = ThreadPriority.Lowest;
      showBusyThread.Start(parentControl);
      try
      {
        ThreadConnectToInstrument(null);
      }
      finally
      {
        // The flag is cleared even when attaching throws; Connect's catch then sets the event, so
        // the busy dialog still ends.
        m_IsBusy = false;
      }
    }

    /// <summary>
    /// The stored owner's handle is resolved to a WinForms control and its top-level control is
    /// used. The result is null when there is no owner, when the handle belongs to no control, or
    /// when the lookup throws InvalidOperationException.
    /// </summary>
    private Control GetParentControl()
    {
      Control ctrl = null;
      if (m_oParent != null)
      {
        try
        {
          Control ctrlFromHandle = Control.FromHandle(m_oParent.Handle);
          if (ctrlFromHandle != null)
          {
            ctrl = ctrlFromHandle.TopLevelControl;
          }
        }
        catch (InvalidOperationException)
        {
          // cosy panel parent control fails to retrieve top level control
        }
      }

      return ctrl;
    }

    private void ShowBusy(object oParam)
    {
      // Thread entry point; the parameter is the control from GetParentControl and may be null.
      Control oCtrl = (Control)oParam;
      ShowBusyDialog(oCtrl);
    }

    private void ShowBusyDialog(Control oParent)
    {
      // WaitFunction is the dialog's work function, so the dialog lasts exactly as long as that
      // wait, all on the busy thread.
      FormBreakThread oThread = new FormBreakThread(new ParameterizedThreadStart(WaitFunction), null);
      oThread.WindowText = ResourceInstrumentServer.InitializeInstrument;
      oThread.Message = ResourceInstrumentServer.PleaseWait;
      oThread.ParentControl = oParent;

      m_oBusyDialogEvent.Set();
      oThread.ShowDialog(null);
    }

    private delegate void CloseBusyForm();

    private void WaitFunction(object param)
    {
      // Two-stage wait. The AutoResetEvent is consumed once, then the loop polls every 100 ms
      // until ConnectToInstrument clears m_IsBusy.
      m_oConnectedEvent.WaitOne();

      while (m_IsBusy)
      {
        Thread.Sleep(100);
      }
    }

    /// <summary>
    /// ThreadConnectToInstrument
    /// </summary>
    /// <param name="param">Param</param>
    public void ThreadConnectToInstrument(object param)
    {
      // Relies on Connect having set m_DictConnectionString from a connection string before this
      // public method runs.
      InitInstrumentType type = InitInstrumentType.Normal;
      // MinimalConnect counts with or without an OPTION key. Minimal init opens the ports but
      // skips AttachInstrument.
      if (m_DictConnectionString.TryGetValue("OPTION", out var option))
      {
        if (option.Contains("MINIMAL") || MinimalConnect)
        {
          type = InitInstrumentType.Minimal;
        }
      }
      else if (MinimalConnect)
      {
        type = InitInstrumentType.Minimal;
      }

      for (int i = 0; i < m_CurrentInstrument.Count; i++)
      {
        var instrumentOnPort = m_CurrentInstrument[i];
        // Every entry's port is opened with the detected port name and parameters, whatever the
        // init type.
        instrumentOnPort.Port.Open(m_CurrentInstrument[i].Device.m_sPort, m_CurrentInstrument[i].Device.m_sPortParams);
        // Message and park callbacks route back into this server and are set only for entries that
        // have an instrument.
        if (m_CurrentInstrument[i].Instrument != null)
        {
          m_CurrentInstrument[i].Instrument.MessageArrived = InstrumentMessageArrived;
          m_CurrentInstrument[i].Instrument.DoPark = DoPark;
          m_CurrentInstrument[i].Instrument.DoUnpark = DoUnpark;
        }

        if (type != InitInstrumentType.Minimal)
        {
          // The type passed here is always Normal, because a minimal init skips this call.
          m_CurrentInstrument[i].Instrument.AttachInstrument(m_CurrentInstrument[i].Device, type);
        }
      }
    }

    /// <summary>
    /// Messages are dispatched by type, and types not listed are ignored. Start creates a progress
    /// form, hooks its exception listener to the first instrument's port and sets the connected
    /// event; End unhooks and closes the form; Message shows progress; ServiceNotification opens a
    /// message box.
    /// </summary>
    private void InstrumentMessageArrived(object sender, MessageEventArgs args)
    {
      if (args.MessageType == InstrumentMessageType.StartInitializeInstrument)
      {
        m_oProgressFormInit = new ProgressFormInitChecks();
        // The form is not shown yet; ShowInitProgress shows it on the first progress message.
        m_bProgressFormShown = false;
        (m_CurrentInstrument[0].Port as PortCommon).AddExceptionListener(m_oProgressFormInit.ExceptionListener);
        m_oConnectedEvent.Set();
      }
      else if (args.MessageType == InstrumentMessageType.EndInitializeInstrument)
      {
        (m_CurrentInstrument[0].Port as PortCommon).RemoveExceptionListener(m_oProgressFormInit.ExceptionListener);
        m_oProgressFormInit.Close();
        m_oProgressFormInit = null;
      }
      else if (args.MessageType == InstrumentMessageType.Message)
      {
        ShowInitProgress(sender, args);
      }
      else if ((args.MessageType == InstrumentMessageType.ServiceNotification))
      {
        ShowServiceNotification(sender, args);
      }
    }

    /// <summary>
    /// The six park steps run on the first connected instrument, returning false at the first
    /// failed step. Between power-down and the wait the server disconnects, and after power-up it
    /// reconnects through TypeAndAlias and runs the last two steps on the reconnected instrument.
    /// </summary>
    private bool DoPark(object sender)
    {
      InstrumentCommon oInstrCommon = sender as InstrumentCommon;
      IPark iPark = m_CurrentInstrument[0].Instrument as IPark;
      if ((oInstrCommon != null) && (iPark != null))
      {
        string sInstrType = m_CurrentInstrument[0].Device.m_sInstrumentType;
        string sInstrAlias = m_CurrentInstrument[0].Device.m_sInstrumentAlias;
        string sPortType = m_CurrentInstrument[0].Port.PortType;
        // Captured before Disconnect empties the list. Example: port type P, type T, alias A give
        // 'PORTTYPE=P TYPE=T ALIAS=A OPTION=MINIMAL'; the parser accepts pairs separated by a
        // single space without commas.
        string sConnectionString = string.Format("PORTTYPE={0} TYPE={1} ALIAS={2} OPTION=MINIMAL", sPortType, sInstrType, sInstrAlias);

        bool bOk = iPark.Park(ParkProcedure.Part1_Prepare);
        if (!bOk)
          return false;

        bOk = iPark.Park(ParkProcedure.Part2_PowerDown);
        if (!bOk)
          return false;

        // Disconnect saves settings, disposes the watcher and closes the ports while the
        // instrument is powered down.
        Disconnect();

        bOk = iPark.Park(ParkProcedure.Part3_Wait);
        if (!bOk)
          return false;

        bOk = iPark.Park(ParkProcedure.Part4_PowerUp);
        if (!bOk)
          return false;

        Connect(InstrumentConnectionMethod.TypeAndAlias, sConnectionString);
        // An empty list means the TypeAndAlias search found no device with the captured type and
        // alias.
        if (m_CurrentInstrument.Count == 0)
        {
          MessageBox.Show(m_oParent, ResourceInstrumentServer.Parking_ReconnectFailed);
          return false;
        }

        // The references are re-read because the old instrument was detached; the remaining steps
        // use the instrument created by the reconnect.
        oInstrCommon = m_CurrentInstrument[0].Instrument as InstrumentCommon;
        iPark = m_CurrentInstrument[0].Instrument as IPark;

        bOk = iPark.Park(ParkProcedure.Part5_ReInit);
        if (!bOk)
          return false;

        bOk = iPark.Park(ParkProcedure.Part6_Finish);
        if (!bOk)
          return false;

        return true;
      }
      // Returns false when the sender is not an InstrumentCommon or the first instrument does not
      // implement IPark.
      return false;
    }

    private bool DoUnpark(object sender)
    {
      InstrumentCommon oInstrCommon = sender as InstrumentCommon;
      if (oInstrCommon != null)
      {
        // Before the progress form has appeared, the connected event is set and the thread pauses
        // two seconds before the unpark runs with the stored parent as owner.
        if (!m_bProgressFormShown)
        {
          //initialization not finished, maybe the Unpark was called from a CosyTwister
          m_oConnectedEvent.Set();
          System.Threading.Thread.Sleep(2000);
        }

        return oInstrCommon.Unpark(m_oParent);
      }
      return false;
    }

    private void ShowInitProgress(object sender, MessageEventArgs args)
    {
      if ((m_oProgressFormInit != null) && (!m_bProgressFormShown))
      {
        // Only the first progress message of an initialization shows the form, owned by the stored
        // parent.
        m_bProgressFormShown = true;
        m_oProgressFormInit.Show(m_oParent);
      }
      string progressMessage = args.Message;
      // The resource manager is assigned on the Message type itself before constructing, so the
      // text is localized from this server's resources.
      Message.ResourceManager = ResourceInstrumentServer.ResourceManager;
      Message oMsg = new Message(progressMessage);

      if (m_oProgressFormInit != null)
      {
        m_oProgressFormInit.SetStatus(oMsg.MessageTextLocalized, ResourceInstrumentServer.Running, ActionStatus.Action);
      }
    }

    private void ShowServiceNotification(object oSender, MessageEventArgs args)
    {
      // The owner is the progress form once it is visible. Otherwise the connected event is set
      // and the thread pauses two seconds before the modal box, owned by the stored parent, blocks
      // until dismissed.
      IWin32Window owner = m_oParent;
      if (m_bProgressFormShown && (m_oProgressFormInit != null))
      {
        owner = m_oProgressFormInit;
      }
      else
      {
        //initialization not finished, maybe the Unpark was called from a CosyTwister
        m_oConnectedEvent.Set();
        System.Threading.Thread.Sleep(2000);
      }
      MessageBox.Show(owner, args.Message, ResourceInstrumentServer.Caption_ServiceNotification,
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// Disconnect
    /// </summary>
    public void Disconnect()
    {
      // The parameterless form always saves the current instruments to the settings.
      Disconnect(true);
    }

    /// <summary>
    /// Disconnect
    /// </summary>
    /// <param name="saveSettings">Saves settings</param>
    public void Disconnect(bool saveSettings)
    {
      // A null or empty list returns at once and saves nothing, so the records from the last real
      // disconnect stay in the settings.
      if (m_CurrentInstrument == null)
      {
        return;
      }

      if (m_CurrentInstrument.Count == 0)
      {
        return;
      }

      if (m_AppSettings != null)
      {
        // save config
        if (saveSettings)
        {
          // The count is written first, then one record per index, Instrument.0 to
          // Instrument.Count-1, which LastSettings and DownloadProcess read back.
          m_AppSettings.SetVal("Connection", "Instrument.Count", m_CurrentInstrument.Count);
          for (int i = 0; i < m_CurrentInstrument.Count; i++)
          {
            m_AppSettings.SetVal("Connection", string.Format("Instrument.{0}", i), SerializeInstrument(m_CurrentInstrument[i]));
          }
        }
      }

      if (m_oStateChannelWatcher != null)
      {
        StateChannelManager manager = m_oStateChannelWatcher as StateChannelManager;
        if (manager != null)
        {
          manager.Dispose(); //Must be done first because disconnect the instrument is lost message
        }
        m_oStateChannelWatcher = null;
      }

      for (int i = 0; i < m_CurrentInstrument.Count; i++)
      {
        // Entries without an instrument are skipped, and so is closing their ports.
        if (m_CurrentInstrument[i].Instrument != null)
        {
          m_CurrentInstrument[i].Instrument.DetachInstrument();
          m_CurrentInstrument[i].Port.Close();
        }
      }

      // The list is cleared, not replaced, so callers holding it see it empty.
      m_CurrentInstrument.Clear();
    }

    private string SerializeInstrument(InstrumentOnPort instrument)
    {
      // Eight fields are joined by '$': driver, driver parameter, alias, name, serial, port, port
      // parameters and port type. DeserializeInstrument requires exactly eight parts, so a '$'
      // inside any field breaks the round trip.
      StringBuilder sb = new StringBuilder();
      sb.Append(instrument.Device.m_sDriver + "$");
      sb.Append(instrument.Device.m_sDriverParam + "$");
      sb.Append(instrument.Instrument.InstrumentAlias + "$");
      sb.Append(instrument.Instrument.InstrumentName + "$");
      sb.Append(instrument.Instrument.InstrumentSerialNumber + "$");
      sb.Append(instrument.Device.m_sPort + "$");
      sb.Append(instrument.Device.m_sPortParams + "$");
      sb.Append(instrument.Device.m_sPortType);
      return sb.ToString();
    }

    private InstrumentOnPort DeserializeInstrument(List<InstrumentOnPort> instruments, string data)
    {
      return DeserializeInstrument(instruments, data, "", "");
    }

    private InstrumentOnPort DeserializeInstrument(List<InstrumentOnPort> instruments, string data, string alias, string instrumentSerial)
    {
      // The record must split into exactly eight parts. The matching below compares every field
      // except the port name in field 5.
      string[] ser = data.Split('$');
      if (ser.Length != 8)
      {
        throw new InstrumentException("Can not deserialize instrument from settings.\n" + data);
      }

      // Separate subtype from evaluation below. Subtype has to be handled differently
      string submodel = GetSubmodel(ser[6]);
      string aliasToCheck = "";
      string serialToCheck = "";
      // A non-empty alias or serial argument replaces the saved value for matching, as
      // DownloadProcess does for its first record.
      if(string.IsNullOrEmpty(alias))
      {
        aliasToCheck = ser[2];
      } else
      {
        aliasToCheck = alias;
      }

      if(string.IsNullOrEmpty(instrumentSerial))
      {
        serialToCheck = ser[4];
      } else
      {
        serialToCheck = instrumentSerial;
      }

      if (submodel != null)
      {
        // Example: 'BAUD=9600@SUBTYPE=X' gives 'BAUD=9600@', trimmed to 'BAUD=9600'.
        // 'A@SUBTYPE=X@B' gives 'A@@B', collapsed to 'A@B'.
        ser[6] = ser[6].Replace("SUBTYPE=" + submodel, "");
        ser[6] = ser[6].Trim('@').Replace("@@", "@");
      }

      for (var i = 0; i < instruments.Count; i++)
      {
        // When the serial to check contains _SIM_ and the candidate's serial does too, the
        // candidate's serial becomes the one checked, so any simulator passes the serial test. The
        // replacement carries over to later candidates.
        if ((serialToCheck.Contains("_SIM_")) && (instruments[i].Instrument.InstrumentSerialNumber != null) && (instruments[i].Instrument.InstrumentSerialNumber.Contains("_SIM_")))
        {
          // Don't try to match the original serial number!
          serialToCheck = instruments[i].Instrument.InstrumentSerialNumber;
        }

        if (instruments[i].Device.m_sDriver == ser[0] &&
          instruments[i].Device.m_sDriverParam == ser[1] &&
          instruments[i].Instrument.InstrumentAlias == aliasToCheck &&
          instruments[i].Instrument.InstrumentName == ser[3] &&
          instruments[i].Instrument.InstrumentSerialNumber == serialToCheck &&
          instruments[i].Device.m_sPortParams == ser[6] &&
          instruments[i].Device.m_sPortType == ser[7])
        {
          // Original instrument with the requested sub type was found
          if (submodel == null)
          {
            // Without a saved subtype the detected entry is returned as it is.
            return instruments[i];
          }

          // Create new instrument for the requested sub type
          List<string> subTypes = new List<string>(instruments[i].Device.m_sSubTypes);
          // With a subtype, the candidate matches only if its device lists that subtype; otherwise
          // the search moves on. The returned entry carries SUBTYPE written back into its port
          // parameters.
          if (subTypes.Contains(submodel))
          {
            InstrumentOnPort tempInstr = instruments[i];
            DeviceOnPort tempDev = tempInstr.Device;
            tempDev.m_sPortParams = InstrumentServer.SetSubmodel(tempDev.m_sPortParams, submodel);
            tempInstr.Device = tempDev;
            return tempInstr;
          }
        }
      }

      // No matching candidate ends in an exception, which LastSettings and DownloadProcess catch
      // by opening the manual dialog.
      throw new InstrumentException("Can not deserialize instrument from settings.\n" + data);
    }

    /// <summary>
    /// Extracts the submodel entry of an instrument port parameter string
    /// </summary>
    /// <param name="sPortParam"></param>
    /// <returns></returns>
    public static string GetSubmodel(string sPortParam)
    {
      // Null input gives null.
      if (sPortParam == null)
        return null;

      // Parameters are '@'-separated KEY=VALUE parts. The value of the first part whose key is
      // exactly SUBTYPE, case-sensitive, is returned, split at the first '=' only:
      // 'BAUD=9600@SUBTYPE=A=1' gives 'A=1'. No SUBTYPE part gives null.
      string[] sParts = sPortParam.Split('@');
      foreach (string sPart in sParts)
      {
        string[] sTag = sPart.Split(new char[] { '=' }, 2);
        if (sTag.Length == 2 && sTag[0] == "SUBTYPE")
        {
          string sModel = sTag[1];
          return sModel;
        }
      }
      return null;
    }

    /// <summary>
    /// Creates an instrument port parameter string with a new subtype/model entry
    /// 
    /// The result does not contain an additional "@" in the beginning/end of the string
    /// </summary>
    /// <param name="sPortParam"></param>
    /// <param name="sNewModel"></param>
    /// <returns></returns>
    public static string SetSubmodel(string sPortParam, string sNewModel)
    {
      // A null model leaves the parameters unchanged, and null parameters give just the SUBTYPE
      // entry.
      if (sNewModel == null)
        return sPortParam;

      if (sPortParam == null)
        return "SUBTYPE=" + sNewModel;

      string sResult = "";
      bool bAdded = false;
      // Every part is kept in order, each SUBTYPE part is replaced by the new one, and a SUBTYPE
      // part is appended when none existed. For example, 'SUBTYPE=A@BAUD=9600' with 'B' gives
      // 'SUBTYPE=B@BAUD=9600', and an empty string gives 'SUBTYPE=B' after the '@' trim.
      string[] sParts = sPortParam.Split('@');
      foreach (string sPart in sParts)
      {
        string[] sTag = sPart.Split(new char[] { '=' }, 2);
        if (sTag.Length != 2)
        {
          sResult += sPart + "@";
        }
        else if (sTag[0] == "SUBTYPE")
        {
          sResult += "SUBTYPE=" + sNewModel + "@";
          bAdded = true;
        }
        else
        {
          sResult += sPart + "@";
        }
      }
      if (! bAdded)
      {
        sResult += "SUBTYPE=" + sNewModel + "@";
      }
      return sResult.Trim('@');
    }

    /// <summary>
    /// Contains device data and its occurred exception while initialization.
    /// </summary>
    public class FailedDevice
    {
      /// <summary>
      /// Holder filled by the catch block in SearchInstruments; the FullManual path reads the
      /// device's name, serial and port and the exception message from it.
      /// </summary>
      private DeviceOnPort m_oDevice;
      /// <summary>
      /// Device
      /// </summary>
      public DeviceOnPort Device
      {
        get { return m_oDevice; }
        set { m_oDevice = value; }
      }

      private Exception m_oException;
      /// <summary>
      /// Exception
      /// </summary>
      public Exception Exception
      {
        get { return m_oException; }
        set { m_oException = value; }
      }
    }
  }
}
