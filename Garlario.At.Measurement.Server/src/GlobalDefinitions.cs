/*
 * Holds two helpers for the measurement run. ExternalRuntimeState is a plain property bag handed
 * to external action listeners; it carries the custom action, the active well name, a return
 * object, the reader, the stacker and cycle information. ReferenceNaming expands dotted reference
 * names by replacing each "{$Well}" segment with the run state's active well name.
 */
using System;
using System.Windows.Forms;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server
{
    #region IExternalRuntimeState interface implementation

    /// <summary>
    /// This original implementation provides the most space efficient way to store a
    /// running state as long as it does not provide access to running actions.
    /// 
    /// Additonally, this type meets the basic requirement for running state passing
    /// between external parties. Other more elegant ways to store a running state, for
    /// instance with a state-pattern implementation, are also possible.
    /// </summary>
    public class ExternalRuntimeState : IExternalRuntimeState
    {
        private CustomAction m_oCustomerAction;
        private string m_sActiveWellID;
        private object m_oReturnObject;
        private IReader m_Reader;
        private IStacker m_Stacker;
        private string m_CyclesInfo;

        public CustomAction Action
        {
            get { return m_oCustomerAction; }
            set { m_oCustomerAction = value; }
        }

        public string ActiveWellName
        {
            get { return m_sActiveWellID; }
            set { m_sActiveWellID = value; }
        }

        public object ReturnObject
        {
            get { return m_oReturnObject; }
            set { m_oReturnObject = value; }
        }

        /// <summary>
        /// This reads through Action, so it throws NullReferenceException if no custom action was
        /// assigned.
        /// </summary>
        public int ActionID
        {
            get { return m_oCustomerAction.ID; }
        }


        public IReader Reader
        {
            get { return m_Reader; }
            set { m_Reader = value; }
        }

        public IStacker Stacker
        {
            get { return m_Stacker; }
            set { m_Stacker = value; }
        }

        public string CyclesInfo
        {
            get { return m_CyclesInfo; }
            set { m_CyclesInfo = value; }
        }

    }
    #endregion IExternalRuntimeState interface implementation

    #region ReferenceNaming Member

    public class ReferenceNaming
    {

        /// <summary>
        /// The method is private and static. Null or empty input is returned unchanged. Otherwise
        /// the name is split on dots with empty segments dropped, so "Sample.{$Well}.OD" with
        /// active well "A1" gives "Sample.A1.OD", and "A..B" gives "A.B".
        /// </summary>
        static string ExpandReferenceName(IRunState oState, string sRefName)
        {
            string sFullRef = "";

            if (sRefName != null && sRefName != String.Empty)
            {

                string[] aNames = sRefName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // A name made only of dots, such as "...", has no segments and is returned as
                // given.
                if (aNames.Length > 0)
                {
                    foreach (String oS in aNames)
                    {
                        switch (oS)
                        {
                            case "{$Well}":
                                sFullRef += oState.ActiveWellName + ".";
                                break;
                            default:
                                sFullRef += oS + ".";
                                break;
                        }
                    }

                    if (!String.IsNullOrEmpty(sFullRef))
                    {
                        // TrimEnd removes every trailing dot, so "{$Well}" with an empty active
                        // well name yields "" rather than ".".
                        sFullRef = sFullRef.TrimEnd('.');
                    }

                    return sFullRef;
                }
            }
            return sRefName;
        }
    }

    #endregion ReferenceNaming Member
}
