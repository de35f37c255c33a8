using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using log4net;

using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Common.Results;

namespace Garlario.At.Instrument.Common
{
    #region constants

    public static class FILTERSLIDETYPE
    {
        public const string Em = "EM";
        public const string Ex = "EX";
        /// <summary>
        /// An empty string marks a slide whose type is not known.
        /// </summary>
        public const string NotDefined = "";
    }

    /// <summary>
    /// Filter usage names; several nested constants share the same string, so a usage string alone
    /// does not always identify its mode.
    /// </summary>
    public static class FILTERUSAGE
    {
        public const string Em = "EM";
        public const string Ex = "EX";

        public struct LUM
        {
            public const string Bret = "BRET";
            public const string OD = "OD";
            public const string Empty = "EMPTY";
            public const string Cleared = "CLEARED";
            public const string Automatic = "AUTOMATIC";
            public const string Dark = "DARK";
        }

        public struct ABS
        {
            public const string Ex = "ABS";
        }

        public struct FP
        {
            /// <summary>
            /// The X and Y names are the same for emission and excitation, so FP filters are told
            /// apart by axis, not by direction.
            /// </summary>
            public const string Em_X = "FP.X";
            public const string Em_Y = "FP.Y";
            public const string Ex_X = "FP.X";
            public const string Ex_Y = "FP.Y";
        }

        public struct FI
        {
            /// <summary>
            /// Emission and excitation both map to "FI"; direction must come from elsewhere.
            /// </summary>
            public const string Em = "FI";
            public const string Ex = "FI";
        }
    }

    /// <summary>
    /// The values equal the matching FILTERUSAGE constants, so stored strings stay valid after
    /// switching to FILTERUSAGE.
    /// </summary>
    [Obsolete("Use type class FILTERUSAGE instead.")]
    public static class WAVELENGTHTYPE
    {
        public const string EM = "EM";
        public const string EX = "EX";
        public const string BRET = "BRET";
        public const string OD = "OD";
        public const string EMPTY = "EMPTY";
    }
    #endregion
    #region Exported types

    [Flags]
    public enum ControlMode
    {
        Default = 0,
        EVOware = 1,
        EVOlyzer = 2,
        Magellan = 3,
    }

    #endregion
    #region Interfaces

    /// <summary>
    /// Common interface for connect/disconect/ start script
    /// </summary>
    public interface IConnectServerCommon
    {
        /// <summary>
        /// wndParent is the owner for any dialog the chosen connection method shows.
        /// </summary>
        bool Connect(string strInstrument, InstrumentConnectionMethod oMethod, IWin32Window wndParent);

        bool Disconnect();

        string InstrumentName { get; set; }

        string InstrumentProductName { get; set; }

        bool Simulation { get; }

        /// <summary>
        /// Maps instrument names to the product names shown to the user.
        /// </summary>
        Dictionary<string, string> ProductNameTranslation { get; set; }

        string SerialNumber { get; }

        string AliasName { get; }

        void SendExceptionDefaultActions();


        void StartScript(
            object objScript,
            string strName,
            DeviceCapabilities objCapabilities,
            IWin32Window wndParent,
            IMeasurementDataOutput objOutput);

        /// <summary>
        /// Starts the script with the stacker.
        /// </summary>
        /// <param name="objScript">The obj script.</param>
        /// <param name="strName">Name of the STR.</param>
        /// <param name="objCapabilities">The obj capabilities.</param>
        /// <param name="wndParent">The WND parent.</param>
        /// <param name="objOutput">The obj output.</param>
        /// <returns></returns>
        bool StartScriptWithStacker(
            object objScript,
            string strName,
            DeviceCapabilities objCapabilities,
            IWin32Window wndParent,
            IMeasurementDataOutput objOutput);

        /// <summary>
        /// Verifies that the specified script is valid.
        /// </summary>
        /// <param name="objScript">The script which is checked by the Instrument logic.</param>
        /// <returns>True if valid.</returns>
        bool ValidateScript(object objScript);

        object GetInstrumentDefinitions();

        void StopScript();

        void StopListening(bool bImmediate);

        void ShowServiceDialog(Form objParent);

        /// <summary>
        /// With bAutoRun the test is started right away instead of only opening the dialog.
        /// </summary>
        void RunBuiltInTest(Form objParent, bool bAutoRun);

        void ConfigureBuiltInTest(Form objParent);

        /// <summary>
        /// Iniviates the run of the internal test of the instrument.
        /// </summary>
        /// <returns>True if autotest mode was successfull started.</returns>
        bool AutoTestMode();

        /// <summary>
        /// Returns if the connected instrument supports a test for instrument
        /// handling, liquid handling and instrument reading.
        /// </summary>
        /// <returns>True if build in test is available.</returns>
        bool SupportsBuildInTest();

        void UploadData(string strCmd, object objScript);

        object DownloadData(string strCmd);

        /// <summary>
        /// Each setter replaces a single handler rather than adding one to a list.
        /// </summary>
        void SetScriptStartedHandler(ScriptStartedType fctnHandler);

        void SetScriptStoppedHandler(ScriptStoppedType fctnHandler);

        void SetScriptDataHandler(ScriptDataType fctnHandler);

        void SetOutputExceptionListener(ExceptionListener listener);

    }

    public interface IDurationTestCommunication
    {
        void WriteTestResults(string filename, IWin32Window win32Handle);

        bool Connect(IWin32Window win32Handle);

        void Disconnect();

        void ConfigDurationTest(IWin32Window win32Handle);

