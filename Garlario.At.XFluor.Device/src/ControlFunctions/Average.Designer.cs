namespace Garlario.At.XFluor.Device.ControlFunctions
{
  partial class Average
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Average));
      this.checkBoxAbsolute = new System.Windows.Forms.CheckBox();
      this.checkBoxOutlierCorrection = new System.Windows.Forms.CheckBox();
      this.groupBoxOutlierSettings = new System.Windows.Forms.GroupBox();
      this.label5 = new System.Windows.Forms.Label();
      this.textBoxExcelCellOutlier = new System.Windows.Forms.TextBox();
      this.textBoxUpperLimit = new System.Windows.Forms.TextBox();
      this.textBoxLowerLimit = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.textBoxMaxOutlier = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.groupBoxOutlierSettings.SuspendLayout();
      this.SuspendLayout();
      // 
      // checkBoxAbsolute
      // 
      resources.ApplyResources(this.checkBoxAbsolute, "checkBoxAbsolute");
      this.checkBoxAbsolute.Name = "checkBoxAbsolute";
      this.checkBoxAbsolute.UseVisualStyleBackColor = true;
      // 
      // checkBoxOutlierCorrection
      // 
      resources.ApplyResources(this.checkBoxOutlierCorrection, "checkBoxOutlierCorrection");
      this.checkBoxOutlierCorrection.Name = "checkBoxOutlierCorrection";
      this.checkBoxOutlierCorrection.UseVisualStyleBackColor = true;
      // 
      // groupBoxOutlierSettings
      // 
      this.groupBoxOutlierSettings.Controls.Add(this.label5);
      this.groupBoxOutlierSettings.Controls.Add(this.textBoxExcelCellOutlier);
      this.groupBoxOutlierSettings.Controls.Add(this.textBoxUpperLimit);
      this.groupBoxOutlierSettings.Controls.Add(this.textBoxLowerLimit);
      this.groupBoxOutlierSettings.Controls.Add(this.label4);
      this.groupBoxOutlierSettings.Controls.Add(this.label3);
      this.groupBoxOutlierSettings.Controls.Add(this.textBoxMaxOutlier);
      this.groupBoxOutlierSettings.Controls.Add(this.label2);
      resources.ApplyResources(this.groupBoxOutlierSettings, "groupBoxOutlierSettings");
      this.groupBoxOutlierSettings.Name = "groupBoxOutlierSettings";
      this.groupBoxOutlierSettings.TabStop = false;
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // textBoxExcelCellOutlier
      // 
      resources.ApplyResources(this.textBoxExcelCellOutlier, "textBoxExcelCellOutlier");
      this.textBoxExcelCellOutlier.Name = "textBoxExcelCellOutlier";
      // 
      // textBoxUpperLimit
      // 
      resources.ApplyResources(this.textBoxUpperLimit, "textBoxUpperLimit");
      this.textBoxUpperLimit.Name = "textBoxUpperLimit";
      // 
      // textBoxLowerLimit
      // 
      resources.ApplyResources(this.textBoxLowerLimit, "textBoxLowerLimit");
      this.textBoxLowerLimit.Name = "textBoxLowerLimit";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // textBoxMaxOutlier
      // 
      resources.ApplyResources(this.textBoxMaxOutlier, "textBoxMaxOutlier");
      this.textBoxMaxOutlier.Name = "textBoxMaxOutlier";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // Average
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkBoxAbsolute);
      this.Controls.Add(this.checkBoxOutlierCorrection);
      this.Controls.Add(this.groupBoxOutlierSettings);
      this.Name = "Average";
      this.Controls.SetChildIndex(this.groupBoxOutlierSettings, 0);
      this.Controls.SetChildIndex(this.checkBoxOutlierCorrection, 0);
      this.Controls.SetChildIndex(this.plateView1, 0);
      this.Controls.SetChildIndex(this.checkBoxAbsolute, 0);
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.groupBoxOutlierSettings.ResumeLayout(false);
      this.groupBoxOutlierSettings.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.CheckBox checkBoxAbsolute;
    private System.Windows.Forms.CheckBox checkBoxOutlierCorrection;
    private System.Windows.Forms.GroupBox groupBoxOutlierSettings;
    private System.Windows.Forms.TextBox textBoxUpperLimit;
    private System.Windows.Forms.TextBox textBoxLowerLimit;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox textBoxMaxOutlier;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox textBoxExcelCellOutlier;

  }
}
