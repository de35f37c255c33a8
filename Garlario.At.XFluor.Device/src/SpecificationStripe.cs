/*
 * Stripe that edits three specification fields: measurement type, plate type and measure mode.
 * Each control's TextChanged handler writes its text straight into the matching SpecificationData
 * property, so the data follows every edit. InitializeData copies the stored values back into the
 * controls. UpdateParameterString builds a one-line summary from measurement type and plate type.
 * Measure mode is read-only and changes only through the FormMeasureMode dialog opened by the
 * button.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device {
  public class SpecificationStripe : Core.StripesBar {
    public SpecificationStripe() {
      InitializeComponent();
      // The same Tools key handler is attached to both the measurement-type combo and the
      // plate-type box.
      this.comboBoxMeasurementType.KeyPress += new KeyPressEventHandler(ControlFunctions.Tools.Default_KeyPressed);
      this.textBoxPlateType.KeyPress += new KeyPressEventHandler(ControlFunctions.Tools.Default_KeyPressed);
    }

    #region Component Designer generated code

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox textBoxPlateType;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBoxMeasureMode;
    private System.Windows.Forms.Button buttonMeasureMode;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox comboBoxMeasurementType;
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecificationStripe));
      this.textBoxPlateType = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.textBoxMeasureMode = new System.Windows.Forms.TextBox();
      this.buttonMeasureMode = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.comboBoxMeasurementType = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // textBoxPlateType
      // 
      resources.ApplyResources(this.textBoxPlateType, "textBoxPlateType");
      this.textBoxPlateType.Name = "textBoxPlateType";
      this.textBoxPlateType.TextChanged += new System.EventHandler(this.textBoxPlateType_TextChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // textBoxMeasureMode
      // 
      resources.ApplyResources(this.textBoxMeasureMode, "textBoxMeasureMode");
      this.textBoxMeasureMode.BackColor = System.Drawing.SystemColors.Window;
      this.textBoxMeasureMode.Name = "textBoxMeasureMode";
      this.textBoxMeasureMode.ReadOnly = true;
      this.textBoxMeasureMode.TextChanged += new System.EventHandler(this.textBoxMeasureMode_TextChanged);
      // 
      // buttonMeasureMode
      // 
      resources.ApplyResources(this.buttonMeasureMode, "buttonMeasureMode");
      this.buttonMeasureMode.Name = "buttonMeasureMode";
      this.buttonMeasureMode.UseVisualStyleBackColor = true;
      this.buttonMeasureMode.Click += new System.EventHandler(this.buttonMeasureMode_Click);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // comboBoxMeasurementType
      // 
      this.comboBoxMeasurementType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMeasurementType.FormattingEnabled = true;
      this.comboBoxMeasurementType.Items.AddRange(new object[] {
            resources.GetString("comboBoxMeasurementType.Items"),
            resources.GetString("comboBoxMeasurementType.Items1"),
            resources.GetString("comboBoxMeasurementType.Items2"),
            resources.GetString("comboBoxMeasurementType.Items3"),
            resources.GetString("comboBoxMeasurementType.Items4"),
            resources.GetString("comboBoxMeasurementType.Items5"),
            resources.GetString("comboBoxMeasurementType.Items6")});
      resources.ApplyResources(this.comboBoxMeasurementType, "comboBoxMeasurementType");
      this.comboBoxMeasurementType.Name = "comboBoxMeasurementType";
      this.comboBoxMeasurementType.TextChanged += new System.EventHandler(this.textBoxMeasurementType_TextChanged);
      // 
      // SpecificationStripe
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.comboBoxMeasurementType);
      this.Controls.Add(this.buttonMeasureMode);
      this.Controls.Add(this.textBoxMeasureMode);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.textBoxPlateType);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label1);
      this.Name = "SpecificationStripe";
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.textBoxPlateType, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.textBoxMeasureMode, 0);
      this.Controls.SetChildIndex(this.buttonMeasureMode, 0);
      this.Controls.SetChildIndex(this.comboBoxMeasurementType, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    protected override void InitializeValues() {
    }

    /// <summary>
    /// Each assignment raises that control's TextChanged, whose handler stores the shown text back
    /// into the same SpecificationData field.
    /// </summary>
    public override void InitializeData() {
      SpecificationData specificationData = (SpecificationData)Data;
      this.comboBoxMeasurementType.Text = specificationData.MeasurementType;
      this.textBoxPlateType.Text = specificationData.PlateType;
      this.textBoxMeasureMode.Text = specificationData.MeasureMode;
    }

    public override void UpdateData() {
      SpecificationData specificationData = (SpecificationData)Data;
    }

    public override void UpdateParameterString() {
      SpecificationData specificationData = (SpecificationData)Data;
      // An empty or null field is shown as the ThreeDots resource text, so the summary format
      // always receives two non-empty arguments.
      string measurementType = string.IsNullOrEmpty(specificationData.MeasurementType) ? Garlario.At.XFluor.Device.Properties.Resources.ThreeDots : specificationData.MeasurementType;
      string plateType = string.IsNullOrEmpty(specificationData.PlateType) ? Garlario.At.XFluor.Device.Properties.Resources.ThreeDots : specificationData.PlateType;
      Parameter = string.Format(Garlario.At.XFluor.Device.Properties.Resources.SpecificationInfo, measurementType, plateType);      
    }

    /// <summary>
    /// The handler name refers to a text box, but it is wired to
    /// comboBoxMeasurementType.TextChanged.
    /// </summary>
    private void textBoxMeasurementType_TextChanged(object sender, System.EventArgs e) {
      SpecificationData specificationData = (SpecificationData)Data;
      specificationData.MeasurementType = this.comboBoxMeasurementType.Text;
    }

    private void textBoxPlateType_TextChanged(object sender, System.EventArgs e) {
      SpecificationData specificationData = (SpecificationData)Data;
      specificationData.PlateType = this.textBoxPlateType.Text;
    }

    private void textBoxMeasureMode_TextChanged(object sender, System.EventArgs e) {
      SpecificationData specificationData = (SpecificationData)Data;
      specificationData.MeasureMode = this.textBoxMeasureMode.Text;
    }

    /// <summary>
    /// The dialog gets the device's possible modules and the current mode text. Its return value is
    /// assigned to the read-only box, whose TextChanged handler then stores it in
    /// SpecificationData.MeasureMode.
    /// </summary>
    private void buttonMeasureMode_Click(object sender, System.EventArgs e) {
      List<Garlario.At.Common.PossibleModuleItem> modules = Data.Device.GetPossibleModuleList();
      textBoxMeasureMode.Text = FormMeasureMode.Execute(this, modules, this.textBoxMeasureMode.Text);
    }
  }
}
