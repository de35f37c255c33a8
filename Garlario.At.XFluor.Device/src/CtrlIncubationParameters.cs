/*
 * Edits one incubation step: a duration entered through a time picker, and an ordered list of
 * actions picked from a list of available templates. The available list is bound to the data's
 * template actions. The used list holds the same objects as the data's action list, and every
 * insert, delete and move changes both at the same index, so a list-box position can index the
 * data directly. Selecting a used action shows the wait-timer or shaking editor for it, with
 * action types told apart by their exact runtime type name. Limits on wait-timer, shaking and
 * remaining-wait actions are checked before insertion and reported in message boxes; the lists are
 * loaded only once per instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Device.Properties;
using System.ComponentModel;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// CtrlIncubationParameters.
    /// </summary>
    public class CtrlIncubationParameters : BaseCtrlParameters
    {
        private IContainer components;

        #region Private Members

        //Maximum number of WaitTimerActions allowed in Incubation Strip
        private const int I_MAX_SHAKING_ACTIONS = 2;
        //Maximum number of RemainingWaitTimerActions allowed in Incubation Strip
        private const int I_MAX_WAITING_ACTIONS = 2;

        private GarlarioDateTimePicker dateTimePickerIncubationTime;
        private GarlarioLabel label1;
        private GarlarioLabel labelIncubationTime;
        private GarlarioGroupBox garlarioGroupBoxActions;
        /// <summary>
        /// Editor for the selected wait-timer action; showParameters and insertAction swap its Data
        /// and toggle its visibility together with oCtrlShakingParameters.
        /// </summary>
        private CtrlWaitTimerParameters oCtrlWaitTimerParameters;
        private CtrlShakingParameters oCtrlShakingParameters;
        private GarlarioButton garlarioButtonDeleteAction;
        private GarlarioButton garlarioButtonMoveActionDown;
        private GarlarioButton garlarioButtonMoveActionUp;
        private GarlarioButton garlarioButtonInsertAction;
        /// <summary>
        /// Holds the step's actions in the same order as IncubationData.Actions. It is filled item
        /// by item rather than bound, so its Items can be inserted and removed directly.
        /// </summary>
        private ListBox oListBoxUsedActions;
        /// <summary>
        /// Bound to IncubationData.AvailableActions; its selected entry is the template whose type
        /// insertAction adds.
        /// </summary>
        private ListBox oListBoxAvailableActions;
        private GarlarioLabel garlarioLabelSelectedActions;
        private GarlarioLabel garlarioLabelAvailableActions;
        /// <summary>
        /// Set once the lists and the time picker have been loaded from Data, so InitializeData and
        /// UpdateData do not add the actions to the used list a second time.
        /// </summary>
        private bool m_bInitializede;
        private Image m_oImgInsertAction;
        private Image m_oImgDeleteAction;
        private Image m_oImgMoveUpAction;
        private Image m_oImgMoveDownAction;
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CtrlIncubationParameters"/> class.
        /// </summary>
        public CtrlIncubationParameters()
        {
            m_oImgInsertAction = Resources.pfeil_links.ToBitmap();
            m_oImgDeleteAction = Resources.pfeil_rechts.ToBitmap();
            m_oImgMoveUpAction = Resources.pfeil_oben.ToBitmap();
            m_oImgMoveDownAction = Resources.pfeil_unten.ToBitmap();

            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components exists only after InitializeComponent and is disposed only on explicit
            // disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlIncubationParameters));
            this.garlarioGroupBoxActions = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.garlarioLabelSelectedActions = new Garlario.At.Common.Controls.GarlarioLabel();
            this.garlarioLabelAvailableActions = new Garlario.At.Common.Controls.GarlarioLabel();
            this.oCtrlWaitTimerParameters = new Garlario.At.XFluor.Device.CtrlWaitTimerParameters();
            this.oCtrlShakingParameters = new Garlario.At.XFluor.Device.CtrlShakingParameters();
            this.garlarioButtonDeleteAction = new Garlario.At.Common.Controls.GarlarioButton();
            this.garlarioButtonMoveActionDown = new Garlario.At.Common.Controls.GarlarioButton();
            this.garlarioButtonMoveActionUp = new Garlario.At.Common.Controls.GarlarioButton();
            this.garlarioButtonInsertAction = new Garlario.At.Common.Controls.GarlarioButton();
            this.oListBoxUsedActions = new System.Windows.Forms.ListBox();
            this.oListBoxAvailableActions = new System.Windows.Forms.ListBox();
            this.dateTimePickerIncubationTime = new Garlario.At.Common.Controls.GarlarioDateTimePicker();
            this.label1 = new Garlario.At.Common.Controls.GarlarioLabel();
            this.labelIncubationTime = new Garlario.At.Common.Controls.GarlarioLabel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).BeginInit();
            this.garlarioGroupBoxActions.SuspendLayout();
            this.SuspendLayout();
            // 
            // garlarioGroupBoxActions
            // 
            this.garlarioGroupBoxActions.Controls.Add(this.garlarioLabelSelectedActions);
            this.garlarioGroupBoxActions.Controls.Add(this.garlarioLabelAvailableActions);
            this.garlarioGroupBoxActions.Controls.Add(this.oCtrlWaitTimerParameters);
            this.garlarioGroupBoxActions.Controls.Add(this.oCtrlShakingParameters);
            this.garlarioGroupBoxActions.Controls.Add(this.garlarioButtonDeleteAction);
            this.garlarioGroupBoxActions.Controls.Add(this.garlarioButtonMoveActionDown);
            this.garlarioGroupBoxActions.Controls.Add(this.garlarioButtonMoveActionUp);
            this.garlarioGroupBoxActions.Controls.Add(this.garlarioButtonInsertAction);
            this.garlarioGroupBoxActions.Controls.Add(this.oListBoxUsedActions);
            this.garlarioGroupBoxActions.Controls.Add(this.oListBoxAvailableActions);
            resources.ApplyResources(this.garlarioGroupBoxActions, "garlarioGroupBoxActions");
            this.garlarioGroupBoxActions.Name = "garlarioGroupBoxActions";
            this.garlarioGroupBoxActions.TabStop = false;
            // 
            // garlarioLabelSelectedActions
            // 
            resources.ApplyResources(this.garlarioLabelSelectedActions, "garlarioLabelSelectedActions");
            this.garlarioLabelSelectedActions.Name = "garlarioLabelSelectedActions";
            // 
            // garlarioLabelAvailableActions
            // 
            resources.ApplyResources(this.garlarioLabelAvailableActions, "garlarioLabelAvailableActions");
            this.garlarioLabelAvailableActions.Name = "garlarioLabelAvailableActions";
            // 
            // oCtrlWaitTimerParameters
            // 
            this.oCtrlWaitTimerParameters.Data = null;
            resources.ApplyResources(this.oCtrlWaitTimerParameters, "oCtrlWaitTimerParameters");
            this.oCtrlWaitTimerParameters.Name = "oCtrlWaitTimerParameters";
            this.oCtrlWaitTimerParameters.ParentStripe = null;
            this.oCtrlWaitTimerParameters.TabStop = false;
            // 
            // oCtrlShakingParameters
            // 
            this.oCtrlShakingParameters.Data = null;
            resources.ApplyResources(this.oCtrlShakingParameters, "oCtrlShakingParameters");
            this.oCtrlShakingParameters.Name = "oCtrlShakingParameters";
            this.oCtrlShakingParameters.ParentStripe = null;
            // 
            // garlarioButtonDeleteAction
            // 
            resources.ApplyResources(this.garlarioButtonDeleteAction, "garlarioButtonDeleteAction");
            this.garlarioButtonDeleteAction.Name = "garlarioButtonDeleteAction";
            this.garlarioButtonDeleteAction.UseVisualStyleBackColor = true;
            this.garlarioButtonDeleteAction.Click += new System.EventHandler(this.garlarioButtonDeleteAction_Click);
            // 
            // garlarioButtonMoveActionDown
            // 
            resources.ApplyResources(this.garlarioButtonMoveActionDown, "garlarioButtonMoveActionDown");
            this.garlarioButtonMoveActionDown.Name = "garlarioButtonMoveActionDown";
            this.garlarioButtonMoveActionDown.UseVisualStyleBackColor = true;
            this.garlarioButtonMoveActionDown.Click += new System.EventHandler(this.garlarioButtonMoveActionDown_Click);
            // 
            // garlarioButtonMoveActionUp
            // 
            resources.ApplyResources(this.garlarioButtonMoveActionUp, "garlarioButtonMoveActionUp");
            this.garlarioButtonMoveActionUp.Name = "garlarioButtonMoveActionUp";
            this.garlarioButtonMoveActionUp.UseVisualStyleBackColor = true;
            this.garlarioButtonMoveActionUp.Click += new System.EventHandler(this.garlarioButtonMoveActionUp_Click);
            // 
            // garlarioButtonInsertAction
            // 
            resources.ApplyResources(this.garlarioButtonInsertAction, "garlarioButtonInsertAction");
            this.garlarioButtonInsertAction.Name = "garlarioButtonInsertAction";
            this.garlarioButtonInsertAction.UseVisualStyleBackColor = true;
            this.garlarioButtonInsertAction.Click += new System.EventHandler(this.garlarioButtonInsertAction_Click);
            // 
            // oListBoxUsedActions
            // 
            this.oListBoxUsedActions.FormattingEnabled = true;
            resources.ApplyResources(this.oListBoxUsedActions, "oListBoxUsedActions");
            this.oListBoxUsedActions.Name = "oListBoxUsedActions";
            this.oListBoxUsedActions.SelectedIndexChanged += new System.EventHandler(this.oListBoxUsedActions_SelectedIndexChanged);
            this.oListBoxUsedActions.DoubleClick += new System.EventHandler(this.oListBoxUsedActions_DoubleClick);
            // 
            // oListBoxAvailableActions
            // 
            this.oListBoxAvailableActions.FormattingEnabled = true;
            resources.ApplyResources(this.oListBoxAvailableActions, "oListBoxAvailableActions");
            this.oListBoxAvailableActions.Name = "oListBoxAvailableActions";
            this.oListBoxAvailableActions.DoubleClick += new System.EventHandler(this.oListBoxAvailableActions_DoubleClick);
            // 
            // dateTimePickerIncubationTime
            // 
            resources.ApplyResources(this.dateTimePickerIncubationTime, "dateTimePickerIncubationTime");
            this.dateTimePickerIncubationTime.ErrProvider = null;
            this.dateTimePickerIncubationTime.ErrReference = null;
            this.dateTimePickerIncubationTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerIncubationTime.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.dateTimePickerIncubationTime.MinValue = new System.DateTime(((long)(0)));
            this.dateTimePickerIncubationTime.Name = "dateTimePickerIncubationTime";
            this.dateTimePickerIncubationTime.ShowUpDown = true;
            this.dateTimePickerIncubationTime.GarlarioValue = new System.DateTime(2009, 2, 5, 9, 1, 36, 450);
            this.dateTimePickerIncubationTime.Value = new System.DateTime(2009, 2, 5, 9, 1, 36, 450);
            this.dateTimePickerIncubationTime.ValueChanged += new System.EventHandler(this.dateTimePickerIncubationTime_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelIncubationTime
            // 
            resources.ApplyResources(this.labelIncubationTime, "labelIncubationTime");
            this.labelIncubationTime.Name = "labelIncubationTime";
            // 
            // CtrlIncubationParameters
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.garlarioGroupBoxActions);
            this.Controls.Add(this.dateTimePickerIncubationTime);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelIncubationTime);
            this.Name = "CtrlIncubationParameters";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).EndInit();
            this.garlarioGroupBoxActions.ResumeLayout(false);
            this.garlarioGroupBoxActions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Initializes the data.
        /// </summary>
        public override void InitializeData()
        {
            // A hard cast: a null Data passes through and skips the setup, while Data of another
            // type throws InvalidCastException.
            IncubationData objData = (IncubationData) Data;

            if (objData != null)
            {
                if (!m_bInitializede)
                {
                    // Disables the element the wait-timer editor knows as groupBoxOptions before
                    // any action is shown in it.
                    oCtrlWaitTimerParameters.DisableDialogElements("groupBoxOptions");
                    initListBoxes(objData);

                    // The picker shows a duration as a date offset from its MinDate, so an
                    // incubation time of 90 minutes becomes MinDate plus 1:30:00. Setting Value
                    // raises ValueChanged, which converts back to the same TimeSpan and stores it
                    // in the data again.
                    dateTimePickerIncubationTime.Value = new DateTime(objData.IncubationTime.Ticks + dateTimePickerIncubationTime.MinDate.Ticks);

                    m_bInitializede = true;
                    // Selecting the first action raises SelectedIndexChanged, so its editor is
                    // shown at once. With no actions nothing is selected.
                    if (oListBoxUsedActions.Items.Count > 0)
                    {
                        oListBoxUsedActions.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the state of the control.
        /// </summary>
        public override void UpdateControlState()
        {
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        public override void UpdateData()
        {
            IncubationData objData = (IncubationData) Data;
            // Loads the same state as InitializeData, but it does not check Data for null, disable
            // the wait-timer options or select a first action; a null Data fails in initListBoxes
            // when its lists are read.
            if (!m_bInitializede)
            {
                initListBoxes(objData);

                dateTimePickerIncubationTime.Value = new DateTime(objData.IncubationTime.Ticks + dateTimePickerIncubationTime.MinDate.Ticks);

                m_bInitializede = true;
            }
        }

        /// <summary>
        /// Updates the parameter string.
        /// </summary>
        public override void UpdateParameterString()
        {
        }

        #region Private Methods
        /// <summary>
        /// Binds only the available list, because a ListBox with a DataSource rejects direct
        /// changes to Items; the current actions are copied into the used list one by one. Both
        /// lists display each entry's StripeTitle.
        /// </summary>
        private void initListBoxes(IncubationData objData)
        {
            oListBoxAvailableActions.DataSource = objData.AvailableActions;
            oListBoxAvailableActions.DisplayMember = "StripeTitle";
            oListBoxUsedActions.DisplayMember = "StripeTitle";
            foreach (XFluorStripeData action in objData.Actions)
            {
                oListBoxUsedActions.Items.Add(action);
            }
        }

        /// <summary>
        /// Inserts a new copy of the selected template relative to iPosition, which the callers set
        /// to the selected used index or to 0. Position 0 inserts before the first entry, any other
        /// position inside the list inserts after that entry, and a position at or beyond Count
        /// appends. With three actions, iPosition 1 puts the new action at index 2 and iPosition 2
        /// puts it at index 3, the end. On an empty list position 0 appends.
        /// </summary>
        private void insertAction(int iPosition)
        {
            XFluorStripeData item = oListBoxAvailableActions.SelectedItem as XFluorStripeData;
            IncubationData objData = (IncubationData) Data;
            if ((item != null) && (iPosition >= 0))
            {
                // Types are matched by exact full name, so a type not listed here, including a
                // subclass of a listed one, falls to default and nothing is inserted.
                switch (item.GetType().ToString())
                {
                    case "Garlario.At.XFluor.Device.WaitTimerData":
                        // The limit is checked inside the loop, so insertion stops as soon as the
                        // running count reaches I_MAX_WAITING_ACTIONS. For example, with actions
                        // [wait, shake, wait] the count reaches 2 at the third entry and the
                        // message is shown. The count uses an as-cast, so it also includes types
                        // derived from WaitTimerData. An empty action list always allows the
                        // insertion.
                        int iNumWaitTimerActionInStripe = 0;
                        //Count all the WaitActions(WaitTimerData and RemainingWaitTimerData)
                        foreach (XFluorStripeData action in objData.Actions)
                        {
                            WaitTimerData objWaitTimerData = action as WaitTimerData;
                            if (objWaitTimerData != null)
                            {
                                iNumWaitTimerActionInStripe++;
                            }
                            //Check if maximum number of WaitActions are reached and possibly cancel insertion;
                            if (iNumWaitTimerActionInStripe >= I_MAX_WAITING_ACTIONS)
                            {
                                string strCtrlString = string.Format(Resources.ERR_TooManyWaitTimeAction,
                                    I_MAX_WAITING_ACTIONS);
                                MessageBox.Show(strCtrlString, Resources.InsertionIgnored, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                        }

                        // The new action is a copy of the template in AvailableWaitTimerData
                        // rather than the list-box entry itself, so each inserted action can be
                        // edited on its own. It also takes the data's List.
                        WaitTimerData newWaitTimerAction = new WaitTimerData();
                        newWaitTimerAction.CloneData(objData.AvailableWaitTimerData);
                        newWaitTimerAction.List = objData.List;
                        if (newWaitTimerAction != null)
                        {
                            // The editor gets the new action before it is selected. Setting
                            // SelectedIndex below normally raises showParameters, which then sets
                            // the final visibility of both editors.
                            oCtrlWaitTimerParameters.Data = newWaitTimerAction;
                            oCtrlWaitTimerParameters.Visible = true;
                            // Each branch applies the insert to the list box and to the data at
                            // the same index, keeping list-box index i equal to Actions[i].
                            if (iPosition < objData.Actions.Count)
                            {
                                if (iPosition == 0)
                                {
                                    oListBoxUsedActions.Items.Insert(iPosition, newWaitTimerAction);
                                    objData.AddAction(iPosition, newWaitTimerAction);
                                    oListBoxUsedActions.SelectedIndex = iPosition;
                                }
                                else
                                {
                                    oListBoxUsedActions.Items.Insert(iPosition + 1, newWaitTimerAction);
                                    objData.AddAction(iPosition + 1, newWaitTimerAction);
                                    oListBoxUsedActions.SelectedIndex = iPosition + 1;
                                }
                            }
                            else
                            {
                                oListBoxUsedActions.Items.Add(newWaitTimerAction);
                                objData.AddAction(objData.Actions.Count, newWaitTimerAction);
                                oListBoxUsedActions.SelectedIndex = objData.Actions.Count - 1;
                            }
                        }
                        break;
                    case "Garlario.At.XFluor.Device.RemainingWaitTimerData":
                        // Any RemainingWaitTimerData already present blocks the insertion, so the
                        // step holds at most one.
                        foreach (XFluorStripeData action in objData.Actions)
                        {
                            RemainingWaitTimerData objRemainingWaitTimerActionTest = action as RemainingWaitTimerData;
                            if (objRemainingWaitTimerActionTest != null)
                            {  //we already have a remaining timer inside the stripe - it must not be appended
                                MessageBox.Show(Resources.ERR_OnlyOneRemainingAllowed, Resources.InsertionIgnored,
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                        }

                        RemainingWaitTimerData newRemainingWaitTimerAction = new RemainingWaitTimerData();
                        newRemainingWaitTimerAction.CloneData(objData.AvailableRemainingWaitTimerData);

                        if (newRemainingWaitTimerAction != null)
                        {
                            // No editor is shown for a remaining-wait action, so both editors are
                            // hidden.
                            oCtrlWaitTimerParameters.Visible = false;
                            oCtrlShakingParameters.Visible = false;
                            if (iPosition < objData.Actions.Count)
                            {
                                if (iPosition == 0)
                                {
                                    oListBoxUsedActions.Items.Insert(iPosition, newRemainingWaitTimerAction);
                                    objData.AddAction(iPosition, newRemainingWaitTimerAction);
                                    oListBoxUsedActions.SelectedIndex = iPosition;
                                }
                                else
                                {
                                    oListBoxUsedActions.Items.Insert(iPosition + 1, newRemainingWaitTimerAction);
                                    objData.AddAction(iPosition + 1, newRemainingWaitTimerAction);
                                    oListBoxUsedActions.SelectedIndex = iPosition + 1;
                                }
                            }
                            else
                            {
                                oListBoxUsedActions.Items.Add(newRemainingWaitTimerAction);
                                objData.AddAction(objData.Actions.Count, newRemainingWaitTimerAction);
                                oListBoxUsedActions.SelectedIndex = objData.Actions.Count - 1;
                            }
                        }
                        break;
                    case "Garlario.At.XFluor.Device.ShakingData":
                        // Counted the same way as wait timers: once two shaking actions are
                        // present, a new one is refused.
                        int iNumShakingAction = 0;

                        foreach (XFluorStripeData action in objData.Actions)
                        {
                            ShakingData objShakingData = action as ShakingData;
                            if (objShakingData != null)
                            {
                                iNumShakingAction++;
                            }

                            //Check if maximum number of shaking options are reached and possibly cancel insertion;
                            if (iNumShakingAction >= I_MAX_SHAKING_ACTIONS)
                            {
                                string strCtrlString = string.Format(Resources.ERR_TooManyShakingOptions, I_MAX_SHAKING_ACTIONS);
                                MessageBox.Show(strCtrlString, Resources.InsertionIgnored, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                        }     

                        ShakingData newShakingAction = new ShakingData();
                        
                        // Both calls read the template AvailableShakingData, with the definitions
                        // copied before the values are cloned.
                        newShakingAction.CopyDefinitions(objData.AvailableShakingData);
                        newShakingAction.CloneData(objData.AvailableShakingData);

                        if (newShakingAction != null)
                        {
                            oCtrlShakingParameters.Data = newShakingAction;
                            oCtrlShakingParameters.Visible = true;
                            if (iPosition < objData.Actions.Count)
                            {
                                if (iPosition == 0)
                                {
                                    oListBoxUsedActions.Items.Insert(iPosition, newShakingAction);
                                    objData.AddAction(iPosition, newShakingAction);
                                    oListBoxUsedActions.SelectedIndex = iPosition;
                                }
                                else
                                {
                                    oListBoxUsedActions.Items.Insert(iPosition + 1, newShakingAction);
                                    objData.AddAction(iPosition + 1, newShakingAction);
                                    oListBoxUsedActions.SelectedIndex = iPosition + 1;
                                }
                            }
                            else
                            {
                                oListBoxUsedActions.Items.Add(newShakingAction);
                                objData.AddAction(objData.Actions.Count, newShakingAction);

                                oListBoxUsedActions.SelectedIndex = objData.Actions.Count - 1;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the editor that fits the selected used action and passes it the object at the same
        /// index in objData.Actions, which relies on the list box and the data staying in step.
        /// Exact type names are compared, so RemainingWaitTimerData and every other type hide both
        /// editors. With no selection nothing changes.
        /// </summary>
        private void showParameters()
        {
            XFluorStripeData item = oListBoxUsedActions.SelectedItem as XFluorStripeData;
            IncubationData objData = (IncubationData) Data;
            if (item != null)
            {
                switch (item.GetType().ToString())
                {
                    case "Garlario.At.XFluor.Device.WaitTimerData":
                        WaitTimerData objWaitTimerData = objData.Actions[oListBoxUsedActions.SelectedIndex] as WaitTimerData;
                        if (objWaitTimerData != null)
                        {
                            this.oCtrlWaitTimerParameters.Data = objWaitTimerData;
                            this.oCtrlShakingParameters.Visible = false;
                            this.oCtrlWaitTimerParameters.Visible = true;
                        }
                        break;
                    case "Garlario.At.XFluor.Device.ShakingData":
                        ShakingData objShakingData = objData.Actions[oListBoxUsedActions.SelectedIndex] as ShakingData;
                        if (objShakingData != null)
                        {
                            this.oCtrlShakingParameters.Data = objShakingData;
                            this.oCtrlWaitTimerParameters.Visible = false;
                            this.oCtrlShakingParameters.Visible = true;
                        }
                        break;
                    default:
                        this.oCtrlWaitTimerParameters.Visible = false;
                        this.oCtrlShakingParameters.Visible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the selected action from both the data and the used list, except a
        /// RemainingWaitTimerData, which is kept and reported in a message box. After a removal the
        /// same index is selected again, or the last entry if the removed one was last. For
        /// example, deleting index 2 of three leaves two entries and selects index 1. With no
        /// selection, item is null and nothing happens.
        /// </summary>
        private void deleteAction()
        {
            XFluorStripeData item = this.oListBoxUsedActions.SelectedItem as XFluorStripeData;
            int iPos = this.oListBoxUsedActions.SelectedIndex;
            IncubationData objData = (IncubationData) Data;
            if (item != null)
            {
                switch (item.GetType().ToString())
                {
                    case "Garlario.At.XFluor.Device.RemainingWaitTimerData":
                        string strErrMsgText =
                            string.Format(
                                ResourceStringLocalize.ErroTextRemainingNecessary
                            );
                        MessageBox.Show(strErrMsgText,
                                        Resources.DeleteIgnored,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                        break;

                    default:
                        // The data entry is removed first, while SelectedIndex still names the
                        // item to delete in both collections.
                        objData.RemoveAction(this.oListBoxUsedActions.SelectedIndex);
                        this.oListBoxUsedActions.Items.RemoveAt(this.oListBoxUsedActions.SelectedIndex);

                        if (iPos >= 0)
                        {
                            if (this.oListBoxUsedActions.Items.Count > 0)
                            {
                                if (iPos < this.oListBoxUsedActions.Items.Count)
                                {
                                    this.oListBoxUsedActions.SelectedIndex = iPos;
                                }
                                else
                                {
                                    this.oListBoxUsedActions.SelectedIndex = this.oListBoxUsedActions.Items.Count - 1;
                                }
                            }
                        }

                        break;
                }
                
            }
        }

        /// <summary>
        /// Appends to oTmpActions a new object of item's exact type, filled from item by CloneData,
        /// and returns true. For any other type it adds nothing and returns false, and the callers
        /// then leave the order unchanged.
        /// </summary>
        private bool addTmpActions(XFluorStripeData item, ref List<XFluorStripeData> oTmpActions)
        {
            switch (item.GetType().ToString())
            {
                case "Garlario.At.XFluor.Device.RemainingWaitTimerData":
                    RemainingWaitTimerData objRemainingWaitTimerDataTmp = new RemainingWaitTimerData();
                    objRemainingWaitTimerDataTmp.CloneData(item);
                    if (objRemainingWaitTimerDataTmp != null)
                    {
                        oTmpActions.Add((XFluorStripeData) objRemainingWaitTimerDataTmp);
                        return true;
                    }
                    break;
                case "Garlario.At.XFluor.Device.WaitTimerData":
                    WaitTimerData objWaitTimerDataTmp = new WaitTimerData();
                    objWaitTimerDataTmp.CloneData(item);
                    if (objWaitTimerDataTmp != null)
                    {
                        oTmpActions.Add((XFluorStripeData) objWaitTimerDataTmp);
                        return true;
                    }
                    break;
                case "Garlario.At.XFluor.Device.ShakingData":
                    ShakingData objShakingDataTmp = new ShakingData();
                    objShakingDataTmp.CloneData(item);
                    if (objShakingDataTmp != null)
                    {
                        oTmpActions.Add((XFluorStripeData) objShakingDataTmp);
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Swaps the selected action with the one above it by inserting the selected object and a
        /// clone of its upper neighbour, then removing the two old entries. Tracing [A, B, C] with
        /// B selected (iPos 1): the inserts give [B, A', A, B, C], the two removals at index 2 give
        /// [B, A', C], and index 0 is selected. The same steps run on the data and on the list box,
        /// so both keep the same order.
        /// </summary>
        private void moveUpAction()
        {
            XFluorStripeData item = this.oListBoxUsedActions.SelectedItem as XFluorStripeData;
            IncubationData objData = (IncubationData) Data;
            int iPos = 0;
            iPos = this.oListBoxUsedActions.SelectedIndex;
            // Index 0 has no upper neighbour, and no selection gives a null item, so in both cases
            // the list stays untouched.
            if ((item != null) && (this.oListBoxUsedActions.SelectedIndex > 0))
            {
                List<XFluorStripeData> oTmpActions = new List<XFluorStripeData>();
                oTmpActions.Add(item);
                XFluorStripeData comperativeItem = (XFluorStripeData) (objData.Actions[iPos - 1]);
                if (addTmpActions(comperativeItem, ref oTmpActions))
                {
                    objData.Actions.Insert(iPos - 1, oTmpActions[0]);
                    objData.Actions.Insert(iPos, oTmpActions[1]);
                    objData.Actions.RemoveAt(iPos + 1);
                    objData.Actions.RemoveAt(iPos + 1);

                    this.oListBoxUsedActions.Items.Insert(iPos - 1, oTmpActions[0]);
                    this.oListBoxUsedActions.Items.Insert(iPos, oTmpActions[1]);
                    this.oListBoxUsedActions.Items.RemoveAt(iPos + 1);
                    this.oListBoxUsedActions.Items.RemoveAt(iPos + 1);
                    this.oListBoxUsedActions.SelectedIndex = iPos - 1;
                }
            }
        }

        /// <summary>
        /// Moves the selected action one place down by inserting a clone of its lower neighbour in
        /// front of it and removing the original neighbour. Tracing [A, B, C] with A selected (iPos
        /// 0): the insert gives [B', A, B, C], removing index 2 gives [B', A, C], and index 1,
        /// which holds A, is selected.
        /// </summary>
        private void moveDownAction()
        {
            XFluorStripeData item = this.oListBoxUsedActions.SelectedItem as XFluorStripeData;
            IncubationData objData = (IncubationData) Data;
            int iPos = 0;
            iPos = this.oListBoxUsedActions.SelectedIndex;
            // The last entry has no lower neighbour. With no selection SelectedIndex is -1, but
            // item is null, so nothing moves.
            if ((item != null) && (this.oListBoxUsedActions.SelectedIndex < this.oListBoxUsedActions.Items.Count - 1))
            {
                List<XFluorStripeData> oTmpActions = new List<XFluorStripeData>();
                oTmpActions.Add(item);
                XFluorStripeData comperativeItem = (XFluorStripeData)(objData.Actions[iPos + 1]);
                if (addTmpActions(comperativeItem, ref oTmpActions))
                {
                    objData.Actions.Insert(iPos, oTmpActions[1]);
                    objData.Actions.RemoveAt(iPos + 2);

                    this.oListBoxUsedActions.Items.Insert(iPos, oTmpActions[1]);
                    this.oListBoxUsedActions.Items.RemoveAt(iPos + 2);

                    this.oListBoxUsedActions.SelectedIndex = iPos + 1;
                }
            }
        }
        #endregion

        #region Event handling
        /// <summary>
        /// With no used action selected the new action goes to position 0, which on an empty list
        /// appends it.
        /// </summary>
        private void garlarioButtonInsertAction_Click(object sender, EventArgs e)
        {
            if (oListBoxUsedActions.SelectedIndex >= 0)
            {
                insertAction(oListBoxUsedActions.SelectedIndex);
            }
            else
            {
                insertAction(0);
            }
        }

        private void oListBoxUsedActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            showParameters();
        }

        private void garlarioButtonDeleteAction_Click(object sender, EventArgs e)
        {
            deleteAction();
        }

        private void garlarioButtonMoveActionDown_Click(object sender, EventArgs e)
        {
            moveDownAction();
        }

        private void garlarioButtonMoveActionUp_Click(object sender, EventArgs e)
        {
            moveUpAction();
        }
        
        /// <summary>
        /// Double-clicking a template inserts it exactly as the insert button does.
        /// </summary>
        private void oListBoxAvailableActions_DoubleClick(object sender, EventArgs e)
        {
            if (oListBoxUsedActions.SelectedIndex >= 0)
            {
                insertAction(oListBoxUsedActions.SelectedIndex);
            }
            else
            {
                insertAction(0);
            }
        }

        /// <summary>
        /// Turns the picker value back into a duration by subtracting the MinDate ticks, the
        /// inverse of the conversion in InitializeData and UpdateData. Changes made while Data is
        /// null are not stored.
        /// </summary>
        private void dateTimePickerIncubationTime_ValueChanged(object sender, EventArgs e)
        {
            IncubationData objData = (IncubationData) Data;
            if (objData != null)
            {
                objData.IncubationTime = new TimeSpan(this.dateTimePickerIncubationTime.Value.Ticks - dateTimePickerIncubationTime.MinDate.Ticks);
            }
        }

        /// <summary>
        /// Double-clicking a used action deletes it under the same rule, so a remaining-wait action
        /// stays.
        /// </summary>
        private void oListBoxUsedActions_DoubleClick(object sender, EventArgs e)
        {
            deleteAction();
        }
        #endregion
        
    }
}
