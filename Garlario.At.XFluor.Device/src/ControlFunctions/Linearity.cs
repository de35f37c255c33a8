/*
 * Lets the user pick, for each of five slots labelled 120, 60, 40, 20 and 10, one other control
 * function whose stored type is "Average", together with a target cell. The choices are saved and
 * restored as a "key:value; …" parameter string through GetValues and SetValues. ItemNotification
 * rebuilds the five choice lists from the other entries in Data.Items and keeps each current pick
 * where the name still exists. A rename notification carries the pick over to the new name.
 * UpdateData runs that rebuild before the base update, and edits in any box are reported through
 * ControlChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
    /// <summary>
    /// This class defines a control function linearity
    /// </summary>
    [ControlFunction]    
    public class Linearity : ControlFunctionParent
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Average divider 120
        /// </summary>
        protected ComboBox comboBoxAverage120;
        /// <summary>
        /// label 3
        /// </summary>
        private Label label3;
        /// <summary>
        /// Average dividor 60
        /// </summary>
        protected ComboBox comboBoxAverage60;
        /// <summary>
        /// label 2
        /// </summary>
        private Label label2;
        /// <summary>
        /// Average divider 40
        /// </summary>
        protected ComboBox comboBoxAverage40;
        /// <summary>
        /// label 4
        /// </summary>
        private Label label4;
        /// <summary>
        /// Average divider 20
        /// </summary>
        protected ComboBox comboBoxAverage20;
        /// <summary>
        /// label 5
        /// </summary>
        private Label label5;
        /// <summary>
        /// Average divider 10
        /// </summary>
        protected ComboBox comboBoxAverage10;
        /// <summary>
        /// label 6
        /// </summary>
        private Label label6;
        #region Construction, Dispose

        /// <summary>
        /// same as above
        /// </summary>
        public Linearity()
        {
            // This call is required by the ControlFunctionParent.
            InitializeComponent();
            // Each slot's text change is routed to the shared ControlChanged handler, so picking
            // or clearing any one of the five boxes counts as a change to this control function.
            comboBoxAverage120.TextChanged += new EventHandler(ControlChanged);
            comboBoxAverage60.TextChanged += new EventHandler(ControlChanged);
            comboBoxAverage40.TextChanged += new EventHandler(ControlChanged);
            comboBoxAverage20.TextChanged += new EventHandler(ControlChanged);
            comboBoxAverage10.TextChanged += new EventHandler(ControlChanged);
        }

        #endregion
        #region Get, Set Values
        /// <summary>
        /// same as above
        /// </summary>
        /// <returns>string with this class parameter</returns>
        protected override string GetValues()
        {
            // The type tag is the runtime class name, so a subclass writes its own name here. An
            // empty box gives an empty value, for example "type:Linearity; 120:Avg1; 60:; 40:;
            // 20:; 10:; cell:B2".
            return String.Format("type:{0}; 120:{1}; 60:{2}; 40:{3}; 20:{4}; 10:{5}; cell:{6}",
                this.GetType().Name,
                comboBoxAverage120.Text,
                comboBoxAverage60.Text,
                comboBoxAverage40.Text,
                comboBoxAverage20.Text,
                comboBoxAverage10.Text,
                this.textBoxExcelCell.Text   );
        }

        /// <summary>
        /// same as above
        /// </summary>
        /// <param name="dict">Dictionary with values</param>
        protected override void SetValues(Dictionary<string, string> dict)
        {
            // IndexOf returns -1 for a name that is not in the current list, and setting
            // SelectedIndex to -1 leaves that box unselected. The dictionary must hold the keys
            // 120, 60, 40, 20, 10 and cell, or the indexer throws KeyNotFoundException.
            comboBoxAverage120.SelectedIndex = comboBoxAverage120.Items.IndexOf(dict["120"]);
            comboBoxAverage60.SelectedIndex = comboBoxAverage60.Items.IndexOf(dict["60"]);
            comboBoxAverage40.SelectedIndex = comboBoxAverage40.Items.IndexOf(dict["40"]);
            comboBoxAverage20.SelectedIndex = comboBoxAverage20.Items.IndexOf(dict["20"]);
            comboBoxAverage10.SelectedIndex = comboBoxAverage10.Items.IndexOf(dict["10"]);
            textBoxExcelCell.Text = dict["cell"];
        }

        #endregion

        #region Update Controls, Data
        /// <summary>
        /// same as above
        /// </summary>
        override public void UpdateData()
        {
            // The choice lists are rebuilt from the current items first, with no renamed item, so
            // SetValues and the base update work against up-to-date lists.
            ItemNotification(Tools.NotificationMode.Refresh, null);
            base.UpdateData();
        }
        #endregion


        #region ItemNotification
        /// <summary>
        /// same as above
        /// </summary>
        /// <param name="mode">same as above</param>
        /// <param name="item">same as above</param>
        override public void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
        {
            // The refill below changes Items and SelectedIndex, which raises TextChanged. This
            // guard makes any notification that arrives while a rebuild is running return at once
            // instead of starting a nested rebuild.
            if (Busy)
            {
                return;
            }
            Busy = true;
            // The current picks are saved as text before the lists are cleared. With DropDownList
            // style, clearing Items also empties the displayed text.
            string sKey120 = comboBoxAverage120.Text;
            string sKey60 = comboBoxAverage60.Text;
            string sKey40 = comboBoxAverage40.Text;
            string sKey20 = comboBoxAverage20.Text;
            string sKey10 = comboBoxAverage10.Text;

            // In Rename mode item must be non-null. Refresh calls, such as the one from
            // UpdateData, pass null and skip this block.
            if (mode == Tools.NotificationMode.Rename)
            {
                // Every slot is checked on its own, so several slots that point at the renamed
                // function all follow it. For example, if "Avg1" becomes "Avg2", each saved key
                // "Avg1" turns into "Avg2" before the lists are refilled.
                if (sKey120 == item.OldName)
                {
                    sKey120 = item.Name;
                }

                if (sKey60 == item.OldName)
                {
                    sKey60 = item.Name;
                }

                if (sKey40 == item.OldName)
                {
                    sKey40 = item.Name;
                }
                
                if (sKey20 == item.OldName)
                {
                    sKey20 = item.Name;
                }

                if (sKey10 == item.OldName)
                {
                    sKey10 = item.Name;
                }
            }

            comboBoxAverage120.Items.Clear();
            comboBoxAverage60.Items.Clear();
            comboBoxAverage40.Items.Clear();
            comboBoxAverage20.Items.Clear();
            comboBoxAverage10.Items.Clear();

            foreach (KeyValue oControlFn in Data.Items)
            {
                // This function is left out of its own lists. Every other entry's parameter string
                // must contain a type key, or the lookup below throws.
                if (oControlFn.Name != Name)
                {
                    Dictionary<string, string> dict;
                    dict = GetParameter(oControlFn.Value);

                    if (dict["type"] == "Average")
                    {
                        // The same candidate names go into all five boxes. Because the boxes are
                        // Sorted, each name's index follows alphabetical order rather than the
                        // order of Data.Items.
                        comboBoxAverage120.Items.Add(oControlFn.Name);
                        comboBoxAverage60.Items.Add(oControlFn.Name);
                        comboBoxAverage40.Items.Add(oControlFn.Name);
                        comboBoxAverage20.Items.Add(oControlFn.Name);
                        comboBoxAverage10.Items.Add(oControlFn.Name);
                    }
                }
            }
            // The picks are restored by name rather than by index, because sorting and additions
            // or removals move indices. A name that no longer exists gives -1, which clears that
            // box.
            comboBoxAverage120.SelectedIndex = comboBoxAverage120.Items.IndexOf(sKey120);
            comboBoxAverage60.SelectedIndex = comboBoxAverage60.Items.IndexOf(sKey60);
            comboBoxAverage40.SelectedIndex = comboBoxAverage40.Items.IndexOf(sKey40);
            comboBoxAverage20.SelectedIndex = comboBoxAverage20.Items.IndexOf(sKey20);
            comboBoxAverage10.SelectedIndex = comboBoxAverage10.Items.IndexOf(sKey10);
            Busy = false;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not from a
            // finalizer. The base class is disposed in both cases.
            if (disposing)
            {
                if (components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Linearity));
            this.comboBoxAverage120 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxAverage60 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxAverage40 = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxAverage20 = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxAverage10 = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            // 
            // textBoxExcelCell
            // 
            resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
            // 
            // comboBoxAverage120
            // 
            this.comboBoxAverage120.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverage120.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverage120, "comboBoxAverage120");
            this.comboBoxAverage120.Name = "comboBoxAverage120";
            this.comboBoxAverage120.Sorted = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxAverage60
            // 
            this.comboBoxAverage60.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverage60.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverage60, "comboBoxAverage60");
            this.comboBoxAverage60.Name = "comboBoxAverage60";
            this.comboBoxAverage60.Sorted = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxAverage40
            // 
            this.comboBoxAverage40.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverage40.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverage40, "comboBoxAverage40");
            this.comboBoxAverage40.Name = "comboBoxAverage40";
            this.comboBoxAverage40.Sorted = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxAverage20
            // 
            this.comboBoxAverage20.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverage20.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverage20, "comboBoxAverage20");
            this.comboBoxAverage20.Name = "comboBoxAverage20";
            this.comboBoxAverage20.Sorted = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxAverage10
            // 
            this.comboBoxAverage10.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverage10.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverage10, "comboBoxAverage10");
            this.comboBoxAverage10.Name = "comboBoxAverage10";
            this.comboBoxAverage10.Sorted = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxAverage10);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.comboBoxAverage20);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBoxAverage40);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comboBoxAverage60);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxAverage120);
            this.Controls.Add(this.label3);
            this.Name = "Linearity";
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.comboBoxAverage120, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.comboBoxAverage60, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.comboBoxAverage40, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.comboBoxAverage20, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.comboBoxAverage10, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
