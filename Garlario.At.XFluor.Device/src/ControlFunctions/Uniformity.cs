/*
 * Lets the user pick one Average measurement, one StdDev measurement and a cell reference.
 * GetValues writes them as "type:...; meanF:...; stddevF:...; cell:..." and SetValues reads them
 * back from a dictionary with those keys. ItemNotification rebuilds both drop-down lists from
 * Data.Items while keeping the current choices, and follows renames of the chosen items.
 * UpdateData runs that rebuild as a Refresh before the base update.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garlario.At.DocumentManagement;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
    [ControlFunction]
    public partial class Uniformity : ControlFunctionParent
    {
        public Uniformity()
        {
            InitializeComponent();
            // A change to either selection calls ControlChanged.
            comboBoxAverageMeas.TextChanged += ControlChanged;
            comboBoxStdDevMeas.TextChanged += ControlChanged;
        }

        protected override string GetValues()
        {
            return string.Format("type:{0}; meanF:{1}; stddevF:{2}; cell:{3}",
                this.GetType().Name, comboBoxAverageMeas.Text, comboBoxStdDevMeas.Text, textBoxExcelCell.Text);
        }

        protected override void SetValues(Dictionary<string, string> dict)
        {
            // A name missing from the list makes IndexOf return -1, which leaves the box with no
            // selection instead of failing.
            comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(dict["meanF"]);
            comboBoxStdDevMeas.SelectedIndex = comboBoxStdDevMeas.Items.IndexOf(dict["stddevF"]);
            textBoxExcelCell.Text = dict["cell"];
        }

        public override void UpdateData()
        {
            this.ItemNotification(Tools.NotificationMode.Refresh, null);
            base.UpdateData();
        }

        public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
        {
            // Clearing and refilling the lists below can raise TextChanged. With the flag set, any
            // nested call returns at once instead of rebuilding again while the lists are half
            // built.
            if (Busy) return; Busy = true;

            // The current choices are saved before the lists are cleared so they can be selected
            // again afterwards. On a Rename, a selection equal to OldName takes the new name, so
            // "M1" renamed to "M2" stays selected as "M2".
            String mean   = comboBoxAverageMeas.Text;
            String stddev = comboBoxStdDevMeas.Text;
            if (mode == Tools.NotificationMode.Rename)
            {
                if (mean == item.OldName)   mean   = item.Name;
                if (stddev == item.OldName) stddev = item.Name;
            }

            comboBoxAverageMeas.Items.Clear();
            comboBoxStdDevMeas.Items.Clear();

            foreach (KeyValue keyvalue in Data.Items)
            {
                // This control's own entry is skipped. Other entries are listed only if their
                // parameter type is exactly "Average" or "StdDev".
                if (keyvalue.Name != this.Name)
                {
                    Dictionary<string, string> dict = GetParameter(keyvalue.Value);
                    if (dict["type"] == "Average") comboBoxAverageMeas.Items.Add(keyvalue.Name);
                    if (dict["type"] == "StdDev") comboBoxStdDevMeas.Items.Add(keyvalue.Name);
                }
            }
            // If the saved name is no longer listed, IndexOf gives -1 and the selection is
            // cleared.
            comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(mean);
            comboBoxStdDevMeas.SelectedIndex = comboBoxStdDevMeas.Items.IndexOf(stddev);

            Busy = false;
        }

    }
}
