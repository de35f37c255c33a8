/*
 * Modal dialog that asks for a name and a control-function type, and returns them as a
 * Tools.ControlFunctionItem. The combo box is filled from Tools.GetControlFunctions and
 * owner-drawn so that each entry shows its Title. The name box accepts letters, digits, underscore
 * and backspace. OK only closes the dialog once both inputs are present.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Garlario.At.XFluor.Device.ControlFunctions;

namespace Garlario.At.XFluor.Device {
  #region FormInsertFunction

  public class FormInsertFunction : Form {
    private System.ComponentModel.IContainer components;
    private ComboBox comboBoxFunction;
    private Label label1;
    private GroupBox groupBox1;
    private Button buttonOK;
    private Button buttonCancel;
    private TextBox textBoxName;
    private Label label2;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormInsertFunction));
      this.comboBoxFunction = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // comboBoxFunction
      // 
      this.comboBoxFunction.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.comboBoxFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxFunction.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxFunction, "comboBoxFunction");
      this.comboBoxFunction.Name = "comboBoxFunction";
      this.comboBoxFunction.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxFunction_DrawItem);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.textBoxName);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.comboBoxFunction);
      this.groupBox1.Controls.Add(this.label1);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      this.textBoxName.Tag = "1";
      this.textBoxName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxName_KeyPress);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      // 
      // FormInsertFunction
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.ControlBox = false;
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "FormInsertFunction";
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Returns null when the dialog is cancelled. On OK it copies the name and the selected
    /// attribute out of the controls before they are disposed.
    /// </summary>
    public static Tools.ControlFunctionItem Execute(Form oForm) {
      Tools.ControlFunctionItem result = null;
      FormInsertFunction oDialog = new FormInsertFunction();
      if (oDialog.ShowDialog(oForm) == DialogResult.OK) {
        result = new Tools.ControlFunctionItem();
        result.Name = oDialog.textBoxName.Text;
        result.Function = oDialog.comboBoxFunction.SelectedItem as ControlFunctionAttribute;
      }
      oDialog.Dispose();
      oDialog = null;
      return result;
    }

    public FormInsertFunction() {
      InitializeComponent();
      ControlFunctionAttribute[] functions = Tools.GetControlFunctions();
      for (int i = 0; i < functions.Length; i++) {
        this.comboBoxFunction.Items.Add(functions[i]);
      }
    }

    private void textBoxName_KeyPress(object sender, KeyPressEventArgs e) {
      // The KeyChar is cleared and the event marked handled so the rejected keystroke is dropped.
      // Backspace stays allowed so that editing still works.
      if (!char.IsLetterOrDigit(e.KeyChar) && ("_\b" .IndexOf(e.KeyChar) == -1)) {
        e.KeyChar = '\0';
        e.Handled = true;
      }
    }

    /// <summary>
    /// Paints the background in the highlight colour when the entry is selected. The text uses the
    /// highlight colour when the entry is focused or selected.
    /// </summary>
    private void comboBoxFunction_DrawItem(object sender, DrawItemEventArgs e) {
      ComboBox cbo = sender as ComboBox;
      SolidBrush brush = new SolidBrush(Color.Empty);
      //draw background
      if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
        brush.Color = SystemColors.Highlight;
      }
      else {
        brush.Color = cbo.BackColor;
      }
      e.Graphics.FillRectangle(brush, e.Bounds);
      // draw title
      if (e.Index >= 0) {
        ControlFunctionAttribute item = cbo.Items[e.Index] as ControlFunctionAttribute;
        if (
          ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
          || ((e.State & DrawItemState.Selected) == DrawItemState.Selected)) {
          brush.Color = SystemColors.HighlightText;
        }
        else {
          brush.Color = cbo.ForeColor;
        }
        e.Graphics.DrawString(item.Title, cbo.Font, brush, e.Bounds);
      }
      brush.Dispose();
    }

    /// <summary>
    /// buttonOK has no DialogResult of its own, so Enter (AcceptButton) also runs this validation.
    /// Setting DialogResult to OK is what ends ShowDialog with OK.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e) {
      if (string.IsNullOrEmpty(textBoxName.Text)) {
        MessageBox.Show(this, Garlario.At.XFluor.Device.Properties.Resources.ERR_InvalidName, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        textBoxName.Focus();
        return;
      }
      if (comboBoxFunction.SelectedIndex == -1) {
        MessageBox.Show(this, Garlario.At.XFluor.Device.Properties.Resources.ERR_InvalidFunction, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        comboBoxFunction.Focus();
        return;
      }
      DialogResult = DialogResult.OK;
    }
  }

  #endregion
}
