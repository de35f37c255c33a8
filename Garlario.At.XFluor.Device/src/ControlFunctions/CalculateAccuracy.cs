/*
 * Lets the user pick one raw-data item and one accuracy item from the document's other items, plus
 * a show-MOD flag and a target cell. ItemNotification rebuilds both drop-down lists from
 * Data.Items and keeps the current selections by name, following a rename. GetValues writes the
 * choices as a "key:value;" string, and SetValues restores them from a parsed dictionary by item
 * name. The lists must therefore be filled before SetValues can select anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Garlario.At.XFluor.Device.ControlFunctions
{
  /// <summary>
  /// Provides a class implementing the CalculateAccuracy control function
  /// </summary>
  [ControlFunction("Calculate Accuracy")]
  public class CalculateAccuracy : ControlFunctionParent
  {
    /// <summary>
    /// The components
    /// </summary>
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.ComboBox comboBoxRawData;
    private System.Windows.Forms.Label label3;
    protected System.Windows.Forms.ComboBox comboBoxAccuracy;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.CheckBox checkBoxShowMOD;

    /// <summary>
    /// Disposes all used Resources
    /// </summary>
    /// <param name="disposing">flag to control the resource disposing. True to dispose the resources; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Inizializes the UI parts of the class
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculateAccuracy));
      this.comboBoxRawData = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.comboBoxAccuracy = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.checkBoxShowMOD = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // comboBoxRawData
      // 
      this.comboBoxRawData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxRawData.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxRawData, "comboBoxRawData");
      this.comboBoxRawData.Name = "comboBoxRawData";
      this.comboBoxRawData.Sorted = true;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // comboBoxAccuracy
      // 
      this.comboBoxAccuracy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAccuracy.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxAccuracy, "comboBoxAccuracy");
      this.comboBoxAccuracy.Name = "comboBoxAccuracy";
      this.comboBoxAccuracy.Sorted = true;
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // checkBoxShowMOD
      // 
      resources.ApplyResources(this.checkBoxShowMOD, "checkBoxShowMOD");
      this.checkBoxShowMOD.Checked = true;
      this.checkBoxShowMOD.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxShowMOD.Name = "checkBoxShowMOD";
      this.checkBoxShowMOD.UseVisualStyleBackColor = true;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkBoxShowMOD);
      this.Controls.Add(this.comboBoxAccuracy);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.comboBoxRawData);
      this.Controls.Add(this.label3);
      this.Name = "CalculateAccuracy";
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.comboBoxRawData, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.comboBoxAccuracy, 0);
      this.Controls.SetChildIndex(this.checkBoxShowMOD, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Creates a new instnace of the class
    /// </summary>
    public CalculateAccuracy()
    {
      InitializeComponent();
      // These handlers are attached after InitializeComponent, so setting the checkbox to checked
      // in the designer code does not raise ControlChanged.
      comboBoxRawData.TextChanged += ControlChanged;
      comboBoxAccuracy.TextChanged += ControlChanged;
      checkBoxShowMOD.CheckedChanged += ControlChanged;
    }


    /// <summary>
    /// Method to get the combined Data as string
    /// </summary>
    /// <returns>combined Data</returns>
    protected override string GetValues()
    {
      // Example result: "type:CalculateAccuracy; rawdata:R1; accuracy:A1; mod:1; cell:B2".
      return string.Format("type:{0}; rawdata:{1}; accuracy:{2}; mod:{3}; cell:{4}",
                           GetType().Name,
                           comboBoxRawData.Text,
                           comboBoxAccuracy.Text,
                           checkBoxShowMOD.Checked ? "1" : "0",
                           textBoxExcelCell.Text);
    }

    /// <summary>
    /// Method to set the combined Data as string
    /// </summary>
    /// <param name="dict">Dictionary of all parameter keys and their values</param>
    protected override void SetValues(Dictionary<string, string> dict)
    {
      // IndexOf returns -1 for a name that is not listed, which leaves no selection. The
      // dictionary must hold all four keys, or the indexer throws.
      comboBoxRawData.SelectedIndex = comboBoxRawData.Items.IndexOf(dict["rawdata"]);
      comboBoxAccuracy.SelectedIndex = comboBoxAccuracy.Items.IndexOf(dict["accuracy"]);
      checkBoxShowMOD.Checked = dict["mod"] == "1";
      textBoxExcelCell.Text = dict["cell"];
    }

    /// <summary>
    /// Updates the data
    /// </summary>
    public override void UpdateData()
    {
      // Refresh repopulates both lists before the base update. Passing a null item is fine because
      // only Rename mode reads the item.
      ItemNotification(Tools.NotificationMode.Refresh, null);
      base.UpdateData();
    }

    /// <summary>
    /// Notifies the ControlFunction that an item was changed on the UI
    /// </summary>
    /// <param name="mode">The mode of the notification</param>
    /// <param name="item">the item to notify the controlfunction about</param>
    public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
    {
      // Clearing and reselecting the lists raises TextChanged events, and Busy makes any nested
      // call return at once.
      if (Busy)
        return;
      Busy = true;
      string preSelctOC = comboBoxRawData.Text;
      string preSelctBlank = comboBoxAccuracy.Text;
      // A selection that matches the old name moves to the new name, so it survives the rebuild.
      if (mode == Tools.NotificationMode.Rename)
      {
        if (preSelctOC == item.OldName)
          preSelctOC = item.Name;
        if (preSelctBlank == item.OldName)
          preSelctBlank = item.Name;
      }
      comboBoxRawData.Items.Clear();
      comboBoxAccuracy.Items.Clear();
      Dictionary<string, string> dic;
      foreach (DocumentManagement.KeyValue kv in Data.Items)
      {
        // Skips this function's own entry, so it cannot list itself.
        if (kv.Name == Name)
          continue;
        dic = GetParameter(kv.Value);
        // The raw-data match is a case-insensitive substring test, so "ReadRawData" qualifies. The
        // accuracy list needs the exact type "Accuracy".
        if (dic["type"].ToUpper().Contains("RAWDATA"))
          comboBoxRawData.Items.Add(kv.Name);
        if (dic["type"] == "Accuracy")
          comboBoxAccuracy.Items.Add(kv.Name);
      }

      // Restores the earlier selection by name. If that item no longer exists, IndexOf gives -1
      // and the box stays empty.
      comboBoxRawData.SelectedIndex = comboBoxRawData.Items.IndexOf(preSelctOC);
      comboBoxAccuracy.SelectedIndex = comboBoxAccuracy.Items.IndexOf(preSelctBlank);
      Busy = false;
    } 
  }
}
