/*
 * Edits a validation rule made of four parts: a reference to another item of type "Maximum", a
 * list of range values, two result texts (by default "PASSED" and "FAILED"), and an output cell.
 * GetValues writes these into a parameter string, joining the list values with "|", and SetValues
 * restores them. ItemNotification rebuilds the choice of Maximum items from Data.Items on every
 * refresh or rename, keeping the current choice where it still exists. The Add and Remove buttons
 * maintain the list, and Remove is enabled only while the list has entries.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
	[ControlFunction("Validation Maximum")]
	public class ValidationMaximum : ControlFunctionParent
	{
		#region -- module variables --
		protected System.Windows.Forms.TextBox textBoxFalse;
		protected System.Windows.Forms.Label label5;
		protected System.Windows.Forms.TextBox textBoxTrue;
		protected System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListBox listBoxMax;
		private System.Windows.Forms.Label label3;
		protected System.Windows.Forms.ComboBox comboBoxMaximum;
		private System.Windows.Forms.TextBox textBoxRange;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		public ValidationMaximum()
		{
			InitializeComponent();

			// List selection, combo choice and result texts report edits through ControlChanged.
			// textBoxRange is not hooked, so its text only affects the parameters once Add puts it
			// into the list.
			this.listBoxMax.SelectedIndexChanged += new EventHandler(ControlChanged);
			this.comboBoxMaximum.TextChanged += new EventHandler(ControlChanged);
			this.textBoxTrue.TextChanged += new EventHandler(ControlChanged);
			this.textBoxFalse.TextChanged += new EventHandler(ControlChanged);

			this.textBoxRange.KeyPress += new KeyPressEventHandler(Tools.Float_KeyPressed);
			this.textBoxTrue.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);
			this.textBoxFalse.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);

			// The list starts empty, so there is nothing to remove yet.
			this.buttonRemove.Enabled = false;
		}

		/// <summary>
		/// Generate parameter string from data in controls
		/// </summary>
		/// <returns></returns>
		protected override string GetValues()
		{
			StringBuilder list = new StringBuilder();
			for (int i = 0; i < listBoxMax.Items.Count; ++i)
			{
				if (list.Length > 0)
				{
					list.Append("|");
				}
				list.Append(listBoxMax.Items[i].ToString());
			}

			// Two list entries "5" and "7.5" give "values:5|7.5"; an empty list gives "values:".
			return string.Format("type:{0}; maximum:{1}; values:{2}; true:{3}; false:{4}; cell:{5}", GetType().Name, this.comboBoxMaximum.Text, list.ToString(), this.textBoxTrue.Text, this.textBoxFalse.Text, this.textBoxExcelCell.Text);
		}

		/// <summary>
		/// Set values from parameter to controls
		/// </summary>
		/// <param name="dict">parameter</param>
		protected override void SetValues(Dictionary<string, string> dict)
		{
			string values = dict["values"];
			// Empty pieces are dropped, so an empty "values" string restores an empty list and
			// "5||7.5" restores two entries.
			string[] lines = values.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			this.listBoxMax.Items.Clear();
			for (int i = 0; i < lines.Length; i++)
			{
				this.listBoxMax.Items.Add(lines[i]);
			}

			// Remove is re-enabled only when the restored list has entries.
			this.buttonRemove.Enabled = this.listBoxMax.Items.Count > 0;
			// If the stored name is not among the combo items, IndexOf returns -1 and the
			// selection is cleared.
			this.comboBoxMaximum.SelectedIndex = this.comboBoxMaximum.Items.IndexOf(dict["maximum"]);
			this.textBoxTrue.Text = dict["true"];
			this.textBoxFalse.Text = dict["false"];
			this.textBoxExcelCell.Text = dict["cell"];
		}

		public override void UpdateData()
		{
			// refresh list of iterations
			ItemNotification(Tools.NotificationMode.Refresh, null);
			base.UpdateData();
		}

		public override void ItemNotification(Tools.NotificationMode mode, Tools.ControlFunctionItem item)
		{
			// Busy blocks re-entry while the combo items are cleared and refilled.
			if (Busy)
			{
				return;
			}
			Busy = true;

			string current = this.comboBoxMaximum.Text;
			// item is read only in Rename mode; Refresh passes null, and the short-circuit keeps
			// it from being dereferenced.
			if (mode == Tools.NotificationMode.Rename && current == item.OldName)
			{
				// rename item
				current = item.Name;
			}
			this.comboBoxMaximum.Items.Clear();

			foreach (Garlario.At.DocumentManagement.KeyValue pari in Data.Items)
			{
				// The control's own item is skipped by name, and only items whose parameter type
				// is "Maximum" are offered; a parameter without a "type" key makes the indexer
				// throw.
				if (pari.Name != this.Name)
				{
					Dictionary<string, string> dict = GetParameter(pari.Value);
					if (dict["type"] == "Maximum")
					{
						this.comboBoxMaximum.Items.Add(pari.Name);
					}
				}
			}

			// Restores the previous or renamed choice; the index becomes -1 when that item no
			// longer qualifies.
			this.comboBoxMaximum.SelectedIndex = this.comboBoxMaximum.Items.IndexOf(current);
			Busy = false;
		}

		/// <summary>
		/// clean up any resources being used
		/// </summary>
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
			this.textBoxFalse = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxTrue = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.listBoxMax = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxMaximum = new System.Windows.Forms.ComboBox();
			this.textBoxRange = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.TabIndex = 10;
			// 
			// textBoxExcelCell
			// 
			this.textBoxExcelCell.TabIndex = 11;
			// 
			// textBoxFalse
			// 
			this.textBoxFalse.Location = new System.Drawing.Point(147, 137);
			this.textBoxFalse.Name = "textBoxFalse";
			this.textBoxFalse.Size = new System.Drawing.Size(82, 20);
			this.textBoxFalse.TabIndex = 9;
			this.textBoxFalse.Text = "FAILED";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label5.Location = new System.Drawing.Point(108, 139);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(26, 13);
			this.label5.TabIndex = 8;
			this.label5.Text = "else";
			// 
			// textBoxTrue
			// 
			this.textBoxTrue.Location = new System.Drawing.Point(147, 115);
			this.textBoxTrue.Name = "textBoxTrue";
			this.textBoxTrue.Size = new System.Drawing.Size(82, 20);
			this.textBoxTrue.TabIndex = 7;
			this.textBoxTrue.Text = "PASSED";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(108, 117);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(28, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "then";
			// 
			// buttonRemove
			// 
			this.buttonRemove.Location = new System.Drawing.Point(174, 72);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(55, 23);
			this.buttonRemove.TabIndex = 5;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(111, 72);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(55, 23);
			this.buttonAdd.TabIndex = 4;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.listBoxMax);
			this.groupBox2.Location = new System.Drawing.Point(8, 30);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(87, 133);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			// 
			// listBoxMax
			// 
			this.listBoxMax.FormattingEnabled = true;
			this.listBoxMax.IntegralHeight = false;
			this.listBoxMax.Location = new System.Drawing.Point(6, 11);
			this.listBoxMax.Name = "listBoxMax";
			this.listBoxMax.Size = new System.Drawing.Size(75, 116);
			this.listBoxMax.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label3.Location = new System.Drawing.Point(5, 6);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Maximum";
			// 
			// comboBoxMaximum
			// 
			this.comboBoxMaximum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMaximum.FormattingEnabled = true;
			this.comboBoxMaximum.Location = new System.Drawing.Point(108, 3);
			this.comboBoxMaximum.Name = "comboBoxMaximum";
			this.comboBoxMaximum.Size = new System.Drawing.Size(121, 21);
			this.comboBoxMaximum.Sorted = true;
			this.comboBoxMaximum.TabIndex = 1;
			// 
			// textBoxRange
			// 
			this.textBoxRange.Location = new System.Drawing.Point(46, 11);
			this.textBoxRange.Name = "textBoxRange";
			this.textBoxRange.Size = new System.Drawing.Size(59, 20);
			this.textBoxRange.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(14, 14);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(34, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "range";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.textBoxRange);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Location = new System.Drawing.Point(111, 30);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(118, 36);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// ValidationMaximum
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBoxFalse);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.textBoxTrue);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxMaximum);
			this.Controls.Add(this.groupBox1);
			this.Name = "ValidationMaximum";
			this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.comboBoxMaximum, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.groupBox2, 0);
			this.Controls.SetChildIndex(this.buttonAdd, 0);
			this.Controls.SetChildIndex(this.buttonRemove, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.textBoxTrue, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.textBoxFalse, 0);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		private void listBoxMax_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.listBoxMax.SelectedIndex > -1)
			{
				this.textBoxRange.Text = this.listBoxMax.Items[this.listBoxMax.SelectedIndex].ToString();
			}
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			// Only an empty text is rejected, so duplicate values can be added.
			if (string.IsNullOrEmpty(this.textBoxRange.Text))
			{
				MessageBox.Show(this, "Invalid value for range", this.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
				this.textBoxRange.Focus();
				return;
			}

			// Items.Add returns the new entry's index, which selects the entry just added.
			this.listBoxMax.SelectedIndex = this.listBoxMax.Items.Add(this.textBoxRange.Text);
			this.buttonRemove.Enabled = true;
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			if (this.listBoxMax.Items.Count == 0 || this.listBoxMax.SelectedIndex < 0)
			{
				MessageBox.Show(this, "For delete, please select an item in the list", this.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				// Removal keeps the selection at the same position, clamped to the new last entry.
				// For example, removing index 2 of three entries selects index 1. Removing the
				// only entry leaves -1, which disables Remove and clears the range text.
				int i = this.listBoxMax.SelectedIndex;
				this.listBoxMax.Items.RemoveAt(this.listBoxMax.SelectedIndex);
				if (i >= this.listBoxMax.Items.Count)
				{
					i = this.listBoxMax.Items.Count - 1;
				}
				if (i >= 0)
				{
					this.listBoxMax.SelectedIndex = i;
				}
				else
				{
					this.buttonRemove.Enabled = false;
					this.textBoxRange.Text = "";
				}
			}
		}
	}
}
