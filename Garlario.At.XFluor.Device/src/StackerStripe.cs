/*
 * Stacker stripe that builds no settings controls of its own: its value and data initialization
 * hooks do nothing, and the parameter summary it reports to the stripes bar is always an empty
 * string.
 */
using System;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device
{
#pragma warning disable 1591
    public partial class StackerStripe : StripesBar
    {
        public StackerStripe()
        {
            this.InitializeComponent();
        }

        #region public override functions

        protected override void InitializeValues()
        {
        }

        public override void InitializeData()
        {
        }

        public override void UpdateParameterString()
        {
            StackerData data = Data as StackerData;
            Parameter = String.Empty;
        }
        #endregion
    }
#pragma warning restore 1591
}
