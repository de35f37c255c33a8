using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Garlario.At;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Common.MathLib;
using Garlario.At.Communication.Common;
using Garlario.At.Stacker.Server;

namespace Garlario.At.Measurement.Server
{
	/// <summary>
	/// Specifies the method to be used to connect the instrument.
    /// For action methods containing a fileName parameter, Common.IO.ConfigFileManager
    /// path example (created in Setup.Measurement.Server.PreBuild):
    /// C:\Program Files\Garlario\Installation\Measurement.DLL_MCS_1.9.1.8\Bin_MCS_1.9.1.8\
    /// </summary>
	public enum ConnectionMethod
	{
		/// <summary>User dialog (it opens a dialog)</summary>
		UserDialog = 0,
		/// <summary>Manually (use parameters from .Connect)</summary>
		Manually = 1,
		/// <summary>Last known connection</summary>
		LastConnection = 2,
		/// <summary>Used for generating the register key. Only a simulator is connected.</summary>
		UserDialogMinimalConnect = 3,
        /// <summary>Boot mode connection (e.g. after loading a new firmware the M1000 is in this mode)</summary>
        DownloadBootMode = 4,
        /// <summary>Allows the user to control MCU and Reader when connection</summary>
        UserControl = 5
	}

	/// <summary>
	/// Sets the exception mode.
	/// </summary>
	public static class EXCEPTIONMODE
	{
		/// <summary>
		/// (default) Shows all exceptions.
		/// </summary>
		public const string AllExceptions = "";
		/// <summary>
		/// Does not throw validation exceptions.
		/// </summary>
		public const string NoValidationExceptions = "NoValidationExceptions";
	}

	/// <summary>
	/// Interface class for IMeasurementServer
	/// </summary>
	public interface IMeasurementServer
	{
		/// <summary>
		/// Connects to a instrument.
		/// </summary>
		/// <param name="method">Specifies how the instrument is connected</param>
		/// <param name="sFilter"></param>
		/// <param name="parent">Enables modal measurementserver dialogs.</param>
		/// <returns></returns>
		bool Connect(InstrumentConnectionMethod method, string sFilter, IWin32Window parent);

		/// <summary>
		/// Connects to a instrument.
		/// </summary>
		/// <param name="method">Specifies how the instrument is connected</param>
		/// <param name="sFilter"></param>
		/// <returns></returns>
		bool Connect(InstrumentConnectionMethod method, string sFilter);

		/// <summary>
		/// Disconnects from the instrument.
		/// </summary>
		/// <param name="saveSettings"></param>
		void Disconnect(bool saveSettings);

		/// <summary>
		/// Gets the connection info.
		/// </summary>
		/// <value>The connection info.</value>
		string ConnectionInfo { get; }

		/// <summary>
		/// Gets the instrument custom configuration.
		/// </summary>
		/// <value>The instrument custom configuration.</value>
		string InstrumentConfiguration { get; }

		/// <summary>
		/// Gets the connected instruments.
		/// </summary>
		/// <value>The connected instruments.</value>
		InstrumentsOnPort ConnectedInstruments { get; }

		/// <summary>
		/// Gets the stacker server.
		/// </summary>
		/// <value>The stacker server.</value>
		IStackerServer StackerServer { get; }

		/// <summary>
		/// Gets the connected reader.
		/// </summary>
		/// <value>The connected reader.</value>
		IReader ConnectedReader { get; }

		/// <summary>
		/// Gets the connected stacker.
		/// </summary>
		/// <value>The connected stacker.</value>
		IStacker ConnectedStacker { get; }

		/// <summary>
		/// Actions as string
		/// <para>assingning new actions resets RunObjects method</para>
		/// </summary>
		/// <value>The actions list as a string.</value>
		string ActionsAsString { get; set; }

		/// <summary>
		/// Actions as ActionList object
		/// <para>assingning new actions resets RunObjects method</para>
		/// </summary>
		/// <value>The actions as objects.</value>
		GarlarioFile ActionsAsObjects { get; set; }

		/// <summary>
		/// Actions as a filename
		/// <para>reading doesn't change ActionsAsObjects RunObjects method</para>
		/// </summary>
		/// <value>The actions as a filename.</value>
		string ActionsAsFile { set; }

		/// <summary>
		/// Gets or sets the exception mode.
		/// </summary>
		/// <value>The exception mode.</value>
		/// <example>IMeasurementServer M1000; ... M1000.ExceptionMode = EXCEPTIONMODE.NoValidationExceptions;</example> 
		string ExceptionMode { get; set; }

