namespace Garlario.At.XFluor.Device.ControlFunctions
{
	partial class Uniformity
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Uniformity));
            this.comboBoxStdDevMeas = new System.Windows.Forms.ComboBox();
            this.comboBoxAverageMeas = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            // 
            // textBoxExcelCell
            // 
            resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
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
            // Uniformity
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxStdDevMeas);
            this.Controls.Add(this.comboBoxAverageMeas);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Name = "Uniformity";
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.comboBoxAverageMeas, 0);
            this.Controls.SetChildIndex(this.comboBoxStdDevMeas, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		protected System.Windows.Forms.ComboBox comboBoxStdDevMeas;
		protected System.Windows.Forms.ComboBox comboBoxAverageMeas;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
	}
}
