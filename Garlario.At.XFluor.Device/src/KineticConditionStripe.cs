/*
 * A stripe that edits the cycle count of the KineticConditionData held in base.Data through a
 * numeric up-down. InitializeData sets the control's range from the data's MinCycle and MaxCycle,
 * then loads the stored Cycle through UpdateData. Edits flow back into data.Cycle through the
 * text-changed handler, except while base.InitData is set. UpdateControlState enables editing only
 * under a parent "idKineticCycle" stripe, and UpdateParameterString formats the cycle into the
 * stripe's summary text.
 */
namespace Garlario.At.XFluor.Device {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Garlario.At.Common;
    using Garlario.At.Common.Controls;
    using Garlario.At.XFluor.Core;

    public class KineticConditionStripe : StripesBar {
        private GarlarioGroupBox groupBoxCondition;
        private GarlarioLabel labelKineticLoop;
        private GarlarioNumericUpDown numericUpDownCycles;
        private IContainer components;

        public KineticConditionStripe() {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KineticConditionStripe));
            GarlarioDecimal decimal2 = new GarlarioDecimal();
            this.groupBoxCondition = new GarlarioGroupBox();
            this.numericUpDownCycles = new GarlarioNumericUpDown();
            this.labelKineticLoop = new GarlarioLabel();
            this.groupBoxCondition.SuspendLayout();
            this.numericUpDownCycles.BeginInit();
            base.SuspendLayout();
            this.groupBoxCondition.Controls.Add(this.numericUpDownCycles);
            this.groupBoxCondition.Controls.Add(this.labelKineticLoop);
            resources.ApplyResources(this.groupBoxCondition, "groupBoxCondition");
            this.groupBoxCondition.Name = "groupBoxCondition";
            this.groupBoxCondition.TabStop = false;
            resources.ApplyResources(this.numericUpDownCycles, "numericUpDownCycles");
            this.numericUpDownCycles.MaxChars = 5;
            this.numericUpDownCycles.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownCycles.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownCycles.Name = "numericUpDownCycles";
            this.numericUpDownCycles.GarlarioIntValue = 0;
            decimal2.DoubleValue = 0.0;
            decimal2.IntValue = 0;
            decimal2.IsValid = true;
            decimal decimal1 = new decimal(new int[] { 0, 0, 0, 0 });
            decimal2.Value = decimal1;
            this.numericUpDownCycles.TValue = decimal2;
            this.numericUpDownCycles.GarlarioTextChanged += new EventHandler(this.numericUpDownCycles_GarlarioTextChanged);
            resources.ApplyResources(this.labelKineticLoop, "labelKineticLoop");
            this.labelKineticLoop.Name = "labelKineticLoop";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.groupBoxCondition);
            base.Name = "KineticConditionStripe";
            base.Controls.SetChildIndex(this.groupBoxCondition, 0);
            this.groupBoxCondition.ResumeLayout(false);
            this.groupBoxCondition.PerformLayout();
            this.numericUpDownCycles.EndInit();
            base.ResumeLayout(false);
        }

        public override void InitializeData() {
            KineticConditionData data = (KineticConditionData) base.Data;
            if (data != null) {
                this.numericUpDownCycles.MinValue = data.MinCycle;
                // When MinCycle is not below MaxCycle, the upper limit falls back to 0x7fff
                // (32767). For example, Min 1 and Max 1 give a range of 1 to 32767.
                if (data.MinCycle < data.MaxCycle) {
                    this.numericUpDownCycles.MaxValue = data.MaxCycle;
                } else {
                    this.numericUpDownCycles.MaxValue = 0x7fff;
                }
                this.numericUpDownCycles.Increment = 1M;
                this.numericUpDownCycles.ErrProvider = base.ErrorProviderStripe;
            }
            // Runs even when data is null; UpdateData then makes no change.
            this.UpdateData();
        }

        protected override void InitializeValues() {
        }

        private void numericUpDownCycles_GarlarioTextChanged(object sender, EventArgs e) {
            KineticConditionData data = (KineticConditionData) base.Data;
            // The write-back is skipped while base.InitData is true, so values loaded into the
            // control are not copied straight back into the data.
            if ((data != null) && !base.InitData) {
                data.Cycle = this.numericUpDownCycles.TValue;
            }
        }

        public override void UpdateControlState() {
            KineticConditionData data = (KineticConditionData) base.Data;
            if (data != null) {
                // The label and editor are enabled only when a parent stripe keyed
                // "idKineticCycle" is found for this data.
                bool enabled = ((KineticCycleData) data.List.FindParentStripe(data, "idKineticCycle")) != null;
                this.labelKineticLoop.Enabled = enabled;
                this.numericUpDownCycles.Enabled = enabled;
            }
        }

        public override void UpdateData() {
            KineticConditionData data = (KineticConditionData) base.Data;
            if (data != null) {
                // This check uses <= while InitializeData uses <. With Min 5 and Max 5,
                // InitializeData first sets the maximum to 32767 and this call then lowers it back
                // to 5.
                if (data.MinCycle <= data.MaxCycle) {
                    this.numericUpDownCycles.MaxValue = data.MaxCycle;
                }
                this.numericUpDownCycles.Value = (decimal) data.Cycle;
            }
        }

        public override void UpdateParameterString() {
            KineticConditionData data = (KineticConditionData) base.Data;
            if (data != null) {
                base.Parameter = string.Format(Garlario.At.XFluor.Device.Properties.Resources.MaskKineticConditionHandling, data.Cycle);
            }
        }
    }
}
