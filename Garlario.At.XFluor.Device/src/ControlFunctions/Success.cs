/*
 * Adds data and range text boxes to the comparison set up in CompareRange. It writes them into the
 * stored string and reads them back from the dictionary. Renamed items are replaced inside both
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
  [ControlFunction]
  public partial class Success : CompareRange
  {
    public Success()
    {
      InitializeComponent();
      // Keystrokes in both boxes pass through the shared Tools key filter, and text edits go to
      // the same handler as the inherited selections.
      textBoxData.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);
      textBoxData.TextChanged += new EventHandler(this.SelectedIndexChanged);
      textBoxRange.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);
      textBoxRange.TextChanged += new EventHandler(this.SelectedIndexChanged);
    }

    protected override string GetFormatedValues(string compare)
    {
      return string.Format("type:{0}; compare:{1}; data:{2}; range:{3}; true:{4}; false:{5}; cell:{6}", GetType().Name, compare, textBoxData.Text, textBoxRange.Text, textBoxTrue.Text, textBoxFalse.Text, textBoxExcelCell.Text);
    }

    protected override void SetValues(Dictionary<string, string> dict)
    {
      // The base fills the inherited fields first; the indexer throws if "data" or "range" is
      // missing.
      base.SetValues(dict);
      textBoxData.Text = dict["data"];
      textBoxRange.Text = dict["range"];
    }

    public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
    {
      // The base handles the notification before this method's Busy check, so the base still runs
      // even when this method returns early.
      base.ItemNotification(mode, item);
      if (Busy) { return; }
      Busy = true;
      if (mode == Tools.NotificationMode.Rename)
      {
        // Only whole names are replaced, so renaming "A1" to "B1" leaves "A10" as it is.
        string pattern = @"(?<!\w)" + Regex.Escape(item.OldName) + @"(?!\w)";
        // Regex.Escape makes characters such as dots in the old name match literally. The
        // evaluator inserts the new name as it is, so a "$" in it is not read as a substitution.
        textBoxData.Text = Regex.Replace(textBoxData.Text, pattern, m => item.Name);
        textBoxRange.Text = Regex.Replace(textBoxRange.Text, pattern, m => item.Name);
      }
      Busy = false;
    }
  }
}
