/*
 * Provides a stripe panel for editing an incubation duration, shown as a time in an up-down
 * date-time picker inside a group box. The duration lives in the SunriseMiniIncubationData held by
 * the base Data property. InitializeData copies it into the picker, the picker's ValueChanged
 * handler writes edits back, and UpdateParameterString formats it into the Parameter text. Because
 * the picker holds a date rather than a span, the duration is kept as an offset from the picker's
 * MinDate, so each direction adds or subtracts MinDate ticks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.SunriseMini;

namespace Garlario.At.XFluor.Device.SunriseMini
{
    public class SunriseMiniIncubationStripe : StripesBar
    {
        private GroupBox groupBox1;
        private GarlarioDateTimePicker dateTimePickerIncubation;
        private GarlarioLabel label1;
        private GarlarioLabel labelIncubationTime;
        private System.ComponentModel.IContainer components;
   
        /// <summary>
        /// The construtor to initialize the incubation stripe
        /// </summary>
        public SunriseMiniIncubationStripe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Destory the stripe and all its resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SunriseMiniIncubationStripe));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dateTimePickerIncubation = new GarlarioDateTimePicker();
            this.label1 = new GarlarioLabel();
            this.labelIncubationTime = new GarlarioLabel();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dateTimePickerIncubation);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.labelIncubationTime);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // dateTimePickerIncubation
            // 
            resources.ApplyResources(this.dateTimePickerIncubation, "dateTimePickerIncubation");
            this.dateTimePickerIncubation.ErrProvider = null;
            this.dateTimePickerIncubation.ErrReference = null;
            this.dateTimePickerIncubation.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerIncubation.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.dateTimePickerIncubation.MinValue = new System.DateTime(0L);
            this.dateTimePickerIncubation.Name = "dateTimePickerIncubation";
            this.dateTimePickerIncubation.ShowUpDown = true;
            this.dateTimePickerIncubation.GarlarioValue = new System.DateTime(2009, 2, 5, 9, 59, 47, 526);
            this.dateTimePickerIncubation.Value = new System.DateTime(2009, 2, 5, 9, 59, 47, 526);
            this.dateTimePickerIncubation.ValueChanged += new System.EventHandler(dateTimePicker_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelIncubationTime
            // 
            resources.ApplyResources(this.labelIncubationTime, "labelIncubationTime");
            this.labelIncubationTime.Name = "labelIncubationTime";
            // 
            // SunriseMiniIncubationStripe
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Controls.Add(this.groupBox1);
            this.Name = "SunriseMiniIncubationStripe";
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initializes controls of stripe
        /// </summary>
        protected override void InitializeValues() { }

        /// <summary>
        /// Initializes the data
        /// </summary>
        public override void InitializeData()
        {
            // Data must already hold a SunriseMiniIncubationData before this runs; any other type
            // makes the cast throw.
            SunriseMiniIncubationData seriesData =
                (SunriseMiniIncubationData)base.Data;
            // A 30-minute duration becomes a picker value of MinDate plus 30 minutes.
            this.dateTimePickerIncubation.Value =
                new DateTime(seriesData.IncubationTime.Ticks +
                this.dateTimePickerIncubation.MinDate.Ticks);
        }

        /// <summary>
        /// Updates the step list string
        /// </summary>
        public override void UpdateParameterString()
        {
            SunriseMiniIncubationData seriesData = (SunriseMiniIncubationData)base.Data;
            if (seriesData != null)
            {
                // TimeSpan.ToString yields text such as 00:30:00 for the step list.
                this.Parameter = string.Format(Properties.Resources.ParameterTimer,
                    seriesData.IncubationTime.ToString());
            }
        }

        private void dateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            SunriseMiniIncubationData seriesData = (SunriseMiniIncubationData)base.Data;
            if (seriesData != null)
            {
                // Reverses InitializeData, so a picker value of MinDate plus 30 minutes becomes a
                // 30-minute TimeSpan.
                seriesData.IncubationTime = new TimeSpan(
                    this.dateTimePickerIncubation.Value.Ticks
                    - this.dateTimePickerIncubation.MinDate.Ticks);
            }
        }
    }
}
