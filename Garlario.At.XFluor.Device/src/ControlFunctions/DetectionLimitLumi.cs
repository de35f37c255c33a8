/*
 * Edits a detection-limit calculation for luminescence data. The inputs are a numeric factor plus
 * three picks from the sibling items: a measurement average, a blank average and a blank standard
 * deviation. ItemNotification rebuilds the pick lists from Data.Items and keeps only entries whose
 * stored type is Average or StdDev; UpdateData triggers this with Refresh. GetValues and SetValues
 * turn the selections into and out of a semicolon-separated key:value string, and every edit is
 * reported through ControlChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
	#region DetectionLimitLumi Control

	/// <summary>
	/// The detection limit can be described by using international definitions, e.g. the GM (global mean)
	/// BLANK value is the detection limit. Reference: CVUA-Stuttgart,
	/// signal ist statistically different from blank, LOD
	/// </summary>
	[ControlFunction("Detection Limit Lumi")]
	public class DetectionLimitLumi : ControlFunctionParent
	{
		#region Control Functions

		private System.ComponentModel.IContainer components;
		protected ComboBox comboBoxStdDevBlank;
		protected ComboBox comboBoxAverageBlank;
		protected ComboBox comboBoxAverageMeas;
		private TextBox textBoxFactor;
		private Label label6;
		private Label label4;
		private Label label3;
		private Label label7;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectionLimitLumi));
            this.comboBoxStdDevBlank = new System.Windows.Forms.ComboBox();
            this.comboBoxAverageBlank = new System.Windows.Forms.ComboBox();
            this.comboBoxAverageMeas = new System.Windows.Forms.ComboBox();
            this.textBoxFactor = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // DetectionLimitLumi
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this.label1, "label1");
            resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
            this.comboBoxStdDevBlank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStdDevBlank.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStdDevBlank, "comboBoxStdDevBlank");
            this.comboBoxStdDevBlank.Name = "comboBoxStdDevBlank";
            this.comboBoxStdDevBlank.Sorted = true;
            this.comboBoxAverageBlank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverageBlank.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverageBlank, "comboBoxAverageBlank");
            this.comboBoxAverageBlank.Name = "comboBoxAverageBlank";
            this.comboBoxAverageBlank.Sorted = true;
            this.comboBoxAverageMeas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAverageMeas.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAverageMeas, "comboBoxAverageMeas");
            this.comboBoxAverageMeas.Name = "comboBoxAverageMeas";
            this.comboBoxAverageMeas.Sorted = true;
            resources.ApplyResources(this.textBoxFactor, "textBoxFactor");
            this.textBoxFactor.Name = "textBoxFactor";
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.Controls.Add(this.comboBoxStdDevBlank);
            this.Controls.Add(this.comboBoxAverageBlank);
            this.Controls.Add(this.comboBoxAverageMeas);
            this.Controls.Add(this.textBoxFactor);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label7);
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.textBoxFactor, 0);
            this.Controls.SetChildIndex(this.comboBoxAverageMeas, 0);
            this.Controls.SetChildIndex(this.comboBoxAverageBlank, 0);
            this.Controls.SetChildIndex(this.comboBoxStdDevBlank, 0);
            this.Name = "DetectionLimitLumi";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		public DetectionLimitLumi()
		{
			InitializeComponent();
			// Every input reports through ControlChanged, and the factor box also filters
			// keystrokes through Tools.Float_KeyPressed.
			textBoxFactor.TextChanged += new EventHandler(ControlChanged);
			textBoxFactor.KeyPress += new KeyPressEventHandler(Tools.Float_KeyPressed);
			comboBoxAverageMeas.TextChanged += new EventHandler(ControlChanged);
			comboBoxAverageBlank.TextChanged += new EventHandler(ControlChanged);
			comboBoxStdDevBlank.TextChanged += new EventHandler(ControlChanged);
		}

		protected override string GetValues()
		{
			// Produces for example type:DetectionLimitLumi; factor:3; meanF:AvgF; meanB:AvgB;
			// stddevB:SdB; cell:B2, using the same keys that SetValues reads back.
			return String.Format("type:{0}; factor:{1}; meanF:{2}; meanB:{3}; stddevB:{4}; cell:{5}",
				this.GetType().Name, textBoxFactor.Text, comboBoxAverageMeas.Text, 
				comboBoxAverageBlank.Text, comboBoxStdDevBlank.Text, textBoxExcelCell.Text);
		}

		protected override void SetValues(Dictionary<string, string> dict)
		{
			// Every key must be present, because the dictionary indexer throws on a missing one; a
			// name that is not in its list gives IndexOf -1, which clears that selection.
			textBoxFactor.Text = dict["factor"];
			comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(dict["meanF"]);
			comboBoxAverageBlank.SelectedIndex = comboBoxAverageBlank.Items.IndexOf(dict["meanB"]);
			comboBoxStdDevBlank.SelectedIndex = comboBoxStdDevBlank.Items.IndexOf(dict["stddevB"]);
			textBoxExcelCell.Text = dict["cell"];
		}

		public override void UpdateData()
		{
			ItemNotification(Tools.NotificationMode.Refresh, null);
			base.UpdateData();
		}

		public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
		{
			// Busy makes a nested call return at once while the lists are being rebuilt below.
			if (Busy)
			{
				return;
			}

			Busy = true;

			// remember selections
			string name1 = comboBoxAverageMeas.Text;
			string name2 = comboBoxAverageBlank.Text;
			string name3 = comboBoxStdDevBlank.Text;

			// update for renamings
			if (mode == Tools.NotificationMode.Rename)
			{
				// On Rename, a selection holding the old name follows it to the new name so it
				// survives the refill; item is read only in this mode, so Refresh may pass null.
				if (name1 == item.OldName)
				{
					name1 = item.Name;
				}
				if (name2 == item.OldName)
				{
					name2 = item.Name;
				}
				if (name3 == item.OldName)
				{
					name3 = item.Name;
				}
			}

			// fill comboboxes
			comboBoxAverageMeas.Items.Clear();
			comboBoxAverageBlank.Items.Clear();
			comboBoxStdDevBlank.Items.Clear();
			foreach (KeyValue kv in Data.Items)
			{
				// The control's own entry is skipped, and each Average entry feeds both mean
				// lists.
				if (kv.Name != this.Name)
				{
					Dictionary<string, string> dict = GetParameter(kv.Value);
					if (dict["type"] == "Average")
					{
						comboBoxAverageMeas.Items.Add(kv.Name);
						comboBoxAverageBlank.Items.Add(kv.Name);
					}
					if (dict["type"] == "StdDev")
					{
						comboBoxStdDevBlank.Items.Add(kv.Name);
					}
				}
			}

			// reestablish selections
			comboBoxAverageMeas.SelectedIndex = comboBoxAverageMeas.Items.IndexOf(name1);
			comboBoxAverageBlank.SelectedIndex = comboBoxAverageBlank.Items.IndexOf(name2);
			comboBoxStdDevBlank.SelectedIndex = comboBoxStdDevBlank.Items.IndexOf(name3);
			
			Busy = false;
		}
	}
	#endregion

}
