using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device {
    partial class FormDilutionSeries {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDilutionSeries));
            this.footerPanelGarlario = new Garlario.At.Common.Controls.FooterPanel();
            this.dataGridViewChannels = new System.Windows.Forms.DataGridView();
            this.radioButtonRowwise = new System.Windows.Forms.RadioButton();
            this.radioButtonColumnwise = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewChannels)).BeginInit();
            this.SuspendLayout();
            // 
            // footerPanelGarlario
            // 
            this.footerPanelGarlario.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.footerPanelGarlario, "footerPanelGarlario");
            this.footerPanelGarlario.Name = "footerPanelGarlario";
            this.footerPanelGarlario.SizeCancelButton = new System.Drawing.Size(75, 23);
            this.footerPanelGarlario.SizeOKButton = new System.Drawing.Size(75, 23);
            this.footerPanelGarlario.CancelButton += new Garlario.At.Common.Controls.CancelButtonEventHandler(this.footerPanelGarlario_CancelButton);
            this.footerPanelGarlario.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.footerPanelGarlario_OKButton);
            // 
            // dataGridViewChannels
            // 
            this.dataGridViewChannels.AllowUserToAddRows = false;
            this.dataGridViewChannels.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dataGridViewChannels, "dataGridViewChannels");
            this.dataGridViewChannels.MultiSelect = false;
            this.dataGridViewChannels.Name = "dataGridViewChannels";
            this.dataGridViewChannels.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewChannels_CellValueChanged);
            this.dataGridViewChannels.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewChannels_CellEnter);
            // 
            // radioButtonRowwise
            // 
            resources.ApplyResources(this.radioButtonRowwise, "radioButtonRowwise");
            this.radioButtonRowwise.Checked = true;
            this.radioButtonRowwise.Name = "radioButtonRowwise";
            this.radioButtonRowwise.TabStop = true;
            this.radioButtonRowwise.CheckedChanged += new System.EventHandler(this.radioButtonRowwise_CheckedChanged);
            // 
            // radioButtonColumnwise
            // 
            resources.ApplyResources(this.radioButtonColumnwise, "radioButtonColumnwise");
            this.radioButtonColumnwise.Name = "radioButtonColumnwise";
            // 
            // FormDilutionSeries
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radioButtonColumnwise);
            this.Controls.Add(this.radioButtonRowwise);
            this.Controls.Add(this.dataGridViewChannels);
            this.Controls.Add(this.footerPanelGarlario);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDilutionSeries";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.FormDilutionSeries_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewChannels)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Garlario.At.Common.Controls.FooterPanel footerPanelGarlario;
        private System.Windows.Forms.RadioButton radioButtonRowwise;
        private System.Windows.Forms.RadioButton radioButtonColumnwise;
        private System.Windows.Forms.DataGridView dataGridViewChannels;
    }
}
