using System;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Connect.Reader;
using Garlario.At.Common.Results;
using Garlario.At.Common.Controls;


namespace Garlario.At.XFluor.Device {
	/// <summary>
	/// Type of method to be called whenever a xfluor script completes.
	/// </summary>
	/// <param name="objSender">Sender of this events, allways test object types by <code>if (objSender.GetType()...) { ... }</code></param> 
	/// <param name="objFile">Garlario command file for this current measurement.</param>
	/// <param name="strType">Type name of the action that triggered this measurement.</param>
	/// <param name="objOutput">Measurement result data or null if script was stopped (abort, error).</param>
	public delegate void StartScriptExternalDelegate(object objSender, GarlarioFile objFile, string strType, IMeasurementDataOutput objOutput);

}
