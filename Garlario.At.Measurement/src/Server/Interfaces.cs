/*
 * Declares the state objects handed to actions in each phase of a script: IParseState for parsing
 * and linking, IValidateState for validation and IRunState for running. Each carries a Guid for
 * that pass plus the reader and the stacker. IRunState also exposes the grid path stack, cycle
 * stack, run tickers, named variables, excluded wells and an IKineticState. IScriptParser,
 * IScriptLinker and IScriptValidator are the services these states supply, and IFactory creates
 * instances by type.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;

#pragma warning disable 1591

namespace Garlario.At.Measurement.Server
{
    #region IFactory
    public interface IFactory
    {
        Object NewInstance(System.Type classType);
    }
    #endregion

    #region IParseState
    public interface IParseState
    {
        Guid ParseGuid { get; }
        IReader Reader { get; }
        IStacker Stacker { get; }
        IScriptParser ScriptParser { get; }
        IScriptLinker ScriptLinker { get; }
    }
    #endregion

    #region IRunState
    /// <summary>
    /// The active sample case and range, the measurement actions, the listeners, the kinetic state,
    /// StackerRun and the first/last label flags are settable, so a run can change them as it
    /// proceeds. The grid path items, by contrast, are reached through a Stack plus a read-only
    /// active item.
    /// </summary>
    public interface IRunState
    {
        //Members
        Guid RunGuid { get; }
        IReader Reader { get; }
        IStacker Stacker { get; }
        CycleSampleCase ActiveSampleCase { get; set; }
        SampleCaseRange ActiveSampleCaseRange { get; set; }
        GarlarioPlateDefinition ActivePlateDefinition { get; }
        Stack<GridPathItem> GridPathItems { get; }
        GridPathItem ActiveGridPathItem { get; }
        String ActiveWellName { get; }
        CylceActionStack Cycles { get; }
        ICycleAction ActiveCycle { get; }
        IActionList MeasurementActions { get; set; }
        ExternalActionListeners ExtActionListeners { get; set; }
        IExternalRuntimeState ExternalState { get; }
        String ExpandReferenceName(String sRefName);
        IRunTickers RunTickers { get; }
        IRunStateVariables RunVariables { get; }
        WellObjectDictionary ExcludedWells { get; }
        IKineticState KineticState { get; set; }
        Boolean StackerRun { get; set; }
        Boolean IsFirstLabel { get; set; }
        Boolean IsLastLabel { get; set; }
    }

    /// <summary>
    /// Times are given in microseconds as UInt64 and in milliseconds as UInt32. Durations use
    /// signed Int64 and Int32, which can hold negative values, and the System values are read-only.
    /// </summary>
    public interface IRunTicker
    {
        UInt64 MicroSeconds { get; set; }
        UInt32 MilliSeconds { get; set; }
        Int64 DurationMicroSeconds { get; set; }
        Int32 DurationMilliSeconds { get; set; }
        UInt64 SystemMicroSeconds { get; }
        UInt32 SystemMilliSeconds { get; }
    }

    /// <summary>
    /// A ticker can be keyed by name, by numeric ID or by both.
    /// </summary>
    public interface IRunTickers
    {
        void                SetTicker(String key, IRunTicker ticker);
        void                SetTicker(Int32 keyID, IRunTicker ticker);
        void                SetTicker(Int32 keyID, String keyName, IRunTicker ticker);
        IRunTicker          GetTicker(String key);
        IRunTicker          GetTicker(Int32 keyID);
        IRunTicker          GetTicker(Int32 keyID, String keyName);
    }

    /// <summary>
    /// Variables are looked up by name and hold untyped objects, so callers cast what Get returns.
    /// </summary>
    public interface IRunStateVariables
    {
        Object          Get(String sVarName);
        void            Set(String sVarName, Object oVariable);
        void            Clear(String sVarName);
    }
    #endregion

    #region IValidationMessage
    public interface IValidationMessage {
    	ValidationMessageType Type { get; }
    	Int32 ID { get; }
    	Int32 ErrorCode { get; }
    	String ErrorText { get; }
    }
    /// <summary>
    /// Aliases share values: ERR is Error, WRN is Warning, MSG is Info and errorAbortAbsolute is
    /// Fatal.
    /// </summary>
    public enum ValidationMessageType {
        Error,
        Warning,
        Info,
        Fatal,
        ERR = Error,
        WRN = Warning,
        MSG = Info,
        errorAbortAbsolute = Fatal
    }
    #endregion

    #region IValidateState
    public interface IValidateState {
        Guid ValidateGuid { get; }
        ValidationLevel ValidationLevel { get; set; }
        IReader Reader { get; }
        IStacker Stacker { get; }
        IScriptValidator ScriptValidator { get; }
        Garlario.At.DocumentManagement.Reader.GarlarioReaderDefinition ReaderDefinition { get; }
    }
    /// <summary>
    /// Three groups share one enum with distinct values, Lazy 0 to Paranoic 4, svlNone 5 to
    /// svlEndRun 9, then Info 10, Warning 11 and Error 12, except Medium, which equals Warning at
    /// 11. These Info, Warning and Error values are separate from those in ValidationMessageType.
    /// </summary>
    public enum ValidationLevel { 
        Lazy, 
        Naive, 
        Confidential, 
        Strict,
        Paranoic,
        // phases of a run
        svlNone,
        svlBeginRun,
        svlStartRun,
        svlStopRun,
        svlEndRun,
        // message type of the validator's messages: Info gives MSG, Warning WRN, Error ERR
        Info,
        Warning,
        Error,
        Medium = Warning
    }
    #endregion


    /// <summary>
    /// ParseItem has the same parameters as IAction.ParseItem, and ParseActions takes the raw
    /// script list alongside the IActionList being built.
    /// </summary>
    public interface IScriptParser {
        ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, Object oAction, IFactory classFactory, IActionList actions);
        ValidationMessages ParseActions(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, System.Collections.IList actionList, IActionList actions);
    }

    public interface IScriptLinker {
        ValidationMessages LinkItem(IParseState oParseState, Actions.Action oAction);
        ValidationMessages LinkActions(IParseState oParseState, IActionList actions);
    }

    public interface IScriptValidator {
        ValidationMessages ValidateItem(IValidateState oValidateState, Actions.Action oAction);
        ValidationMessages ValidateActions(IValidateState oValidateState, IActionList actions);
    }

}

namespace Garlario.At.Measurement
{
    #region IKinetic
    /// <summary>
    /// Holds the loop count, current cycle, duration choice, plate settings and last-cycle flag of
    /// a kinetic run; what Reset restores is left to the implementation.
    /// </summary>
    public interface IKineticState
    {
        Boolean RunKineticAsStackerKinetic { set; get; }
        Int32 NrOfLoops { get; set; }
        Int32 CurrentCycle { get; set; }
        PlateSettings CurrentPlateSettings { get; set; }
        Boolean UseDuration { get; set; }
        TimeSpan Duration { get; set; }
        Boolean IsLastCycle { get; set; }
        void Reset();
    }
    #endregion
}
