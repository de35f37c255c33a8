/*
 * Hosts one editable parameter of a specification item and keeps its text form in step with that
 * item's stored value. The Parameter getter encodes whatever GetValues returns, while the setter
 * decodes a "key:value;key:value" string and hands the resulting dictionary to SetValues. Edits in
 * the Excel-cell box raise ControlChanged, which calls UpdateData. UpdateData writes Parameter
 * into the item whose key equals this control's Name. The Busy counter stops that write-back while
 * values are being loaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using CommonXmlEncoding = Garlario.At.Common.Xml.Encoding;

namespace Garlario.At.XFluor.Device.ControlFunctions {
  public class ControlFunctionParent : UserControl {
		#region Designer Code

    private System.ComponentModel.IContainer components;
    protected Label label1;
    protected TextBox textBoxExcelCell;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlFunctionParent));
      this.label1 = new System.Windows.Forms.Label();
      this.textBoxExcelCell = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // textBoxExcelCell
      // 
      this.textBoxExcelCell.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
      resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
      this.textBoxExcelCell.Name = "textBoxExcelCell";
      this.textBoxExcelCell.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Tools.AlphaNumeric_KeyPressed);
      this.textBoxExcelCell.TextChanged += new System.EventHandler(ControlChanged);
      // 
      // ControlFunctionParent
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.textBoxExcelCell);
      this.Name = "ControlFunctionParent";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
		#endregion

    private SpecificationItemData m_oData;

    public ControlFunctionParent() {
      InitializeComponent();
    }

    public SpecificationItemData Data {
      get { return m_oData; }
      set { m_oData = value; }
    }

    /// <summary>
    /// Busy is a counter rather than a flag, so nested true/false pairs only clear it once the
    /// outermost pair has ended.
    /// </summary>
    private int m_iBussy = 0;
    public bool Busy {
      get { return m_iBussy > 0; }
      set {
        if (value) {
          m_iBussy++;
        }
        else {
          m_iBussy--;
        }
      }
    }

    public string Parameter {
      get { return CommonXmlEncoding.Encode(GetValues()); }
      // Busy is raised around SetValues so that the TextChanged events it causes reach UpdateData
      // and return early, instead of writing half-loaded values back into Data.
      set {
        Busy = true;
        try {
          SetValues(GetParameter(value));
        }
        catch (Exception ex) {
          string msg = ex.Message + "\n" + value;
          MessageBox.Show(this, msg, GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        Busy = false;
      }
    }

    /// <summary>
    /// Splits each segment at its first colon only, so "Cell: A1; Mode" gives
    /// {"Cell":"A1","Mode":""}. A segment with no colon, or one starting with a colon, becomes a
    /// key with an empty value. Dictionary.Add throws on a repeated key, for example two trailing
    /// empty segments in "a;;". The Parameter setter then shows that exception as a warning.
    /// </summary>
    protected Dictionary<string, string> GetParameter(string param) {
      Dictionary<string, string> result = new Dictionary<string, string>();
      string[] sValues = CommonXmlEncoding.Decode(param).Split(';');
      for (int i = 0; i < sValues.Length; i++) {
        string sKey;
        string sValue;
        int idx = sValues[i].IndexOf(':');
        if (idx > 0) {
          sKey = sValues[i].Substring(0, idx);
          sValue = sValues[i].Substring(idx + 1);
        }
        else {
          sKey = sValues[i];
          sValue = "";
        }
        result.Add(sKey.Trim(), sValue.Trim());
      }
      return result;
    }

    protected virtual string GetValues() {
      return "";
    }

    protected virtual void SetValues(Dictionary<string, string> dict) {
    }

    protected virtual void ControlChanged(object objSender, EventArgs evt) {
      UpdateData();
    }

    /// <summary>
    /// Replaces every ';' with ',' so user text cannot split the encoded parameter into extra
    /// segments, for example "a;b" becomes "a,b".
    /// </summary>
    protected string CheckString(string text) {
      StringBuilder res = new StringBuilder();
      for (int i = 0; i < text.Length; i++) {
        char c = text[i];
        if (c == ';') {
          res.Append(",");
        }
        else {
          res.Append(text[i]);
        }
      }
      return res.ToString();
    }

    public virtual void InitializeData() {
    }

    /// <summary>
    /// Resolves the stored item by this control's Name. It writes the value and calls StripeChanged
    /// only when the encoded text actually differs, so an unchanged edit raises no change
    /// notification.
    /// </summary>
    public virtual void UpdateData() {
      if (Busy) {
        return;
      }
      Garlario.At.DocumentManagement.KeyValue item = Data.FindItem(Name);
      string sParam = Parameter;
      if (item.Value != sParam) {
        item.Value = sParam;
        Data.StripeChanged();
      }
    }

    public virtual void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item) {
    }
  }
}
