using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Garlario.At.Measurement.Server;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Common.MathLib;
using Garlario.At.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Common.Results;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// Ordered list of script actions that parses, links, validates and runs them; nested actions
    /// live in the Actions lists of ISubActionable elements, so the list forms a tree.
    /// </summary>
    public class ActionList : List<Action>, IActionList
    {
        /// <summary>
        /// parse a given action list/subactionlist based on the given parse state into runable class objects
        /// This parse method is used for only 1-phasic parsing. This means no validation phase follows on this.
        /// At the moment this is only used by the GenericScanDialog NEVER use it for real script run
        /// </summary>
        /// <param name="oParseState">current parse state</param>
        /// <param name="oParent">This is the direct parent object of this ActionList. this is nessessary for validation tasks, because offset check is a plate dependent action</param>
        /// <param name="classFactory">is the assembly object, used to create objects on the fly</param>
        /// <param name="actionList">The actionlist which is given here was parsed in upper levels, this means it is a copy containing information about script base values. This makes all parses compatible, so it is possible to execute measurementsession parse on a measurement.Actions list</param>
        /// <param name="actions">This parameter is empty because it should be filled by the parse action.</param>
        /// <returns>a list of validation messages (in this particular case only ERRORS)</returns>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, System.Collections.IList actionList, IActionList actions)
        {
            // Parsing is delegated to the parse state's script parser, so this list class holds no
            // parsing rules of its own.
            return oParseState.ScriptParser.ParseActions(oParseState, oParsingParent, oParent, classFactory, actionList, actions);
        }
        /// <summary>
        /// Links the actions of this action list using the script linker of the given parse state
        /// </summary>
        /// <param name="oParseState">current parse state</param>
        /// <returns>list of validation messages</returns>
        public ValidationMessages Link(IParseState oParseState)
        {
            // Linking is delegated to the parse state's script linker, which receives this list as
            // the set of actions to link.
            return oParseState.ScriptLinker.LinkActions(oParseState, this);
        }
        /// <summary>
        /// Method is used to validate this action list. The method run through all actions.
        /// If an action needs to have own validation logic, it can be implemented and overriden in the specific class
        /// </summary>
        /// <param name="oValidateState">current validation state</param>
        /// <returns>list of validation messages (INFORMATIONAL, WARNING, ERROR) </returns>
        public ValidationMessages Validate(IValidateState oValidateState)
        {
            // Validation is delegated to the validate state's script validator, so validation
            // rules live there and not in this list.
            return oValidateState.ScriptValidator.ValidateActions(oValidateState, this);
        }
        /// <summary>
        /// method to run the script. The simply runs through all its actions.
        /// If an action needs to have own run logic, it can be implemented and overriden in the specific class
        /// </summary>
        /// <param name="state">current run state</param>
        /// <returns>some status info  - is not really used</returns>
        public virtual int Run(IRunState oState)
        {
            //Precount the measurements within list
            int nMeasurements = 0;
            // Only top-level MeasurementCommon items are counted; nested measurements are not, so
            // first/last flags refer to this list level only.
            foreach (Action a in this)
            {
                if (a as MeasurementCommon != null)
                {
                    nMeasurements++;
                }
            }

            //Run actions
            {
                int iMeasure = 0;


                // Both flags are cleared before the loop so that non-measurement actions ahead of
                // the first measurement do not see values left over from an earlier run.
                oState.IsFirstLabel = false;
                oState.IsLastLabel = false;

                foreach (Action anAction in this)
                {
                    MeasurementCommon executionAction = anAction as MeasurementCommon;
                    if (executionAction != null)
                    {
                        // Flags change only at measurement actions, so non-measurement actions in
                        // between keep the flags of the measurement before them; with 3
                        // measurements, the second one gets first=false and last=false.
                        oState.IsFirstLabel = (iMeasure == 0);
                        // The pre-increment makes the last measurement set the flag: with
                        // nMeasurements 3, the third measurement sees ++iMeasure equal to 3, so
                        // last=true.
                        oState.IsLastLabel = (nMeasurements == ++iMeasure);
                    }

                    // Actions run strictly in list order, and each one sees the flags set by the
                    // most recent measurement.
                    anAction.Run(oState);
                }
                return 0;
            }
        }


        /// <summary>
        /// this method starts the recoursive search of a specific ID object in the actionList of the Action which called this method
        /// </summary>
        /// <param name="whoSearch">should be the first called Action instance which searches for ID</param>
        /// <param name="referenceToID">the ID of a specific action the search is for</param>
        /// <param name="levelSteps">the step count of losetness for recurive search. -1 is infinite, 0 is only the called object, 1 means that there is a deepth of depths of 1 (e.g. top level with their children), </param>
        /// <param name="foundAction">reference to the found action</param>
        /// <param name="foundLevel">the level the search action was found on</param>
        /// <param name="bAlreadyFound">is set to true if search action was once found. prevent further search iterations (performance issue)</param>
        public void SearchForID(Action whoSearches, int referenceToID, int levelSteps, out Action foundAction, ref int foundLevel, ref bool bAlreadyFound)
        {
            SearchForID(this, whoSearches, referenceToID, levelSteps, out foundAction, ref foundLevel, ref bAlreadyFound);
        }

        /// <summary>
        /// this method starts the recoursive search of a parent measurement object in the actionList of the Action which called this method.
        /// Taken the found object we can handle the specific measruement script run logic behind. E.g. ACTIVATE ACTIONS are not executed if found with in a non-terminated measurement (not GenericScanMeasurement)
        /// </summary>
        /// <param name="whoSearches">should be the first called Action instance which searches for ID</param>
        /// <param name="referenceToID">the ID of a specific action the search is for</param>
        /// <param name="levelSteps">the step count of losetness for recurive search. -1 is infinite, 0 is only the called object, 1 means that there is a deepth of depths of 1 (e.g. top level with their children), </param>
        /// <param name="foundAction">reference to the found action</param>
        /// <param name="foundLevel">the level the search action was found on</param>
        /// <param name="bAlreadyFound">is set to true if search action was once found. prevent further search iterations (performance issue)</param>
        public void SearchForParentMeasurement(ref ActionList foundActions, Action whoSearches, int referenceToID, int levelSteps, out Action foundAction, ref int foundLevel, ref bool bAlreadyFound)
        {
            SearchForParentMeasurement(this, ref foundActions, whoSearches, referenceToID, levelSteps, out foundAction, ref foundLevel, ref bAlreadyFound);
        }


        /// <summary>
        /// Recoursive search function
        /// </summary>
        /// <param name="root">this must be changed after each recusion to bring the look up to next recursion level</param>
        /// <param name="whoSearches">should be the first called Action instance which searches for ID</param>
        /// <param name="referenceToID">the ID of a specific action the search is for</param>
        /// <param name="levelSteps">the step count of losetness for recurive search. -1 is infinite, 0 is only the called object, 1 means that there is a deepth of depths of 1 (e.g. top level with their children), </param>
        /// <param name="foundAction">reference to the found action</param>
        /// <param name="foundLevel">the level the search action was found on</param>
        /// <param name="bAlreadyFound">is set to true if search action was once found. prevent further search iterations (performance issue)</param>
        public static void SearchForID(IActionList root, Action whoSearches, int referenceToID, int levelSteps, out Action foundAction, ref int foundLevel, ref bool bAlreadyFound)
        {
            // foundAction is reset on every call, including recursive ones, so callers should rely on
            // bAlreadyFound rather than foundAction alone.
            foundAction = null;
            //if search action was found were ready
            if (bAlreadyFound)
            {
                return;
            }


            IAction anActionForID;
            ISubActionable subParent;
            ActionList subActions;

            foreach (Action anAction in root)
            {
                // Because of this check, a list element that is not an IAction ends the search of
                // the whole current list.
                anActionForID = anAction;
                // if action points to null it simply gets returned
                if (anActionForID == null)
                    return;


                //DETECTED --> we're waaaay done
                if (anActionForID.ID == referenceToID)
                {
                    foundAction = anAction;
                    bAlreadyFound = true;
                    return;
                }
                else
                {
                    // Every ISubActionable on a level is descended into; the return after its
                    // children ends this level only once the target has been found.
                    subParent = anAction as ISubActionable;

                    if (subParent != null)
                    {
                        // foundLevel goes up once for each subtree entered and is never decreased
                        // here, so it counts the containers visited, not the final depth.
                        foundLevel++;

                        foreach (Action anActionChild in subParent.Actions)
                        {
                            if (bAlreadyFound)
                                break;

                            // The child list itself is searched again once per child, with the
                            // child passed only as whoSearches; levelSteps is passed along but
                            // never limits the depth.
                            subActions = subParent.Actions as ActionList;

                            SearchForID(subActions, anActionChild, referenceToID, levelSteps, out foundAction, ref foundLevel, ref bAlreadyFound);


                        }
                        if (bAlreadyFound)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the number of actions of the specified type.
        /// </summary>
        /// <param name="countForType">The type to count for.</param>
        /// <param name="eCountType">Count search mode. Specifies if recursive action list
        /// should be searched or only this action list instance.</param>
        /// <returns>The number of specific typed instances found.</returns>
        public int CountType(Type countForType, ActionListCountType eCountType)
        {
            // A matching action is counted without looking inside it, so a match nested inside
            // another match is not counted.
            int iElementsCounted = 0;
            ISubActionable subActionable;
            //handle descendant instanceswhich are MeasurementCommon (e.g. GenericScanMeasurement)
            foreach (Action anAction in this)
            {
                // IsInheritedFrom lets derived types match too, for example GenericScanMeasurement
                // when counting MeasurementCommon.
                if (anAction.GetType().IsInheritedFrom(countForType))
                { //is directly the searched type
                    iElementsCounted++;
                }
                else if (eCountType == ActionListCountType.Recursive)
                { //is not the searched type, then this counts only in recursive mode
                    subActionable = anAction as ISubActionable;
                    if (subActionable != null)
                    { //search within this element for searched type
                        iElementsCounted += subActionable.Actions.CountType(countForType, eCountType);
                    }
                }
            }

            return iElementsCounted;
        }

        /// <summary>
        /// Searches for specific action.
        /// </summary>
        /// <param name="searchForType">The specific type of the searched action.
        /// (Can be anywhere within the specified inheritance tree.)</param>
        /// <param name="eSearchType">Search mode. Specifies if a recursive action list should be searched or only this action list instance.</param>
        /// <returns></returns>
        public Action SearchType(Type searchForType, ActionListSearchType eSearchType)
        {
            ISubActionable subActionable;
            Action anActionFound;
            foreach (Action anAction in this)
            {
                subActionable = anAction as ISubActionable;
                // The search is depth-first in list order, and a matching container is returned
                // before its children are searched.
                if (anAction.GetType().IsInheritedFrom(searchForType))
                {
                    return anAction;
                }
                else if ((eSearchType == ActionListSearchType.Recursive) &&
                         (subActionable != null))
                {
                    anActionFound = subActionable.Actions.SearchType(searchForType,
                                                                     eSearchType);
                    if (anActionFound != null)
                    {
                        return anActionFound;
                    }
                }
            }
            // Returns null when nothing matches, including on an empty list.
            return null;
        }

        /// <summary>
        /// Recoursive search function for looking up name of parent measurement (used only for matchin single well reads, special activity scenarios)
        /// this kind of parent search function is used to look up parents for matching the referenceToID
        /// Because we do not know who's the parent in recoursion we search a little bit ahead
        /// </summary>
        /// <param name="root">this must be changed after each recusion to bring the look up to next recursion level</param>
        /// <param name="whoSearches">should be the first called Action instance which searches for ID</param>
        /// <param name="referenceToID">the ID of a specific action the search is for</param>
        /// <param name="levelSteps">the step count of losetness for recurive search. -1 is infinite, 0 is only the called object, 1 means that there is a deepth of depths of 1 (e.g. top level with their children), </param>
        /// <param name="foundAction">reference to the found action</param>
        /// <param name="foundLevel">the level the search action was found on</param>
        /// <param name="bAlreadyFound">is set to true if search action was once found. prevent further search iterations (performance issue)</param>
        /// <returns>a list of actions which containes as first element the oppening parent MeasurementCommon derived action</returns>
        public static void SearchForParentMeasurement(IActionList root, ref ActionList foundActions, Action whoSearches, int referenceToID, int levelSteps, out Action foundAction, ref int foundLevel, ref bool bAlreadyFound)
        {
            // foundActions is a shared path buffer: every action visited is added to it and removed
            // again when its subtree does not hold the target, so it keeps the ancestors of the target.
            foundAction = null;
            //if search action was found were ready
            if (bAlreadyFound)
            {
                return;
            }


            IAction oParent;
            ISubActionable subParent;
            ActionList subActions;


            foreach (Action anAction in root)
            {
                oParent = anAction;

                if ((oParent != null) && (oParent.ID == referenceToID) && (!bAlreadyFound))
                {
                    //DETECTED --> we're waaaay done
                    bAlreadyFound = true;
                    // The path is reversed so that the walk starts from the action visited most
                    // recently; the first MeasurementCommon found going backwards is reported as
                    // the parent.
                    foundActions.Reverse();

                    foreach (Action anActChk in foundActions)
                    {
                        // foundLevel drops once for every path entry checked, so it ends at the
                        // level of the reported measurement relative to the levels counted on the
                        // way down.
                        foundLevel--;
                        if (anActChk.GetType().IsInheritedFrom(typeof(Actions.MeasurementCommon)))
                        {//returns first detcted parent going up the hierarchy tree, e.g. first level, second level
                            foundAction = anActChk;
                            return;
                        }
                    }
                    // If no MeasurementCommon is on the path, foundAction stays null even though
                    // bAlreadyFound is true.
                    return;
                }
                subParent = anAction as ISubActionable;
                // The action is added before its children are searched, so containers appear in
                // the path ahead of their contents.
                foundActions.Add(anAction);
                if ((!bAlreadyFound) && (subParent != null))
                {

                    foundLevel++;
                    foreach (Action anActionChild in subParent.Actions)
                    {
                        // Stops iterating the remaining children once a deeper call has found the
                        // target, so the reversed path is not modified further.
                        if (bAlreadyFound == true)
                        {
                            break;
                        }

                        subActions = subParent.Actions as ActionList;

                        //TREEPATH memory is required so we return the path from a to the parent...
                        //on detection we return the path - this must be the tree from T1 to Dz where Dz is the first found Activity
                        SearchForParentMeasurement(subActions, ref foundActions, whoSearches, referenceToID, levelSteps, out foundAction, ref foundLevel, ref bAlreadyFound);
                    }
                }
                if (bAlreadyFound)
                {
                    return;
                }
                foundActions.RemoveAt(foundActions.Count - 1);
            }
        }

        /// <summary>
        /// Trace children.
        /// </summary>
        public virtual void TraceChildren()
        {
            // Every top-level action starts tracing at depth 0.
            foreach (Action anAction in this)
            {
                anAction.TraceChildren(0);
            }
        }
    }
}
