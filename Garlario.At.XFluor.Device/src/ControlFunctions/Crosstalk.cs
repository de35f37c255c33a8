/*
 * Lets the user pick three Average items by name, for the measurement, the blank and the blank X,
 * and stores them together with an Excel cell. ItemNotification rebuilds all three drop-down lists
 * from the entries in Data whose parameters have type "Average". It leaves out the entry named
 * like this control, and then reselects the earlier choices, following a rename if there was one.
 * UpdateData refreshes the lists before running the base update.
 */
using System.Collections.Generic;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
  [ControlFunction]
  public partial class Crosstalk : ControlFunctionParent
  {
    public Crosstalk()
    {
      InitializeComponent();
      comboBoxAverageMeas.TextChanged += new System.EventHandler(this.ControlChanged);
      comboBoxAverageBlank.TextChanged += new System.EventHandler(this.ControlChanged);
      comboBoxAverageBlankX.TextChanged += new System.EventHandler(this.ControlChanged);
    }

    protected override string GetValues()
    {
      // For example, "type:Crosstalk; meanF:AvgA; meanB:AvgB; meanBx:AvgC; cell:D4".
      return string.Format("type:{0}; meanF:{1}; meanB:{2}; meanBx:{3}; cell:{4}", this.GetType().Name, comboBoxAverageMeas.Text, comboBoxAverageBlank.Text, comboBoxAverageBlankX.Text, textBoxExcelCell.Text);
    }

    protected override void SetValues(Dictionary<string, string> dict)
    {
      // The dictionary indexer throws if a key is absent. A name that is not in the list gives
      // index -1, which clears the selection.
      comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(dict["meanF"]);
      comboBoxAverageBlank.SelectedIndex = comboBoxAverageBlank.Items.IndexOf(dict["meanB"]);
      comboBoxAverageBlankX.SelectedIndex = comboBoxAverageBlankX.Items.IndexOf(dict["meanBx"]);
      textBoxExcelCell.Text = dict["cell"];
    }

    public override void UpdateData()
    {
      ItemNotification(Tools.NotificationMode.Refresh, null);
      base.UpdateData();
    }

    public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
    {
      // Busy stops a nested call from rebuilding the lists while a rebuild is already under way.
      if (Busy) { return; }
      Busy = true;
      // The current choices are read first because clearing the items empties the combo boxes'
      // text.
      string name = comboBoxAverageMeas.Text;
      string bg = comboBoxAverageBlank.Text;
      string bgx = comboBoxAverageBlankX.Text;
      if (mode == Tools.NotificationMode.Rename)
      {
        // For example, after renaming "Avg1" to "AvgA", a box showing Avg1 reselects AvgA once the
        // lists are rebuilt.
        if (name == item.OldName) { name = item.Name; }
        if (bg == item.OldName) { bg = item.Name; }
        if (bgx == item.OldName) { bgx = item.Name; }
      }
      comboBoxAverageMeas.Items.Clear();
      comboBoxAverageBlank.Items.Clear();
      comboBoxAverageBlankX.Items.Clear();
      foreach (DocumentManagement.KeyValue kv in this.Data.Items)
      {
        if (kv.Name != this.Name)
        {
          Dictionary<string, string> dict = GetParameter(kv.Value);
          // Throws if an entry's parameters have no "type" key.
          if (dict["type"] == "Average")
          {
            comboBoxAverageMeas.Items.Add(kv.Name);
            comboBoxAverageBlank.Items.Add(kv.Name);
            comboBoxAverageBlankX.Items.Add(kv.Name);
          }
        }
      }
      // A name that is no longer in the list, such as a deleted item, gives -1 and leaves that box
      // empty.
      comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(name);
      comboBoxAverageBlank.SelectedIndex = comboBoxAverageBlank.Items.IndexOf(bg);
      comboBoxAverageBlankX.SelectedIndex = comboBoxAverageBlankX.Items.IndexOf(bgx);
      Busy = false;
    }

  }
}
