/*
 * Lets the user pick one instrument property name from a fixed drop-down list and pairs it with a
 * target cell typed into the textBoxExcelCell box that comes from ControlFunctionParent. The
 * constructor builds the controls, hooks text changes to the base's ControlChanged handler, then
 * fills the list. GetValues turns the selection and cell into one "type:...; value:...; cell:..."
 * string. SetValues restores both from a dictionary keyed "value" and "cell".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
    /// <summary>
    /// InstrumentInformation class derived from <see cref="ControlFunctionParent"/>.
    /// </summary>
    [ControlFunction("Instrument Information")]
    public class InstrumentInformation : ControlFunctionParent
    {
        #region fields
        private System.ComponentModel.IContainer components;
        private ComboBox comboBoxInformation;
        private Label label2;

        #endregion fields

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentInformation"/> class.
        /// </summary>
        public InstrumentInformation()
        {
            InitializeComponent();

            // Any change of the shown text raises the base's ControlChanged handler, including a
            // change made by SetValues.
            comboBoxInformation.TextChanged += ControlChanged;

            // These item texts are also the stored value: with the DropDownList style, GetValues
            // returns one of them and SetValues selects an entry by matching its text.
            comboBoxInformation.Items.Add("Absorbance Accuracy 230nm");
            comboBoxInformation.Items.Add("Absorbance Accuracy 260nm");
            comboBoxInformation.Items.Add("Absorbance Accuracy 340nm");
            comboBoxInformation.Items.Add("Absorbance Accuracy 492nm");
            comboBoxInformation.Items.Add("Absorbance Accuracy 750nm");
            comboBoxInformation.Items.Add("Absorbance Accuracy 998nm");
            comboBoxInformation.Items.Add("Bandwidth Em");
            comboBoxInformation.Items.Add("Bandwidth Ex");
            comboBoxInformation.Items.Add("Computer Name");
            comboBoxInformation.Items.Add("Firmware Version");
            comboBoxInformation.Items.Add("Flash Mode");
            comboBoxInformation.Items.Add("Flash Move Delay");
            comboBoxInformation.Items.Add("Gain");
            comboBoxInformation.Items.Add("Instrument Name");
            comboBoxInformation.Items.Add("Integration Time");
            comboBoxInformation.Items.Add("Lag Time");
            comboBoxInformation.Items.Add("Multicheck Wavelength");
            comboBoxInformation.Items.Add("Multicheck SerialNumber");
            comboBoxInformation.Items.Add("No. Of Flashes");
            comboBoxInformation.Items.Add("Part Of Plate");
            comboBoxInformation.Items.Add("PDF Name");
            comboBoxInformation.Items.Add("Read Mode");
            comboBoxInformation.Items.Add("Serial Number");
            comboBoxInformation.Items.Add("Server Version");
            comboBoxInformation.Items.Add("Software Version");
            comboBoxInformation.Items.Add("User Name");
            comboBoxInformation.Items.Add("Wavelength Em");
            comboBoxInformation.Items.Add("Wavelength Ex");
            comboBoxInformation.Items.Add("Wavelength Start");
            comboBoxInformation.Items.Add("Wavelength End");
            comboBoxInformation.Items.Add("Wavelength Steps");
            comboBoxInformation.Items.Add("Z-Position");
        }

        #endregion constructors

        #region designer

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit dispose and only when one exists; the
            // base always gets its own Dispose call.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies localized resources to the inherited label1 and textBoxExcelCell as well as to
        /// the new controls. Each SetChildIndex call moves its control to index 0 in turn, so
        /// comboBoxInformation ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentInformation));
            comboBoxInformation = new ComboBox();
            label2 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            // 
            // textBoxExcelCell
            // 
            resources.ApplyResources(textBoxExcelCell, "textBoxExcelCell");
            // 
            // comboBoxInformation
            // 
            comboBoxInformation.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxInformation.FormattingEnabled = true;
            resources.ApplyResources(comboBoxInformation, "comboBoxInformation");
            comboBoxInformation.Name = "comboBoxInformation";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // InstrumentInformation
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(comboBoxInformation);
            Controls.Add(label2);
            Name = "InstrumentInformation";
            Controls.SetChildIndex(textBoxExcelCell, 0);
            Controls.SetChildIndex(label1, 0);
            Controls.SetChildIndex(label2, 0);
            Controls.SetChildIndex(comboBoxInformation, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion designer

        #region ControlFunctionParent implementation

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <returns>values string</returns>
        protected override string GetValues()
        {
            // Example: selecting "Gain" with cell "B3" gives "type:InstrumentInformation;
            // value:Gain; cell:B3"; both texts are inserted as they are.
            return String.Format("type:InstrumentInformation; value:{0}; cell:{1}",
                comboBoxInformation.Text, textBoxExcelCell.Text);
        }

        /// <summary>
        /// Sets the values.
        /// </summary>
        /// <param name="dict">The dict.</param>
        protected override void SetValues(Dictionary<string, string> dict)
        {
            // A missing key throws KeyNotFoundException; since "value" is read first, a missing
            // "value" also leaves the cell unchanged.
            comboBoxInformation.Text = dict["value"];
            textBoxExcelCell.Text = dict["cell"];
        }

        #endregion ControlFunctionParent implementation
    }
}
