/*
 * Holds the state that actions share during one measurement run: reader and stacker, active sample
 * case and range, stacks of cycles and grid path items, run tickers, run variables, excluded wells
 * and kinetic state. Most members are plain get/set storage. ActiveGridPathItem, ActiveWellName
 * and ActiveCycle are read from the tops of the stacks, and ExpandReferenceName uses the active
 * well name to fill "{$Well}" placeholders. ActiveSampleCase has to be set before
 * ActivePlateDefinition is read.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Instrument.Server;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Measurement.Server.Actions.Data;
using Garlario.At.Stacker.Server;

namespace Garlario.At.Measurement.Server
{
    public class RunState : IRunState
    {
        #region IRunState Members
        IReader m_Reader;
        IStacker m_Stacker;
        CycleSampleCase m_ActiveSampleCase;
        SampleCaseRange m_oActiveSampleCaseRange;
        Garlario.At.Measurement.Server.Actions.ExternalActionListeners m_ExternalActionListeners;
        /// <summary>
        /// Created in each constructor with a reference back to this state; readonly, so it cannot
        /// be replaced later.
        /// </summary>
        readonly RunStateVariables m_Variables;

        IActionList m_oMeasurementActions;
        bool m_bStackerRun;
        bool m_bIsFirstLabel;
        bool m_bIsLastLabel;



        /// <summary>
        /// Both constructors overwrite this initial value.
        /// </summary>
        System.Guid m_RunGuid = System.Guid.NewGuid();
        ExternalRuntimeState m_ExternalState = new ExternalRuntimeState();
        /// <summary>
        /// The readonly collections stay the same objects for the whole run; callers change only
        /// their contents.
        /// </summary>
        readonly RunTickerDictionary m_RunTickers = new RunTickerDictionary();
        readonly WellObjectDictionary m_ExcludedWells = new WellObjectDictionary();
        CylceActionStack m_Cycles = new CylceActionStack();
        Stack<GridPathItem> m_GridPathItems = new Stack<GridPathItem>();

        private IKineticState m_oKineticState = new KineticState();
        public IKineticState KineticState
        {
            get { return m_oKineticState; }
            set { m_oKineticState = value; }
        }

        public bool StackerRun
        {
            get
            {
                return m_bStackerRun;
            }
            set
            {
                this.m_bStackerRun = value;
            }
        }

        public bool IsFirstLabel
        {
            get
            {
                return m_bIsFirstLabel;
            }
            set
            {
                this.m_bIsFirstLabel = value;
            }
        }

        public bool IsLastLabel
        {
            get
            {
                return m_bIsLastLabel;
            }
            set
            {
                this.m_bIsLastLabel = value;
            }
        }

        public System.Guid RunGuid
        {
            get { return m_RunGuid; }
        }

        /// <summary>
        /// Reading this property has a side effect: each read creates a new GUID and replaces
        /// RunGuid with it.
        /// </summary>
        protected System.Guid NewRunGuid
        {
            get
            {
                m_RunGuid = System.Guid.NewGuid();
                return m_RunGuid;
            }
        }

        public IReader Reader
        {
            get
            {
                return m_Reader;
            }
            set
            {
                m_Reader = value;
            }
        }

        public IStacker Stacker
        {
            get
            {
                return m_Stacker;
            }
            set
            {
                m_Stacker = value;
            }
        }

        public CycleSampleCase ActiveSampleCase
        {
            get
            {
                return this.m_ActiveSampleCase;
            }
            set
            {
                this.m_ActiveSampleCase = value;
            }
        }

        public SampleCaseRange ActiveSampleCaseRange
        {
            get
            {
                return this.m_oActiveSampleCaseRange;
            }
            set
            {
                this.m_oActiveSampleCaseRange = value;
            }
        }

        public Garlario.At.DocumentManagement.GarlarioPlateDefinition ActivePlateDefinition
        {
            get
            {
                // Throws NullReferenceException while no active sample case is set.
                return this.m_ActiveSampleCase.PlateDefinition;
            }
        }

        public Stack<Garlario.At.Measurement.Grid.GridPathItem> GridPathItems
        {
            get
            {
                return m_GridPathItems;
            }
        }

        public Garlario.At.Measurement.Grid.GridPathItem ActiveGridPathItem
        {
            get
            {
                // Returns null for an empty stack instead of letting Peek throw.
                if (m_GridPathItems.Count == 0)
                {
                    return null;
                }
                return m_GridPathItems.Peek();
            }
        }

        /// <summary>
        /// Get the active position name, i.e. well name with index e.g. A0, A1 ...
        /// </summary>
        public string ActiveWellName
        {
            get
            {
                Garlario.At.Measurement.Grid.GridPathItem oPathItem = this.ActiveGridPathItem;
                if (oPathItem == null)
                {
                    // An empty name is returned when no grid position is active, which
                    // ExpandReferenceName then puts in place of "{$Well}".
                    return "";
                }
                return oPathItem.From.GridPosName;
            }
        }

        public CylceActionStack Cycles
        {
            get { return m_Cycles; }
        }

        public Garlario.At.Measurement.Server.Actions.ICycleAction ActiveCycle
        {
            get
            {
                return this.m_Cycles.Peek();
            }
        }

        public Garlario.At.Measurement.Server.Actions.IActionList MeasurementActions
        {
            get
            {
                return this.m_oMeasurementActions;
            }
            set
            {
                this.m_oMeasurementActions = value;
            }
        }

        public Garlario.At.Measurement.Server.Actions.ExternalActionListeners ExtActionListeners
        {
            get
            {
                return this.m_ExternalActionListeners;
            }
            set
            {
                this.m_ExternalActionListeners = value;
            }
        }

        public IExternalRuntimeState ExternalState
        {
            get
            {
                return m_ExternalState;
            }
        }

        /// <summary>
        /// Splits the name on '.', drops empty segments, replaces each "{$Well}" segment with the
        /// active well name and joins again with '.'. "{$Well}.Result" with well B3 gives
        /// "B3.Result", and "A..B" gives "A.B". With no active well, "{$Well}.X" becomes ".X",
        /// since TrimEnd strips only trailing dots. Null, empty or dot-only input is returned
        /// unchanged.
        /// </summary>
        public string ExpandReferenceName(string sRefName)
        {
            string sExpanded = "";
            if (sRefName != null && sRefName != String.Empty)
            {
                string[] splittedRefNames = sRefName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (splittedRefNames.Length > 0)
                {
                    foreach (string refName in splittedRefNames)
                    {
                        switch (refName)
                        {
                            case "{$Well}":
                                sExpanded = sExpanded + this.ActiveWellName + ".";
                                break;
                            default:
                                sExpanded = sExpanded + refName + ".";
                                break;
                        }
                    }
                    if (!String.IsNullOrEmpty(sExpanded))
                    {
                        sExpanded = sExpanded.TrimEnd(new char[] { '.' });
                    }
                    return sExpanded;
                }
            }
            return sRefName;
        }

        public IRunTickers RunTickers
        {
            get
            {
                return m_RunTickers;
            }
        }

        public IRunStateVariables RunVariables
        {
            get
            {
                return this.m_Variables;
            }
        }

        public WellObjectDictionary ExcludedWells
        {
            get
            {
                return this.m_ExcludedWells;
            }
        }
        #endregion

        /// <summary>
        /// Starts a run with a fresh GUID.
        /// </summary>
        public RunState()
        {
            this.m_RunGuid = System.Guid.NewGuid();
            this.m_Variables = new RunStateVariables(this);
        }

        /// <summary>
        /// Takes the run GUID from the caller, so this state can belong to an existing run.
        /// </summary>
        public RunState(System.Guid runGuid)
        {
            this.m_RunGuid = runGuid;
            this.m_Variables = new RunStateVariables(this);
        }
    }
}
