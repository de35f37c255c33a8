/*
 * Edit panel for the two injectors of an injection stripe, built in code with one row per
 * injector. InitializeData copies the values of an InjectionBaseData into the controls.
 * ControlChanged writes every control back whenever one changes, then refreshes the enabled states
 * and the summary in Parameter. These methods reach the values through Injector and leave the data
 * alone when Data is not an InjectionBaseData.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// Panel of an injection stripe: per injector (A, B) whether it is used, its volume and its speed.
  /// Laid out in code.
  /// </summary>
  public class InjectionStripe : StripesBar
  {
    /// <summary>
    /// In each of the three arrays, index 0 is injector A and index 1 is injector B.
    /// </summary>
    private CheckBox[] m_oUsed = new CheckBox[2];
    private NumericUpDown[] m_oVolume = new NumericUpDown[2];
    private NumericUpDown[] m_oSpeed = new NumericUpDown[2];

    public InjectionStripe()
    {
      SuspendLayout();
      string[] names = { Resources.InjectorA, Resources.InjectorB };
      for (int i = 0; i < 2; i++)
      {
        // Rows are 30 pixels apart. With header height H, row 0 sits at H+4 and row 1 at H+34,
        // ending at H+58, inside the height H+66 set below.
        int y = HeaderHeight + 4 + i * 30;
        m_oUsed[i] = new CheckBox();
        m_oUsed[i].Text = names[i];
        m_oUsed[i].SetBounds(8, y, 100, 24);
        m_oUsed[i].BackColor = Color.Transparent;
        m_oUsed[i].CheckedChanged += new EventHandler(ControlChanged);
        // The volume box spans x 222 to 292 and the speed label starts at 300, so the controls in
        // a row do not overlap within the 500-pixel width.
        m_oVolume[i] = NewValueBox(110, y, Resources.Volume + " [" + Resources.Unit_ul + "]");
        m_oSpeed[i] = NewValueBox(300, y, Resources.Speed + " [" + Resources.Unit_ul_sec + "]");
        Controls.Add(m_oUsed[i]);
      }
      Name = "InjectionStripe";
      Size = new Size(500, HeaderHeight + 66);
      ResumeLayout(false);
    }

    private NumericUpDown NewValueBox(int x, int y, string strLabel)
    {
      Label label = new Label();
      label.Text = strLabel;
      label.SetBounds(x, y + 3, 110, 20);
      label.BackColor = Color.Transparent;
      NumericUpDown box = new NumericUpDown();
      // Minimum keeps the NumericUpDown default of 0, and InitializeData clamps stored values to
      // this range.
      box.Maximum = 100000;
      box.SetBounds(x + 112, y, 70, 24);
      box.ValueChanged += new EventHandler(ControlChanged);
      Controls.Add(label);
      Controls.Add(box);
      return box;
    }

    private InjectorValues Injector(int i)
    {
      InjectionBaseData objData = Data as InjectionBaseData;
      if (objData == null)
      {
        return null;
      }
      return (i == 0) ? objData.InjectorA : objData.InjectorB;
    }

    public override void InitializeData()
    {
      for (int i = 0; i < 2; i++)
      {
        InjectorValues objInjector = Injector(i);
        if (objInjector != null)
        {
          m_oUsed[i].Checked = objInjector.Used;
          // The value is clamped because assigning a Value outside Minimum..Maximum throws
          // ArgumentOutOfRangeException; 150000 becomes 100000 and -5 becomes 0.
          m_oVolume[i].Value = Math.Min(m_oVolume[i].Maximum, Math.Max(0, (decimal)objInjector.Volume));
          m_oSpeed[i].Value = Math.Min(m_oSpeed[i].Maximum, Math.Max(0, (decimal)objInjector.Speed));
        }
      }
      UpdateControlState();
    }

    public override void UpdateControlState()
    {
      for (int i = 0; i < 2; i++)
      {
        InjectorValues objInjector = Injector(i);
        m_oUsed[i].Enabled = (objInjector != null);
        // The check box stays usable while data exists, but volume and speed are enabled only when
        // the injector is used.
        m_oVolume[i].Enabled = m_oSpeed[i].Enabled = (objInjector != null) && objInjector.Used;
      }
    }

    public override void UpdateParameterString()
    {
      string strParameter = "";
      for (int i = 0; i < 2; i++)
      {
        InjectorValues objInjector = Injector(i);
        if (objInjector != null && objInjector.Used)
        {
          // Only the volume is listed. With both injectors used, the two texts are joined by ", ";
          // with neither used, the summary is empty.
          strParameter += (strParameter.Length > 0 ? ", " : "") + m_oUsed[i].Text + " " + objInjector.Volume.ToString() + " " + Resources.Unit_ul;
        }
      }
      Parameter = strParameter;
    }

    private void ControlChanged(object sender, EventArgs e)
    {
      // This keeps the value assignments made by InitializeData from being written back into the
      // data.
      if (InitData)
      {
        return;
      }
      for (int i = 0; i < 2; i++)
      {
        InjectorValues objInjector = Injector(i);
        if (objInjector != null)
        {
          // Every change writes both injectors from all six controls, not only from the control
          // that raised the event.
          objInjector.Used = m_oUsed[i].Checked;
          objInjector.Volume = (GarlarioDecimal)m_oVolume[i].Value;
          objInjector.Speed = (GarlarioDecimal)m_oSpeed[i].Value;
        }
      }
      UpdateControlState();
      UpdateParameterString();
    }
  }
}
