/*
 * A PlateRangeControl for raw kinetic or cuvette data that adds a horizontal or vertical
 * direction, stored as direction:H or direction:V, and sets its plate view to allow no selection.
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
	#region RawDataKinetic is the control function for Kinetic "Cuvette Calc" option

	[ControlFunction("Raw Data Kinetic/Cuvette")]
	public class RawDataKinetic : PlateRangeControl
	{
		private System.ComponentModel.IContainer components;
		protected RadioButton radioButtonHorizontal;
		protected RadioButton radioButtonVertical;

		public RawDataKinetic()
		{
			InitializeComponent();
			// A change to either radio button goes through ControlChanged.
			radioButtonHorizontal.CheckedChanged += new EventHandler(ControlChanged);
			radioButtonVertical.CheckedChanged += new EventHandler(ControlChanged);
		}

		#region overrided method of ControlFunction

		protected override string GetInternalValues()
		{
			// Horizontal is checked by default, so an untouched control yields direction:H.
			return String.Format("direction:{0}", radioButtonHorizontal.Checked ? "H" : "V");
		}

		protected override void SetValues(Dictionary<string, string> dict)
		{
			base.SetValues(dict);
			// The base fills the shared plate-range fields first; the match ignores case, and any
			// value other than H, for example v or X, selects vertical.
			if (dict["direction"].ToUpper() == "H")
			{
				radioButtonHorizontal.Checked = true;
			}
			else
			{
				radioButtonVertical.Checked = true;
			}
		}

		#endregion overrided method of ControlFunction

		#region Clean up any resources being used.
		
		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) )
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RawDataKinetic));
			this.radioButtonHorizontal = new System.Windows.Forms.RadioButton();
			this.radioButtonVertical = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// RawDataKinetic
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.plateView1.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.None;
			resources.ApplyResources(this.label1, "label1");
			resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
			resources.ApplyResources(this.radioButtonHorizontal, "radioButtonHorizontal");
			this.radioButtonHorizontal.Checked = true;
			this.radioButtonHorizontal.Name = "radioButtonHorizontal";
			this.radioButtonHorizontal.TabStop = true;
			this.radioButtonHorizontal.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.radioButtonVertical, "radioButtonVertical");
			this.radioButtonVertical.Name = "radioButtonVertical";
			this.radioButtonVertical.TabStop = true;
			this.radioButtonVertical.UseVisualStyleBackColor = true;
			this.Controls.Add(this.radioButtonVertical);
			this.Controls.Add(this.radioButtonHorizontal);
			this.Controls.SetChildIndex(this.plateView1, 0);
			this.Controls.SetChildIndex(this.radioButtonHorizontal, 0);
			this.Controls.SetChildIndex(this.radioButtonVertical, 0);
			this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Name = "RawDataKinetic";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion		
	}

	#endregion RawDataKinetic is the control function for Kinetic "Cuvette Calc" option
}
