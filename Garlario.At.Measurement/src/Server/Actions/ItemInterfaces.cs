/*
 * Declares the contracts for the server-side actions that a measurement script is turned into. An
 * IAction is parsed from a script object with an IParseState, linked with the same state type,
 * validated with an IValidateState and run with an IRunState, returning an Int32. IActionList
 * applies the same four steps to a list of actions and adds type counting and type search. The
 * cycle and kinetic interfaces add hooks around each loop, and the label and reading-action
 * interfaces describe the parameters and parse entry points of absorbance, fluorescence and
 * luminescence readings.
 */
using System;
using System.Collections;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Grid;

#pragma warning disable 1591
namespace Garlario.At.Measurement.Server.Actions
{
    #region IAction
    /// <summary>
    /// Aliases carry the same numeric value as Flat or Depth, so code receiving Recursive, CountAll
    /// or Dirty sees Depth and cannot tell them apart. A switch may list only one name per value.
    /// </summary>
    public enum ActionListCountType {
        Flat,
        Depth,
        Recursive = Depth,
        CountAll = Depth,
        Dirty = Depth,
        ActionOnly = Flat,
        Type = Flat
    }
    /// <summary>
    /// Uses the same two values as ActionListCountType: First and SubList are Flat, and Recursive
    /// is Depth.
    /// </summary>
    public enum ActionListSearchType {
        Flat,
        Depth,
        Recursive = Depth,
        First = Flat,
        SubList = Flat
    }

    public enum HashStringOption {
        Normal,
        Essential
    }