        /// <summary>
        /// timespan limits how long the test runs; progress and the final status are reported
        /// through progressFunction.
        /// </summary>
        void StartDurationTest(
            DurationTestProgressDelegate progressFunction,
            TimeSpan timespan,
            string testreason);

        void StopDurationTest();

        IInformation GetInformationInterface();

        /// <summary>
        /// Win test finished
        /// </summary>
        /// <returns></returns>
        bool IsDurationTestRunning();
    }

    /// <summary>
    /// Interface providing informations about the instrument and the Garlario Control Server
    /// </summary>
    public interface IInformation
    {
        string GetInstrumentConnectionString();

        string GetInstrumentName();

        string GetProductName();

        string GetInstrumentAlias();

        void SetInstrumentAlias(string alias);

        string GetInstrumentVersion();

        /// <summary>
        /// Gets the instrument serial.
        /// </summary>
        /// <returns>Serial number instrument</returns>
        string GetInstrumentSerial();

        bool IsSimulated();

        void SetInstrumentLanguage(string language);

        string GetInstrumentLanguage();

        string[] GetInstrumentType();

        /// <summary>
        /// InvalidateInstrumentDefinitions discards the cached definitions so the next
        /// GetInstrumentDefinitions call fetches them again.
        /// </summary>
        GarlarioFile GetInstrumentDefinitions();
        void InvalidateInstrumentDefinitions();

        /// <summary>
        /// GetInstrumentFunctionList - asks instrument for its function list
        /// </summary>
        /// <remarks>
        /// IMPORTANT: This function is intended to be called as a service call
        /// and NOT during measurement. It may have side effects as it changes
        /// a filter wheel state to query the instrument for an answer.
        /// </remarks>
        /// <returns></returns>
        FunctionList GetInstrumentFunctionList();
        ModuleList GetInstrumentModuleList();

        void SetInstrumentFunctionList(FunctionList functions);

        /// <summary>
        /// Selects which kind of controlling software the instrument behaves for; Default is 0.
        /// </summary>
        ControlMode ControlMode { get; set; }
    }

    /// <summary>
    /// Interface for common movement of different modules
    /// </summary>
    public interface IMovement
    {
        void PlateIn();
        void PlateOut();
        /// <summary>
        /// Open the plate handling mechanism
        /// </summary>
        /// <param name="flag"></param>
        void PlateOut(MovementFlags flag);

        /// <summary>
        /// Checks the actual state of plate and tip positions.
        /// </summary>
        /// <returns>The position of Plate: 'Out'  / 'In' / 'Intermediate' </returns>
        string GetPlatePosition();

        /// <summary>
        /// Determines whether the plate is detected to be fully in the instrument (or stacker).
        /// </summary>
        /// <returns>True if plate is fully in.</returns>
        bool IsPlateIn();

        /// <summary>
        /// Determines whether the plate is most likely to be out of the instrument (or stacker).
        /// </summary>
        /// <returns>True if plate is possibly out.</returns>
        /// <remarks>This method is not intended to replace reading the plate tray barcode.
        /// It will not detect a plate that has been manually inserted after the instrument has been switched on
        /// and moved to an intermediate position for example.</remarks>
        bool IsPlateOut();

        /// <summary>
        /// For every instrument which needs some special movements, this function need to be implemented.
        /// The Movement-Dialog will be loaded only if InstrumentDefintions call is defined.
        /// While the Mainwindow provides a menu entry, the dialog can also be called while background measurement.
        /// </summary>
        /// <param name="parent">Refers to the parent window of the InstrumentCommunication.</param>
        void ShowMovementsDialog(IWin32Window parent);
    }

    /// <summary>
    /// Interface for each instrument which have a cleanup step before ending a session.
    /// </summary>
    public interface IPark
    {
        bool Park(IWin32Window oParentWnd);

        /// <summary>
        /// Runs one step of the park sequence; the overload with a window runs it interactively.
        /// </summary>
        bool Park(ParkProcedure eProcedure);
    }

    #endregion
    #region Exported types

    /// <summary>
    /// Status of Duration Test
    /// </summary>
    [Flags]
    public enum StatusDurationTest : int
    {
        Finished = 0,
        Timeout = 1,
        Error = 2,
        InstrumentException = 3,
        Exception = 4
    }

    /// <summary>
    /// Delegate to inform user about duration test progress.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="o"></param>
    public delegate void DurationTestProgressDelegate(
        StatusDurationTest status,
        object o);

    /// <summary>
    /// The way to connect to an instrument.
    /// </summary>
    public enum InstrumentConnectionMethod
    {
        UserDialog = 0,
        Manually = 1,
        LastConnection = 2,
        UserDialogMinimalConnect = 3,
        DownloadBootMode = 4,
        UserControl = 5,
        Aliasname = 6,
        // Names used by the instrument server for the same methods.
        FullManual = UserDialog,
        SearchAndConnect = Manually,
        LastSettings = LastConnection,
        DetectMinimal = UserDialogMinimalConnect,
        DownloadProcess = DownloadBootMode,
        DetectAuto = UserControl,
        TypeAndAlias = Aliasname,
    }

    /// <summary>
    /// This enumeration used to define which plate-out will be performed
    /// In Twister and Varioskan used from PlateMovementDlg
    /// </summary>
    [Flags]
    public enum MovementFlags : int
    {
        LeftOut = 0, // if device has only one PlateOut function then LeftOut = PlateOut or Out
        RightOut = 0x0001, // following others for future calls
        None = LeftOut,
        ExtRight = RightOut
    }

    #endregion
    #region Delegates
    public delegate void ScriptStartedType(string strName);
    public delegate void ScriptStoppedType(string strName);
    public delegate void ScriptDataType(ProgressArguments oArgs);


    #endregion
}
