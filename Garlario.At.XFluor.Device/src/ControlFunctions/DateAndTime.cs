using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
  /// <summary>
  /// Control to set the values to save a Time or/and Date to an Excelsheet.
  /// </summary>
  [ControlFunction("Date & Time")]
  public class DateAndTime : ControlFunctionParent
  {
    private System.ComponentModel.IContainer components;
    private Label label2;
    private ComboBox comboBoxTimeDate;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateAndTime));
      this.label2 = new System.Windows.Forms.Label();
      this.comboBoxTimeDate = new System.Windows.Forms.ComboBox();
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
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // comboBoxTimeDate
      // 
      this.comboBoxTimeDate.FormattingEnabled = true;
      this.comboBoxTimeDate.Items.AddRange(new object[] {
            resources.GetString("comboBoxTimeDate.Items"),
            resources.GetString("comboBoxTimeDate.Items1"),
            resources.GetString("comboBoxTimeDate.Items2")});
      resources.ApplyResources(this.comboBoxTimeDate, "comboBoxTimeDate");
      this.comboBoxTimeDate.Name = "comboBoxTimeDate";
      // 
      // DateAndTime
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.comboBoxTimeDate);
      this.Controls.Add(this.label2);
      this.Name = "DateAndTime";
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.comboBoxTimeDate, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DateAndTime" /> class.
    /// </summary>
    public DateAndTime()
    {
      InitializeComponent();
      // Edits in the combo box are reported through ControlChanged.
      this.comboBoxTimeDate.TextChanged += new EventHandler(ControlChanged);
      comboBoxTimeDate.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);  
    }


    /// <summary>
    /// Gets the parameter values.
    /// </summary>
    /// <returns>
    /// A string that can be put into the parameter column of the <see cref="KeyValue" />.
    /// </returns>
    protected override string GetValues()
    {
      // Must match the ';'-separated name:value format parsed by
      // SpecificationItemStripe.GetParameter. A ';' typed into either field would split the value.
      return string.Format("type:DateAndTime; value:{0}; cell:{1}", 
        comboBoxTimeDate.Text, 
        this.textBoxExcelCell.Text);
    }

    /// <summary>
    /// Sets the parameter values.
    /// </summary>
    /// <param name="dict">Dictionary with the values.</param>
    protected override void SetValues(Dictionary<string, string> dict)
    {
      // The dictionary must contain "value" and "cell", or a KeyNotFoundException is thrown. Free
      // text is accepted, not just the listed items.
      this.comboBoxTimeDate.Text = dict["value"];
      this.textBoxExcelCell.Text = dict["cell"];
    }
  }
}
