/*
 * A PlateRangeControl for a standard deviation with optional outlier correction. A check box
 * enables a group holding the maximum outlier count, an output cell for outliers, and upper and
 * lower limits. GetInternalValues writes those settings only while the box is checked. SetValues
 * reads them back and clears the group when correction is off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
	#region StdDev Control

	[ControlFunction("Standard Deviation")]
	public class StdDev : PlateRangeControl
	{
		#region Control Functions

		private System.ComponentModel.IContainer components;
		private CheckBox checkBoxOutlierCorrection;
		private GroupBox groupBoxOutlierSettings;
		private Label label5;
		private TextBox textBoxExcelCellOutlier;
		private TextBox textBoxUpperLimit;
		private TextBox textBoxLowerLimit;
		private Label label4;
		private Label label3;
		private TextBox textBoxMaxOutlier;
		private Label label2;

		#endregion

		#region Clean up any resources being used.

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// This method is necessary to support the Designer.
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StdDev));
            this.checkBoxOutlierCorrection = new System.Windows.Forms.CheckBox();
            this.groupBoxOutlierSettings = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxExcelCellOutlier = new System.Windows.Forms.TextBox();
            this.textBoxUpperLimit = new System.Windows.Forms.TextBox();
            this.textBoxLowerLimit = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxMaxOutlier = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBoxOutlierSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxOutlierCorrection
            // 
            resources.ApplyResources(this.checkBoxOutlierCorrection, "checkBoxOutlierCorrection");
            this.checkBoxOutlierCorrection.Name = "checkBoxOutlierCorrection";
            this.checkBoxOutlierCorrection.UseVisualStyleBackColor = true;
            // 
            // groupBoxOutlierSettings
            // 
            this.groupBoxOutlierSettings.Controls.Add(this.label5);
            this.groupBoxOutlierSettings.Controls.Add(this.textBoxExcelCellOutlier);
            this.groupBoxOutlierSettings.Controls.Add(this.textBoxUpperLimit);
            this.groupBoxOutlierSettings.Controls.Add(this.textBoxLowerLimit);
            this.groupBoxOutlierSettings.Controls.Add(this.label4);
            this.groupBoxOutlierSettings.Controls.Add(this.label3);
            this.groupBoxOutlierSettings.Controls.Add(this.textBoxMaxOutlier);
            this.groupBoxOutlierSettings.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBoxOutlierSettings, "groupBoxOutlierSettings");
            this.groupBoxOutlierSettings.Name = "groupBoxOutlierSettings";
            this.groupBoxOutlierSettings.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBoxExcelCellOutlier
            // 
            resources.ApplyResources(this.textBoxExcelCellOutlier, "textBoxExcelCellOutlier");
            this.textBoxExcelCellOutlier.Name = "textBoxExcelCellOutlier";
            // 
            // textBoxUpperLimit
            // 
            resources.ApplyResources(this.textBoxUpperLimit, "textBoxUpperLimit");
            this.textBoxUpperLimit.Name = "textBoxUpperLimit";
            // 
            // textBoxLowerLimit
            // 
            resources.ApplyResources(this.textBoxLowerLimit, "textBoxLowerLimit");
            this.textBoxLowerLimit.Name = "textBoxLowerLimit";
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
            // textBoxMaxOutlier
            // 
            resources.ApplyResources(this.textBoxMaxOutlier, "textBoxMaxOutlier");
            this.textBoxMaxOutlier.Name = "textBoxMaxOutlier";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // StdDev
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxOutlierCorrection);
            this.Controls.Add(this.groupBoxOutlierSettings);
            this.Controls.SetChildIndex(this.plateView1, 0);
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.groupBoxOutlierSettings, 0);
            this.Controls.SetChildIndex(this.checkBoxOutlierCorrection, 0);
            this.Name = "StdDev";
            this.groupBoxOutlierSettings.ResumeLayout(false);
            this.groupBoxOutlierSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		#endregion	
	
		public StdDev()
		{
			InitializeComponent();
			// Every outlier input reports through ControlChanged.
			checkBoxOutlierCorrection.CheckedChanged += new EventHandler(ControlChanged);
			textBoxExcelCellOutlier.TextChanged += new EventHandler(ControlChanged);
			textBoxLowerLimit.TextChanged += new EventHandler(ControlChanged);
			textBoxMaxOutlier.TextChanged += new EventHandler(ControlChanged);
			textBoxUpperLimit.TextChanged += new EventHandler(ControlChanged);
		}

		private void EnableOutlierSettings(bool enable)
		{
			groupBoxOutlierSettings.Enabled = enable;
		}

		#region General Control Functions

		protected override string GetInternalValues()
		{
			string UpperLimit = "";
			string LowerLimit = "";

			// Commas become dots, so a limit typed as 1,5 is stored as 1.5.
			UpperLimit = textBoxUpperLimit.Text.Replace(',', '.');
			LowerLimit = textBoxLowerLimit.Text.Replace(',', '.');
			// Reading the values also brings the group's Enabled state in line with the check box.
			EnableOutlierSettings(checkBoxOutlierCorrection.Checked);
			if (checkBoxOutlierCorrection.Checked)
			{
				return String.Format("outlierEnable:{0}; maxOutlier:{1}; cellOutlier:{2}; upperLimit:{3}; lowerLimit:{4}",
					checkBoxOutlierCorrection.Checked ? "1" : "0", textBoxMaxOutlier.Text,
					textBoxExcelCellOutlier.Text, UpperLimit, LowerLimit);
			}
			else
			{
				// With correction off nothing is appended, so no outlier keys are stored and a
				// later SetValues finds outlierEnable missing.
				return "";
			}
		}

		protected override void SetValues(Dictionary<string, string> dict) 
		{
			string temp = "0";
			base.SetValues(dict);
			dict.TryGetValue("outlierEnable", out temp);
			// When outlierEnable is absent, TryGetValue sets temp to null, which is not "1", so
			// the box ends up unchecked.
			checkBoxOutlierCorrection.Checked = temp == "1";

			if (checkBoxOutlierCorrection.Checked)
			{
				groupBoxOutlierSettings.Enabled = true;
				temp = "0"; dict.TryGetValue("maxOutlier", out temp);
				textBoxMaxOutlier.Text = temp;
				temp = ""; dict.TryGetValue("cellOutlier", out temp);
				textBoxExcelCellOutlier.Text = temp;
				temp = "1"; 
				dict.TryGetValue("upperLimit", out temp);
				textBoxUpperLimit.Text = temp;
				temp = "1"; 
				dict.TryGetValue("lowerLimit", out temp);
				textBoxLowerLimit.Text = temp;
			}
			else
			{
				// With correction off the fields are emptied, so values from an earlier load do
				// not linger in the disabled group.
				groupBoxOutlierSettings.Enabled = false;
				textBoxExcelCellOutlier.Text = "";
				textBoxLowerLimit.Text = "";
				textBoxMaxOutlier.Text = "";
				textBoxUpperLimit.Text = "";
			}
		}

		#endregion
	}

	#endregion	
}