    /// <summary>
    /// ParseItem receives both a parsing parent and a parent, the script object, a factory that
    /// creates instances by type, and the list being filled. Each of the first three steps reports
    /// problems as ValidationMessages, while Run returns an Int32.
    /// </summary>
    public interface IAction {
        Int32 ID { get; }
        IAction Parent { get; }
        Garlario.At.DocumentManagement.Base ScriptBase { get; }
        ActionRunDataDictionary ActionRunData { get; }
        ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, Object oAction, IFactory classFactory, IActionList actions);
        ValidationMessages LinkItem(IParseState oParseState);
        ValidationMessages ValidateItem(IValidateState oValidateState);
        Int32 Run(IRunState oRunState);
    }

    /// <summary>
    /// Extends the non-generic IList, so entries are untyped objects. SearchType returns the
    /// concrete Action class, not IAction.
    /// </summary>
    public interface IActionList : IList {
        ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, IList actionList, IActionList actions);
        ValidationMessages Link(IParseState oParseState);
        ValidationMessages Validate(IValidateState oValidateState);
        Int32 Run(IRunState oState);
        Int32 CountType(System.Type searchForType, ActionListCountType eCountType);
        Action SearchType(System.Type searchForType, ActionListSearchType eSearchType);
    }

    public interface IConditionable {
        void RunCondition(IRunState oState, IActionList actionList);
    }
    #endregion

    #region ICycleable
    /// <summary>
    /// Only the per-loop hooks receive the loop index and the GridPathItem for that loop; the outer
    /// prepare and terminate hooks receive just the run state and the list.
    /// </summary>
    public interface ICycleable {
        void PrepareCycle(IRunState state, IActionList actionList);
        void PrepareCycleLoop(Int32 iCycle, GridPathItem item, IRunState state, IActionList actionList);
        void RunCycleLoop(Int32 iCycle, GridPathItem item, IRunState state, IActionList actionList);
        void TerminateCycleLoop(Int32 iCycle, GridPathItem item, IRunState state, IActionList actionList);
        void TerminateCycle(IRunState state, IActionList actionList);
    }

    /// <summary>
    /// Mirrors ICycleable for kinetic cycles, but the per-cycle hooks receive only the cycle index
    /// and no grid path item.
    /// </summary>
    public interface IKineticable {
        void PrepareKinetic(IRunState state, IActionList actionList);
        void PrepareKineticCycle(Int32 iCycle, IRunState state, IActionList actionList);
        void RunKineticCycle(Int32 iCycle, IRunState state, IActionList actionList);
        void TerminateKineticCycle(Int32 iCycle, IRunState state, IActionList actionList);
        void TerminateKinetic(IRunState state, IActionList actionList);
    }

    /// <summary>
    /// First and Next return Boolean, and the loop position is exposed through CurrentLoop,
    /// MaxLoops and the first/last flags. Ratio readings get a prepare callback and a scan callback
    /// for each GridPathItem.
    /// </summary>
    public interface ICycleAction : IAction, Garlario.At.Measurement.Server.Actions.ISubActionable {
        Int32 MaxLoops { get; }
        Int32 CurrentLoop { get; }
        Boolean IsFirstLoop { get; }
        Boolean IsLastLoop { get; }
        Boolean First();
        Boolean Next();
        void OnPrepareRatioReading(IRunState oState, IRatioReadingAction readingAction);
        void OnRunScanRatioReading(IRunState oState, GridPathItem pathItem, IRatioReadingAction readingAction);
    }
    #endregion

    #region IReadingLabel
    public interface IAbsorbanceRatioLabel : IRatioReadingLabel, IHashString, ICloneable {
        Garlario.At.DocumentManagement.Reader.ReadingFilter ExFilter { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingTime Timing { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingSettings Settings { get; set; }
        Boolean IsExFilterValid { get; }
        Boolean IsTimingValid { get; }
        Boolean IsSettingsValid { get; }
 
    }
    /// <summary>
    /// Each settable part of the label has a matching read-only Is...Valid flag.
    /// </summary>
    public interface IFluorescenceRatioLabel : IRatioReadingLabel, IHashString, ICloneable {
        Garlario.At.DocumentManagement.Reader.ReadingFilter ExFilter { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingFilter EmFilter { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingTime Timing { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingGain Gain { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingSettings Settings { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingMirror Mirror { get; set; }
        Garlario.At.DocumentManagement.Reader.ReadingZPosition ZPosition { get; set; }
        Garlario.At.DocumentManagement.ScanMode ScanType { get; set; }
        Boolean IsExFilterValid { get; }
        Boolean IsEmFilterValid { get; }
        Boolean IsTimingValid { get; }
        Boolean IsGainValid { get; }
        Boolean IsSettingsValid { get; }
        Boolean IsMirrorValid { get; }
        Boolean IsZPositionValid { get; }
        Boolean IsScanTypeValid { get; }
    }
    #endregion

    #region IReadingAction
    /// <summary>
    /// The three measurement-action interfaces differ only in the script type their Parse overload
    /// accepts.
    /// </summary>
    public interface ILuminescenceMeasurementAction : IMeasurementAction, Garlario.At.Instrument.Common.Reader.IHandleMeasurementData, IKineticable, IMultilabelKineticable {
        ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Garlario.At.DocumentManagement.Reader.MeasurementLuminescence oScriptBase);
    }

    public interface IAbsorbanceMeasurementAction : IMeasurementAction, Garlario.At.Instrument.Common.Reader.IHandleMeasurementData, IKineticable, IMultilabelKineticable {
        ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Garlario.At.DocumentManagement.Reader.MeasurementAbsorbance oScriptBase);
    }

    public interface IFluorescenceMeasurementAction : IMeasurementAction, Garlario.At.Instrument.Common.Reader.IHandleMeasurementData, IKineticable, IMultilabelKineticable {
        ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Garlario.At.DocumentManagement.Reader.MeasurementFluoInt oScriptBase);
    }

    /// <summary>
    /// Besides the script reading, Parse takes a default wavelength and bandwidth typed as Object
    /// plus a default timing. ParseLabel hands back the built label through an out parameter while
    /// returning messages.
    /// </summary>
    public interface IAbsorbanceRatioReadingAction : IRatioReadingAction {
        ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory
            , Garlario.At.DocumentManagement.Reader.MeasurementReading oScriptBase
            , Object defaultWavelength, Object defaultBandwidth, Garlario.At.DocumentManagement.Reader.ReadingTime defaultTiming);
        ValidationMessages ParseLabel(Garlario.At.DocumentManagement.Reader.ReadingLabel readingLabel, out RatioReadingLabelBase label);
        void SendParameters(IRunState oState);
    }

    public interface IFluorescenceRatioReadingAction : IRatioReadingAction {
        ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory
            , Garlario.At.DocumentManagement.Reader.MeasurementReading oScriptBase
            , Object defaultWavelength, Object defaultBandwidth, Garlario.At.DocumentManagement.Reader.ReadingTime defaultTiming);
        ValidationMessages ParseLabel(Garlario.At.DocumentManagement.Reader.ReadingLabel readingLabel, out RatioReadingLabelBase label);
        /// <summary>
        /// The scan-type checks come in pairs: one gets the reader from the run state, the other
        /// takes an IReader directly.
        /// </summary>
        Boolean IsFilterBasedExScan(IRunState oState, IRatioReadingAction readingAction);
        Boolean IsFilterBasedExScan(IReader reader, IRatioReadingAction readingAction);
        Boolean IsMonochromatorBasedExScan(IRunState oState, IRatioReadingAction readingAction);
        Boolean IsMonochromatorBasedExScan(IReader reader, IRatioReadingAction readingAction);
        Boolean IsMonochromatorBased(IReader reader);
        Int32 NumberOfExWavelengths { get; }
        Int32 NumberOfEmWavelengths { get; }
        void SendParameters(IRunState oState);
    }

    /// <summary>
    /// GetHashString(HashStringOption) selects between Normal and Essential; the parameterless
    /// overload's choice is left to the implementation.
    /// </summary>
    public interface IHashString {
        String GetHashString();
        String GetHashString(HashStringOption option);
    }

    #endregion
}
