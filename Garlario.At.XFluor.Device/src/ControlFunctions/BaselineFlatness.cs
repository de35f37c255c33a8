/*
 * Provides the property page for a baseline flatness control function, where the user picks one
 * Average function, one StdDev function and an Excel cell. GetValues writes these picks as a
 * tag:value string, and SetValues reads them back by the same tags. ItemNotification rebuilds both
 * drop-down lists from the other items in Data, keeping the current picks, even across a rename.
 * The Busy flag stops this rebuild from running again while it is already under way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
  /// <summary>
  /// Control function for the baseline flatness, based on an average and a standard deviation function.
  /// </summary>
  [ControlFunction("Baseline Flatness")]
  public class BaselineFlatness : ControlFunctionParent
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public BaselineFlatness()
    {
      InitializeComponent();
      // The handlers are attached after InitializeComponent, because the combo boxes do not exist
      // before it runs.
      comboBoxAverageMeas.TextChanged += ControlChanged;
      comboBoxStdDevMeas.TextChanged += ControlChanged;
    }

    /// <summary>
    /// Create paramenter string.
    /// </summary>
    /// <returns>Returns a string of tag:value pairs with all function parameters.</returns>
    protected override string GetValues()
    {
      return string.Format("type:{0}; meanF:{1}; stddevF:{2}; cell:{3}", GetType().Name, comboBoxAverageMeas.Text,
                          comboBoxStdDevMeas.Text, textBoxExcelCell.Text);
    }

    /// <summary>
    /// Set values into the property page, if a function is selected. 
    /// </summary>
    /// <param name="dict">Dictionary with param ID and value.</param>
    protected override void SetValues(Dictionary<string, string> dict)
    {
      // If a stored name is not in the list, IndexOf returns -1, which leaves the combo box with
      // no selection.
      comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(dict["meanF"]);
      comboBoxStdDevMeas.SelectedIndex = comboBoxStdDevMeas.Items.IndexOf(dict["stddevF"]);
      textBoxExcelCell.Text = dict["cell"];
    }

    /// <summary>
    /// Update data.
    /// </summary>
    public override void UpdateData()
    {
      // The lists are refreshed before the base update. Passing a null item is fine, because item
      // is only read in Rename mode.
      ItemNotification(Tools.NotificationMode.Refresh, null);
      base.UpdateData();
    }

    /// <summary>
    /// Called when the tree changes.
    /// </summary>
    /// <param name="mode">Notification mode.</param>
    /// <param name="item">Selected tree item.</param>
    public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
    {
      if (Busy)
        return;

      Busy = true;
      // The current picks are saved here, because clearing the items below resets each combo box's
      // Text.
      string meanF = comboBoxAverageMeas.Text;
      string stdDevF = comboBoxStdDevMeas.Text;
      if (mode == Tools.NotificationMode.Rename)
      {
        // For example, if "Avg1" is selected and renamed to "AvgA", OldName matches, so "AvgA" is
        // selected again after the rebuild.
        if (meanF == item.OldName)
          meanF = item.Name;

        if (stdDevF == item.OldName)
          stdDevF = item.Name;
      }

      comboBoxAverageMeas.Items.Clear();
      comboBoxStdDevMeas.Items.Clear();
      foreach (DocumentManagement.KeyValue val in Data.Items)
      {
        // The function's own entry is skipped, so it is never offered as its own input.
        if (val.Name != Name)
        {
          Dictionary<string, string> par = GetParameter(val.Value);
          if (par["type"] == "Average")
            comboBoxAverageMeas.Items.Add(val.Name);

          if (par["type"] == "StdDev")
            comboBoxStdDevMeas.Items.Add(val.Name);
        }
      }
      comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(meanF);
      comboBoxStdDevMeas.SelectedIndex = comboBoxStdDevMeas.Items.IndexOf(stdDevF);
      Busy = false;
    }

    /// <summary>
    /// Dispose all controls.
    /// </summary>
    /// <param name="disposing">True to release managed resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaselineFlatness));
      this.comboBoxStdDevMeas = new System.Windows.Forms.ComboBox();
      this.comboBoxAverageMeas = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // comboBoxStdDevMeas
      // 
      this.comboBoxStdDevMeas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxStdDevMeas.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxStdDevMeas, "comboBoxStdDevMeas");
      this.comboBoxStdDevMeas.Name = "comboBoxStdDevMeas";
      this.comboBoxStdDevMeas.Sorted = true;
      // 
      // comboBoxAverageMeas
      // 
      this.comboBoxAverageMeas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAverageMeas.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxAverageMeas, "comboBoxAverageMeas");
      this.comboBoxAverageMeas.Name = "comboBoxAverageMeas";
      this.comboBoxAverageMeas.Sorted = true;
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
      // BaselineFlatness
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.comboBoxStdDevMeas);
      this.Controls.Add(this.comboBoxAverageMeas);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Name = "BaselineFlatness";
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.label4, 0);
      this.Controls.SetChildIndex(this.comboBoxAverageMeas, 0);
      this.Controls.SetChildIndex(this.comboBoxStdDevMeas, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    
    #region --- private section ---

    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Uses the DropDownList style, so its Text can only be one of the listed StdDev names or
    /// empty.
    /// </summary>
    protected ComboBox comboBoxStdDevMeas;
    protected ComboBox comboBoxAverageMeas;
    private Label label4;
    private Label label3;

    #endregion
  }
}
