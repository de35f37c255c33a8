namespace Garlario.At.XFluor.Device.ControlFunctions
{
  partial class Success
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Success));
      this.textBoxRange = new System.Windows.Forms.TextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.textBoxData = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // textBoxValue0
      // 
      resources.ApplyResources(this.textBoxValue0, "textBoxValue0");
      // 
      // textBoxValue1
      // 
      resources.ApplyResources(this.textBoxValue1, "textBoxValue1");
      // 
      // textBoxValue2
      // 
      resources.ApplyResources(this.textBoxValue2, "textBoxValue2");
      // 
      // textBoxValue3
      // 
      resources.ApplyResources(this.textBoxValue3, "textBoxValue3");
      // 
      // textBoxTrue
      // 
      resources.ApplyResources(this.textBoxTrue, "textBoxTrue");
      // 
      // textBoxFalse
      // 
      resources.ApplyResources(this.textBoxFalse, "textBoxFalse");
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      // 
      // textBoxExcelCell
      // 
      resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
      // 
      // textBoxRange
      // 
      resources.ApplyResources(this.textBoxRange, "textBoxRange");
      this.textBoxRange.Name = "textBoxRange";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // textBoxData
      // 
      resources.ApplyResources(this.textBoxData, "textBoxData");
      this.textBoxData.Name = "textBoxData";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // Success
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxData);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.textBoxRange);
      this.Controls.Add(this.label6);
      this.Name = "Success";
      this.Controls.SetChildIndex(this.comboBoxName0, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual0, 0);
      this.Controls.SetChildIndex(this.textBoxValue0, 0);
      this.Controls.SetChildIndex(this.comboBoxName1, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual1, 0);
      this.Controls.SetChildIndex(this.textBoxValue1, 0);
      this.Controls.SetChildIndex(this.comboBoxAndOr1, 0);
      this.Controls.SetChildIndex(this.comboBoxName2, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual2, 0);
      this.Controls.SetChildIndex(this.textBoxValue2, 0);
      this.Controls.SetChildIndex(this.comboBoxAndOr2, 0);
      this.Controls.SetChildIndex(this.comboBoxName3, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual3, 0);
      this.Controls.SetChildIndex(this.textBoxValue3, 0);
      this.Controls.SetChildIndex(this.comboBoxAndOr3, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.textBoxTrue, 0);
      this.Controls.SetChildIndex(this.label4, 0);
      this.Controls.SetChildIndex(this.textBoxFalse, 0);
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label6, 0);
      this.Controls.SetChildIndex(this.textBoxRange, 0);
      this.Controls.SetChildIndex(this.label5, 0);
      this.Controls.SetChildIndex(this.textBoxData, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.TextBox textBoxRange;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.TextBox textBoxData;
    private System.Windows.Forms.Label label5;

  }
}