		/// <summary>
		/// Checks if the list of actions is valid.
		/// <para>fills ValidationMessage object with all found warnings and errors.</para>
		/// <para>example 1: if(!Measurement.IsValid(ValidationLevel.ErrorsOnly)) {...}</para>
		/// <para>Measurement = new Measurement();</para>
		/// </summary>
		/// <param name="validationLevel">The validation level.</param>
		/// <returns>
		/// 	<c>true</c> if valid; otherwise, <c>false</c>.
		/// </returns>
		bool IsValid(ValidationLevel validationLevel);

		/// <summary>
		/// Validates the specified level.
		/// </summary>
		/// <param name="validationLevel">The validation level.</param>
		/// <returns></returns>
		ValidationMessages Validate(ValidationLevel validationLevel);

		/// <summary>
		/// Validates the XML file.
		/// </summary>
		/// <param name="sFilename">The filename.</param>
		/// <returns></returns>
		string ValidateFile(string sFilename);

		/// <summary>
		/// Runs the connected instrument with the loaded script
		/// </summary>
		/// <example>
		/// class Test {
		///		private Measurement mes;
		///		
		///		// constructor
		///		public Test() {}
		///		
		///		// start measure
		///		public void DoMeasure() {
		///			
		///		}
		/// }
		/// </example>
		[Obsolete("Run() has been deprecated. Please use Run(Guid uid) instead.")]
		void Run();

		/// <summary>
		/// Runs the connected instrument with the provided script
		/// </summary>
		/// <param name="uid"></param>
		void Run(Guid uid);

		/// <summary>
		/// Breaks the specified instrument.
		/// </summary>
		void Break();

		/// <summary>
		/// Continues the specified instrument.
		/// </summary>
		void Continue();

		/// <summary>
		/// Stops the specified instrument.
		/// </summary>
		void Stop();

		/// <summary>
		/// Runs the specified instrument based on an XML string.
		/// </summary>
		/// <param name="xmlActions">The XML document.</param>
		void RunXML(string xmlActions);

		/// <summary>
		/// Runs the specified instrument with an ArrayList of actions
		/// </summary>
		/// <param name="lstActions">The list of actions.</param>
		void RunObjects(ArrayList lstActions);

		/// <summary>
		/// Calls the callback if an event occurs during measurement
		/// </summary>
		/// <param name="listener"></param>
		/// <example>
		/// class Test : IExceptionListener, ExternalActionListener {
		/// 	private Measurement mes;
		/// 	// constructor
		/// 	public Test() {
		///			mes.AddExceptionListener(this);
		///			mes.AddExternalActionListener(this);
		/// 	}
		/// 
		/// 	// start measure
		/// 	public void DoMeasure() {
		/// 
		/// 	}
		/// 
		/// 	public void listenOnException(ExceptionItem item) {
		/// 		Console.WriteLine("Exception occured");
		/// 	}
		/// 
		/// 	public void listenOnExternalAction(ExternalAction action) {
		/// 		Console.WriteLine("ExternalEvent occured:" + action.ToString());
		/// 	}
		/// }
		/// </example>
		void AddExceptionListener(ExceptionListener listener);

		/// <summary>
		/// Removes the exception listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		void RemoveExceptionListener(ExceptionListener listener);

		/// <summary>
		/// Removes all exception listeners.
		/// </summary>
		void RemoveAllExceptionListeners();

		/// <summary>
		/// Adds an external action listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		void AddExternalActionListener(ExternalActionListener listener);

		/// <summary>
		/// Removes the external action listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		void RemoveExternalActionListener(ExternalActionListener listener);

		/// <summary>
		/// Removes all external action listeners.
		/// </summary>
		void RemoveAllExternalActionListeners();

		/// <summary>
		/// Gets the possible module list from instrument.
		/// </summary>
		/// <returns></returns>
		PossibleModuleItems GetPossibleModuleList();

		/// <summary>
		/// Gets the possible module list.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
		/// <returns></returns>
		PossibleModuleItems GetPossibleModuleList(Int32 instrument);

		/// <summary>
		/// Check if all files are present that are required to perform "IsAutoBlankNeeded".
		/// </summary>
		/// <param name="xmlData">string containing xml data</param>
		/// <param name="sInstrument">string contains instrument revision</param>
		/// <param name="addInfo">could be null or a dictionary containing keys as LookupTableDataFile and value relative files paths</param>
		/// <returns></returns>
		bool IsCuvetteBlanked(string xmlData, string sInstrument, out Dictionary<string, string> addInfo);
	}
}

/// <summary>
/// Represents the current revision of M1000 DocumentManagement module
/// </summary>
internal class ModuleRevision
{
    /// <summary>
    /// Current revision collection acorrding to current code implementations
    /// </summary>
    internal static Dictionary<string, int> Revisions;
}
