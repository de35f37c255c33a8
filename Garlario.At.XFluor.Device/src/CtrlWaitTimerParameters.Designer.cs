using System;
using Garlario.At.Common;
using Garlario.At.Common.Controls;


namespace Garlario.At.XFluor.Device
{
	/// <summary>
	/// User control for entering wait timer parameters.
	/// </summary>
	public partial class CtrlWaitTimerParameters : BaseCtrlParameters
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlWaitTimerParameters));
            this.groupBoxOptions = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.garlarioCheckIgnorWaitForLastCycle = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxInjectionRef = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.groupBoxTimer = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.dateTimePickerWait = new Garlario.At.Common.Controls.GarlarioDateTimePicker();
            this.label1 = new Garlario.At.Common.Controls.GarlarioLabel();
            this.labelWaitTime = new Garlario.At.Common.Controls.GarlarioLabel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).BeginInit();
            this.groupBoxOptions.SuspendLayout();
            this.groupBoxTimer.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.Controls.Add(this.garlarioCheckIgnorWaitForLastCycle);
            this.groupBoxOptions.Controls.Add(this.checkBoxInjectionRef);
            resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.TabStop = false;
            //
            // garlarioCheckIgnorWaitForLastCycle 
            //
            resources.ApplyResources(this.garlarioCheckIgnorWaitForLastCycle, "garlarioCheckIgnorWaitForLastCycle");
            this.garlarioCheckIgnorWaitForLastCycle.Name = "garlarioCheckIgnorWaitForLastCycle";
            this.garlarioCheckIgnorWaitForLastCycle.CheckedChanged += new System.EventHandler(this.garlarioCheckIgnorWaitForLastCycle_CheckedChanged);
            // 
            // checkBoxInjectionRef
            // 
            resources.ApplyResources(this.checkBoxInjectionRef, "checkBoxInjectionRef");
            this.checkBoxInjectionRef.Name = "checkBoxInjectionRef";
            this.checkBoxInjectionRef.CheckedChanged += new System.EventHandler(this.checkBoxInjectionRef_CheckedChanged);
            // 
            // groupBoxTimer
            // 
            this.groupBoxTimer.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxTimer.Controls.Add(this.dateTimePickerWait);
            this.groupBoxTimer.Controls.Add(this.label1);
            this.groupBoxTimer.Controls.Add(this.labelWaitTime);
            resources.ApplyResources(this.groupBoxTimer, "groupBoxTimer");
            this.groupBoxTimer.Name = "groupBoxTimer";
            this.groupBoxTimer.TabStop = false;
            // 
            // dateTimePickerWait
            // 
            resources.ApplyResources(this.dateTimePickerWait, "dateTimePickerWait");
            this.dateTimePickerWait.ErrProvider = null;
            this.dateTimePickerWait.ErrReference = null;
            this.dateTimePickerWait.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerWait.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.dateTimePickerWait.MinValue = new System.DateTime(0L);
            this.dateTimePickerWait.Name = "dateTimePickerWait";
            this.dateTimePickerWait.ShowUpDown = true;
            this.dateTimePickerWait.GarlarioValue = new System.DateTime(2009, 2, 5, 9, 59, 47, 526);
            this.dateTimePickerWait.Value = new System.DateTime(2009, 2, 5, 9, 59, 47, 526);
            this.dateTimePickerWait.ValueChanged += new System.EventHandler(this.dateTimePickerWait_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelWaitTime
            // 
            resources.ApplyResources(this.labelWaitTime, "labelWaitTime");
            this.labelWaitTime.Name = "labelWaitTime";
            // 
            // CtrlWaitTimerParameters
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBoxOptions);
            this.Controls.Add(this.groupBoxTimer);
            this.Name = "CtrlWaitTimerParameters";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).EndInit();
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            this.groupBoxTimer.ResumeLayout(false);
            this.groupBoxTimer.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		private GarlarioGroupBox groupBoxOptions;
		private GarlarioCheckBox garlarioCheckIgnorWaitForLastCycle;
		private GarlarioCheckBox checkBoxInjectionRef;
		private GarlarioGroupBox groupBoxTimer;
		private GarlarioDateTimePicker dateTimePickerWait;
		private GarlarioLabel label1;
		private GarlarioLabel labelWaitTime;
	}
}
