namespace Garlario.At.XFluor.Device.ControlFunctions
{
  partial class Crosstalk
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Crosstalk));
      this.comboBoxAverageBlankX = new System.Windows.Forms.ComboBox();
      this.comboBoxAverageBlank = new System.Windows.Forms.ComboBox();
      this.comboBoxAverageMeas = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // comboBoxAverageBlankX
      // 
      this.comboBoxAverageBlankX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAverageBlankX.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxAverageBlankX, "comboBoxAverageBlankX");
      this.comboBoxAverageBlankX.Name = "comboBoxAverageBlankX";
      this.comboBoxAverageBlankX.Sorted = true;
      // 
      // comboBoxAverageBlank
      // 
      this.comboBoxAverageBlank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAverageBlank.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxAverageBlank, "comboBoxAverageBlank");
      this.comboBoxAverageBlank.Name = "comboBoxAverageBlank";
      this.comboBoxAverageBlank.Sorted = true;
      // 
      // comboBoxAverageMeas
      // 
      this.comboBoxAverageMeas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAverageMeas.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxAverageMeas, "comboBoxAverageMeas");
      this.comboBoxAverageMeas.Name = "comboBoxAverageMeas";
      this.comboBoxAverageMeas.Sorted = true;
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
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
      // Crosstalk
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.comboBoxAverageBlankX);
      this.Controls.Add(this.comboBoxAverageBlank);
      this.Controls.Add(this.comboBoxAverageMeas);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Name = "Crosstalk";
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.label4, 0);
      this.Controls.SetChildIndex(this.label6, 0);
      this.Controls.SetChildIndex(this.comboBoxAverageMeas, 0);
      this.Controls.SetChildIndex(this.comboBoxAverageBlank, 0);
      this.Controls.SetChildIndex(this.comboBoxAverageBlankX, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    protected System.Windows.Forms.ComboBox comboBoxAverageBlankX;
    protected System.Windows.Forms.ComboBox comboBoxAverageBlank;
    protected System.Windows.Forms.ComboBox comboBoxAverageMeas;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;

  }
}
