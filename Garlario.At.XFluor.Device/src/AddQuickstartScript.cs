/*
 * A modal dialog that asks for a name for a new quickstart script and checks it against the names
 * given to the constructor. The OK handler rejects an empty name. If the name with ".mdfx"
 * appended is already in that list, the handler asks before closing. The accepted name is then
 * read through QSScriptName, while Cancel closes with DialogResult.Cancel.
 */
namespace Garlario.At.XFluor.Device {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class AddQuickstartScript : Form {
        private IContainer components;
        private TextBox textBoxAddQSScriptname;
        private Label labelAddQSName;
        private Garlario.At.Common.Controls.FooterPanel footerPanel1;
        /// <summary>
        /// Holds the entries of the collection passed to the constructor. Because the typed name is
        /// compared with ".mdfx" appended, these entries must be file names with that extension.
        /// </summary>
        private readonly ArrayList m_oExistingScripts = new ArrayList();
        private string m_sQSScriptName;

        public AddQuickstartScript(ICollection oQSExistingScripts) {
            this.InitializeComponent();
            // ArrayList.AddRange throws ArgumentNullException when given a null collection.
            this.m_oExistingScripts.AddRange(oQSExistingScripts);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void footerPanel1_CancelButton(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Setting DialogResult is what closes the modal form, so every path that leaves it unset
        /// keeps the dialog open for another try. A name made only of spaces passes the empty
        /// check.
        /// </summary>
        private void footerPanel1_OKButton(object sender, EventArgs e) {
            if (this.textBoxAddQSScriptname.Text.Length == 0) {
                MessageBox.Show("Please enter a Quickstart Scriptname", "Enter Quickstart Scriptname", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification, false);
            } else {
                this.m_sQSScriptName = this.textBoxAddQSScriptname.Text;
                // Contains compares with Equals, so the match is case-sensitive: typing "Scan"
                // matches "Scan.mdfx" but not "scan.mdfx".
                if (this.m_oExistingScripts.Contains(this.m_sQSScriptName + ".mdfx")) {
                    // Answering No leaves DialogResult unchanged and the dialog stays open, yet
                    // m_sQSScriptName already holds the rejected name.
                    if (MessageBox.Show("File " + this.m_sQSScriptName + " already exsists.\nDo you want to replace it?", "Save as", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification, false).Equals(DialogResult.Yes)) {
                        base.DialogResult = DialogResult.OK;
                    }
                } else {
                    base.DialogResult = DialogResult.OK;
                }
            }
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddQuickstartScript));
            this.textBoxAddQSScriptname = new TextBox();
            this.labelAddQSName = new Label();
            this.footerPanel1 = new Garlario.At.Common.Controls.FooterPanel();
            base.SuspendLayout();
            resources.ApplyResources(this.textBoxAddQSScriptname, "textBoxAddQSScriptname");
            this.textBoxAddQSScriptname.Name = "textBoxAddQSScriptname";
            resources.ApplyResources(this.labelAddQSName, "labelAddQSName");
            this.labelAddQSName.Name = "labelAddQSName";
            this.footerPanel1.BackColor = Color.Transparent;
            resources.ApplyResources(this.footerPanel1, "footerPanel1");
            this.footerPanel1.Name = "footerPanel1";
            this.footerPanel1.SizeCancelButton = new Size(0x4b, 0x17);
            this.footerPanel1.SizeOKButton = new Size(0x4b, 0x17);
            this.footerPanel1.CancelButton += new Garlario.At.Common.Controls.CancelButtonEventHandler(this.footerPanel1_CancelButton);
            this.footerPanel1.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.footerPanel1_OKButton);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.footerPanel1);
            base.Controls.Add(this.textBoxAddQSScriptname);
            base.Controls.Add(this.labelAddQSName);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "AddQuickstartScript";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Null until OK is first pressed with a non-empty name; after a later Cancel it may still
        /// hold the last name typed.
        /// </summary>
        public string QSScriptName {
            get {
                return this.m_sQSScriptName;
            }
        }
    }
}
