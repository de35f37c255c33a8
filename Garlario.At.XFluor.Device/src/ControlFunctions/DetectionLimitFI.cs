/*
 * Lets the user pick three sources from the other control functions in the shared Data list: an
 * "Average" measurement, an "Average" blank and a "StdDev" blank. It also takes a concentration
 * value, and all choices are stored as one "key:value; " string. GetValues writes that string and
 * SetValues reads the parsed keys back, so the key names must match in both. ItemNotification
 * rebuilds the three source lists from Data.Items and reselects the earlier choices by name;
 * UpdateData runs it in Refresh mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
	/// <summary>
	/// Control function for the detection limit of the fluorescence intensity.
	/// det Lim fluor intens
	/// </summary>
	[ControlFunction("Detection Limit FI")]
	public class DetectionLimitFI : ControlFunctionParent
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected System.Windows.Forms.ComboBox comboBoxStdDevBlank;
		protected System.Windows.Forms.ComboBox comboBoxAverageBlank;
		protected System.Windows.Forms.ComboBox comboBoxAverageMeas;
		private System.Windows.Forms.TextBox textBoxConcentration;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label7;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region private Methods

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectionLimitFI));
			this.comboBoxStdDevBlank = new System.Windows.Forms.ComboBox();
			this.comboBoxAverageBlank = new System.Windows.Forms.ComboBox();
			this.comboBoxAverageMeas = new System.Windows.Forms.ComboBox();
			this.textBoxConcentration = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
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
			// comboBoxStdDevBlank
			// 
			this.comboBoxStdDevBlank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStdDevBlank.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxStdDevBlank, "comboBoxStdDevBlank");
			this.comboBoxStdDevBlank.Name = "comboBoxStdDevBlank";
			this.comboBoxStdDevBlank.Sorted = true;
			// 
			// comboBoxAverageBlank
			// 
			this.comboBoxAverageBlank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAverageBlank.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxAverageBlank, "comboBoxAverageBlank");
			this.comboBoxAverageBlank.Name = "comboBoxAverageBlank";
			this.comboBoxAverageBlank.Sorted = true;
			// 
			// comboBoxAverageMeas
			// 
			this.comboBoxAverageMeas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAverageMeas.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxAverageMeas, "comboBoxAverageMeas");
			this.comboBoxAverageMeas.Name = "comboBoxAverageMeas";
			this.comboBoxAverageMeas.Sorted = true;
			// 
			// textBoxConcentration
			// 
			resources.ApplyResources(this.textBoxConcentration, "textBoxConcentration");
			this.textBoxConcentration.Name = "textBoxConcentration";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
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
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// DetectionLimitFI
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comboBoxStdDevBlank);
			this.Controls.Add(this.comboBoxAverageBlank);
			this.Controls.Add(this.comboBoxAverageMeas);
			this.Controls.Add(this.textBoxConcentration);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label7);
			this.Name = "DetectionLimitFI";
			this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label7, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.label6, 0);
			this.Controls.SetChildIndex(this.textBoxConcentration, 0);
			this.Controls.SetChildIndex(this.comboBoxAverageMeas, 0);
			this.Controls.SetChildIndex(this.comboBoxAverageBlank, 0);
			this.Controls.SetChildIndex(this.comboBoxStdDevBlank, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion


		#region public members

		/// <summary>
		/// constructor
		/// </summary>
		public DetectionLimitFI()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Each edit of the concentration or of any source selection is reported through
			// ControlChanged.
			this.textBoxConcentration.TextChanged += new System.EventHandler(this.ControlChanged);
			this.textBoxConcentration.KeyPress += new KeyPressEventHandler(Tools.Float_KeyPressed);

			this.comboBoxAverageMeas.TextChanged += new System.EventHandler(this.ControlChanged);
			this.comboBoxAverageBlank.TextChanged += new System.EventHandler(this.ControlChanged);
			this.comboBoxStdDevBlank.TextChanged += new System.EventHandler(this.ControlChanged);
		}

		#region CF Method Definitions

		/// <summary>
		/// Generate data string to save data
		/// </summary>
		/// <returns>Stored items</returns>
		protected override string GetValues()
		{
			// Produces for example "type:DetectionLimitFI; concentration:2.5; meanF:AvgSample;
			// meanB:AvgBlank; stddevB:SdBlank; cell:B4"; meanF, meanB and stddevB are the keys
			// SetValues reads.
			return "type:" + this.GetType().Name + "; concentration:" + this.textBoxConcentration.Text + "; meanF:" + this.comboBoxAverageMeas.Text + "; meanB:" + this.comboBoxAverageBlank.Text + "; stddevB:" + this.comboBoxStdDevBlank.Text + "; cell:" + this.textBoxExcelCell.Text;
		}

		/// <summary>
		/// Retreive data from data string to dipslay data
		/// </summary>
		/// <param name="dict"></param>
		protected override void SetValues(Dictionary<string, string> dict)
		{
			// Each key is read with the dictionary indexer, so a stored string lacking any of the
			// five keys throws KeyNotFoundException.
			this.textBoxConcentration.Text = dict["concentration"];
			// A name not in the combo's current items gives IndexOf -1, which leaves no selection,
			// so the lists must already be filled for saved sources to show.
			this.comboBoxAverageMeas.SelectedIndex = this.comboBoxAverageMeas.Items.IndexOf(dict["meanF"]);
			this.comboBoxAverageBlank.SelectedIndex = this.comboBoxAverageBlank.Items.IndexOf(dict["meanB"]);
			this.comboBoxStdDevBlank.SelectedIndex = this.comboBoxStdDevBlank.Items.IndexOf(dict["stddevB"]);
			this.textBoxExcelCell.Text = dict["cell"];
		}

		/// <summary>
		/// Cause update on GUI items
		/// </summary>
		public override void UpdateData()
		{
			// Refresh rebuilds the source lists before the base update; item may be null because
			// only Rename reads it.
			this.ItemNotification(Tools.NotificationMode.Refresh, null);
			base.UpdateData();
		}

		/// <summary>
		/// get notification of control function changes
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="item"></param>
		public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
		{
			// Returns at once while an earlier call is still running, so a nested call raised
			// during the refill does nothing.
			if (this.Busy) { return; }
			this.Busy = true;

			// backup
			string tempF = this.comboBoxAverageMeas.Text;
			// The selected names are saved first because clearing the items loses the selection.
			string tempB = this.comboBoxAverageBlank.Text;
			string tempS = this.comboBoxStdDevBlank.Text;

			// in case of a name change we want to take over old source even in case of a name change
			if (mode == Tools.NotificationMode.Rename)
			{
				// Example: the measurement combo shows "Avg1" and item renames it to "Avg2", so
				// tempF becomes "Avg2" and the renamed source stays selected after the refill.
				if (tempF == item.OldName) { tempF = item.Name; }
				if (tempB == item.OldName) { tempB = item.Name; }
				if (tempS == item.OldName) { tempS = item.Name; }
			}

			// clear
			this.comboBoxAverageMeas.Items.Clear();
			this.comboBoxAverageBlank.Items.Clear();
			this.comboBoxStdDevBlank.Items.Clear();

			// fill combos with ranges
			foreach (Garlario.At.DocumentManagement.KeyValue value in this.Data.Items)
			{
				// A function is never offered as its own source.
				if (value.Name == this.Name)
				{
					// don't compare with myself
					continue;
				}
				Dictionary<string, string> dict = this.GetParameter(value.Value);

				// An "Average" entry can serve as the measurement mean or the blank mean, and a
				// "StdDev" entry only as the blank deviation; other types are skipped.
				if (dict["type"] == "Average")
				{
					this.comboBoxAverageMeas.Items.Add(value.Name);
					this.comboBoxAverageBlank.Items.Add(value.Name);
				}
				if (dict["type"] == "StdDev")
				{
					this.comboBoxStdDevBlank.Items.Add(value.Name);
				}
			}

			// restore source
			this.comboBoxAverageMeas.SelectedIndex = this.comboBoxAverageMeas.Items.IndexOf(tempF);
			// As in the measurement combo above, a source that no longer exists gives -1 and
			// clears that selection. The combos are sorted, so their positions follow name order,
			// not Data.Items order.
			this.comboBoxAverageBlank.SelectedIndex = this.comboBoxAverageBlank.Items.IndexOf(tempB);
			this.comboBoxStdDevBlank.SelectedIndex = this.comboBoxStdDevBlank.Items.IndexOf(tempS);

			this.Busy = false;
		}
		#endregion CF Method Definitions

		#endregion public members
	}
}
