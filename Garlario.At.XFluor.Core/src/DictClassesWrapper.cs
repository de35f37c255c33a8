using System;

using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using WinForms = System.Windows.Forms;


namespace Garlario.At.XFluor.Core {
    /// <summary>
    /// Unknown is zero, so it is the value of a new wrapper and of any action the constructor
    /// cannot classify.
    /// </summary>
    public enum ActionType: int { Unknown = 0, Comment, UserRequest, CuvetteCondition, KineticPause,
        LabelMinute = Comment, UserRequired = UserRequest }

    public class ActionWrapper {
        #region public members
        public const string ActionNameContinue = "CONTINUE";
        public const string ActionNameCancel = "CANCEL";

        public const string KeyCuvetteManualCycle = "CUVETTE.MANUAL.CYCLE.CONTINUE";
        public const string KineticPause = "KINETIC.PAUSE";
        #endregion


        #region member variables
        private ActionType m_eActionType;
        private string m_strDescription;
        private int m_nID;

        /// <summary>
        /// Asterisk is the default icon until a caller sets another one.
        /// </summary>
        private WinForms.MessageBoxIcon m_eMessageIcon = WinForms.MessageBoxIcon.Asterisk;
        private WinForms.MessageBoxButtons m_eMessageButtons;
        #endregion



        #region public methods
        /// <summary>
        /// Return type of this custom action.
        /// </summary>
        public ActionType Action { get { return m_eActionType; } set { m_eActionType = value; } }

        /// <summary>
        /// Return the description of this action.
        /// </summary>
        public string Description { get { return m_strDescription; } set { m_strDescription = value; } }

        /// <summary>
        /// Return the ID of the custom action.
        /// </summary>
        public int ID { get { return m_nID; } set { m_nID = value; } }

        /// <summary>
        /// Store the message Buttons.
        /// </summary>
        public WinForms.MessageBoxButtons MessageButtons { get { return m_eMessageButtons; } set { m_eMessageButtons = value; } }

        /// <summary>
        /// Gets or sets the Icon to be displayed in the message box.
        /// </summary>
        public WinForms.MessageBoxIcon MessageIcon { get { return m_eMessageIcon; } set { m_eMessageIcon = value; } }
        #endregion



        #region constructors
        public ActionWrapper() {
        }

        /// <summary>
        /// Classification order matters: no data means a comment, empty data means a user request,
        /// and only non-empty data is checked for the cuvette key before the pause key.
        /// </summary>
        public ActionWrapper(CustomAction objAction) {
            m_strDescription = objAction.Description;
            m_nID = objAction.ID;

            // When the data holds entries but neither known key, the type stays at its default,
            // ActionType.Unknown.
            if (objAction.Data != null) {
                if (objAction.Data.Data.Count > 0) {
                    // If both keys are present, the cuvette cycle wins because it is tested first.
                    if (objAction.Data.Data.ContainsKey(KeyCuvetteManualCycle))
                        m_eActionType = ActionType.CuvetteCondition;
                    else if (objAction.Data.Data.ContainsKey(KineticPause))
                        m_eActionType = ActionType.KineticPause;
                }
                else
                    m_eActionType = ActionType.UserRequest;
            }
            else
                m_eActionType = ActionType.Comment;
        }
        #endregion



        #region public methods
        /// <summary>
        /// Creates the validation condition for the cuvette cycle.
        /// </summary>
        /// <param name="nID">The ID of the custom measurement action.</param>
        /// <returns>The condition as measurment validation definition.</returns>
        public static string GetCuvetteCycleCondition(int nID) {
            // The right-hand side is the literal text of ActionNameContinue; for ID 7 this yields
            // "CUSTOM.ACTION.RESULT.7 == CONTINUE".
            return string.Format("CUSTOM.ACTION.RESULT.{0} == CONTINUE", nID);
        }
        #endregion
    }
}
