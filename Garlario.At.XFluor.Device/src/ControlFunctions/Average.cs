/*
 * Edits the settings for an average: an absolute flag and optional outlier correction with a
 * maximum outlier count, an outlier cell and upper and lower limits. Every edit to the check boxes
 * and outlier text boxes is routed to ControlChanged. GetInternalValues turns the controls into a
 * "key:value; ..." string, and SetValues reads a parsed dictionary back into them after the base
 * class has filled its own fields. Outlier keys are written and read only while outlier correction
 * is checked, and the outlier group box is enabled or disabled to match that check box.
 */
using System.Collections.Generic;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
	/// <summary>
	/// This control function calculates an average of data and stores the result.
	/// </summary>
  [ControlFunction]
  public partial class Average : PlateRangeControl
  {
    public Average()
    {

      // The child controls are created here, so the handlers can only be attached after this call.
      InitializeComponent();
      checkBoxAbsolute.CheckedChanged += new System.EventHandler(this.ControlChanged);
      checkBoxOutlierCorrection.CheckedChanged += new System.EventHandler(this.ControlChanged);
      textBoxExcelCellOutlier.TextChanged += new System.EventHandler(this.ControlChanged);
      textBoxLowerLimit.TextChanged += new System.EventHandler(this.ControlChanged);
      textBoxMaxOutlier.TextChanged += new System.EventHandler(this.ControlChanged);
      textBoxUpperLimit.TextChanged += new System.EventHandler(this.ControlChanged);


    }

    protected override string GetInternalValues()
    {
      string strUpper = "";
      string strLower = "";

      // Replace , by . to make floating point number calculation 
      strUpper = textBoxUpperLimit.Text.Replace(',', '.');
      // Only the two limits get their commas replaced; maxOutlier and cellOutlier are written
      // exactly as typed.
      strLower = textBoxLowerLimit.Text.Replace(',', '.');
      // Each time values are gathered, the group box is also enabled or disabled to match the
      // check box.
      EnableOutlierSettings(checkBoxOutlierCorrection.Checked);

      if (checkBoxOutlierCorrection.Checked == true)
      {
        // outlierEnable is always 1 in this branch. For example, absolute checked, max 2, cell B5,
        // upper "1,5" and lower "0.5" give "absolute:1; outlierEnable:1; maxOutlier:2;
        // cellOutlier:B5; upperLimit:1.5; lowerLimit:0.5".
        return string.Format("absolute:{0}; outlierEnable:{1}; maxOutlier:{2}; cellOutlier:{3}; upperLimit:{4}; lowerLimit:{5}", checkBoxAbsolute.Checked ? "1" : "0", checkBoxOutlierCorrection.Checked ? "1" : "0", textBoxMaxOutlier.Text, textBoxExcelCellOutlier.Text, strUpper, strLower);
      }
      else
      {
        // Any outlier text still in the boxes is left out of the string.
        return string.Format("absolute:{0}", checkBoxAbsolute.Checked ? "1" : "0");
      }

    }

    private void EnableOutlierSettings(bool enable)
    {
      groupBoxOutlierSettings.Enabled = enable;
    }

    protected override void SetValues(Dictionary<string, string> dict)
    {
      base.SetValues(dict);
      string val = "0";
      // TryGetValue sets val to null when the key is missing, so the "0" preset is lost and a
      // missing key leaves the box unchecked because null is not "1".
      dict.TryGetValue("absolute", out val);
      checkBoxAbsolute.Checked = (val == "1") ? true : false;
      val = "0";
      dict.TryGetValue("outlierEnable", out val);
      checkBoxOutlierCorrection.Checked = (val == "1") ? true : false;
      if (checkBoxOutlierCorrection.Checked == true)
      {
        this.groupBoxOutlierSettings.Enabled = true; 
        // Missing keys fall back to maxOutlier 0 and to 1 for both limits; a missing cellOutlier
        // gives null.
        if (!dict.TryGetValue("maxOutlier", out val)) { val = "0"; }
        textBoxMaxOutlier.Text = val;
        val = "";
        dict.TryGetValue("cellOutlier", out val);
        textBoxExcelCellOutlier.Text = val;
        if (!dict.TryGetValue("upperLimit", out val)) { val = "1"; }
        textBoxUpperLimit.Text = val;
        if (!dict.TryGetValue("lowerLimit", out val)) { val = "1"; }
        textBoxLowerLimit.Text = val;
      }
      else
      {
        // The outlier boxes are emptied so that no old values remain once correction is switched
        // off.
        this.groupBoxOutlierSettings.Enabled = false;
        textBoxExcelCellOutlier.Text = "";
        textBoxLowerLimit.Text = "";
        textBoxMaxOutlier.Text = "";
        textBoxUpperLimit.Text = "";
      }
    }
  }
}
