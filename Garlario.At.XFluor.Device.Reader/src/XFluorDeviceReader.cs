using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Server;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Configuration;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// Reader device of the device layer.
    /// </summary>
    public class XFluorDeviceReader : XFluorDeviceReaderBase
    {
        /// <summary>Stores the measurement exception listener.</summary>
        private ExceptionListener m_ExceptionListener;

        /// <summary>Stores the external action listener.</summary>
        private ExternalActionListener m_fctnActionListener;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public XFluorDeviceReader()
        {
            m_ExceptionListener = null;
        }

        /// <summary>
        /// Indicates if BlankingPossible or not.
        /// </summary>
        /// <param name="objStripes">Object containing the stripe defintion.</param>
        /// <param name="iNrOfStripePaneErrors"></param>
        /// <returns>Information if BlankingPossible or not.</returns>
        public virtual bool IsBlankingPossible(StripeList objStripes, int iNrOfStripePaneErrors)
        {
            // This base class never allows blanking; derived readers override it to enable
            // blanking, and StartBlanking is empty here.
            return false;
        }

        /// <summary>
        /// Starts the Blanking.
        /// </summary>
        public virtual void StartBlanking(StripeList objStripes, IConnectReader objServer, string sStartBlanking,
                                                 Form objAppForm, bool bMinimize, ExceptionListener fctOutputExceptionListener)
        {
        }

        /// <summary>
        /// Get list of all groups in the set of stripes.
        /// </summary>
        /// <param name="objMode">Some devices require it to inactivate one or more groups.</param>
        /// <returns>List of all groups in the set of stripes.</returns>
        public override List<GroupData> GetGroups(EditModeBase objMode)
        {
            return base.GetGroups(objMode);
        }

        /// <summary>
        /// Converts the stripe definition to a list of stripe data.
        /// </summary>
        /// <param name="objMode">Some devices require it to inactivate one or more groups.</param>
        /// <returns>List of stripe data.</returns>
        public override List<StripeData> GetStrips(EditModeBase objMode)
        {
            return base.GetStrips(objMode);
        }


        /// <summary>
        /// Converts a stripe (string) to StripeData.
        /// </summary>
        /// <param name="strStripe"></param>
        /// <returns>Stripe data.</returns>
        protected override StripeData MakeNewStripeData(string strStripe)
        {
            return base.MakeNewStripeData(strStripe);
        }


        /// <summary>
        /// Converts a stripe (node) to StripeData.
        /// </summary>
        /// <param name="objNode"></param>
        /// <returns>Stripe data.</returns>
        protected override StripeData MakeStripeFromXML(object objNode, XFluorStatus objStatus, int nLevel)
        {
            return base.MakeStripeFromXML(objNode, objStatus, nLevel);
        }

        /// <summary>
        /// Shows the injector dialog.
        /// </summary>
        public override void ShowInjectorDialog(Form oForm)
        {
            Server.ConnectedReader.Injector.ShowInjectorControlDialog(oForm);
        }

        /// <summary>
        /// Shows the Heating dialog.
        /// </summary>
        public override void ShowHeatingDialog(Form oForm)
        {
            Server.ConnectedReader.Temperature.ShowTemperatureControlDialog(oForm);
        }

        /// <summary>
        /// Shows the movement dialog.
        /// </summary>
        public override void ShowMovementDialog(Form oForm)
        {
            // The retract, park and warning steps run only when a stacker is connected; without
            // one the movement dialog opens with plate, cuvette and mirror left where they are.
            if (Server.ConnectedStacker != null)
            {
                // The cuvette is checked only on devices that report HasCuvette, so no cuvette
                // calls reach a reader without one.
                if (HasCuvette)
                {
                    if (Server.ConnectedReader.Movement.IsCuvetteOut())
                    {
                        Server.ConnectedReader.Movement.CuvetteIn();
                    }
                }
                // Plate, cuvette and mirror are moved in before the stacker parks, so the stacker
                // does not park while they are out.
                if (Server.ConnectedReader.Movement.IsPlateOut())
                {
                    Server.ConnectedReader.Movement.PlateIn();
                }

                // Only readers implementing IMirror have a mirror slide; for other readers the
                // "FIL"/"MIRROR" slide is neither checked nor moved.
                if (Server.ConnectedReader is IMirror)
                {
                    if (Server.ConnectedReader.Movement.IsSlideOut("FIL", "MIRROR"))
                    {
                        Server.ConnectedReader.Movement.MoveIn("FIL", "MIRROR");
                    }
                }

                // Filter slides are not moved in here; the user is only warned that one or both
                // are out. Cancel or closing the box returns without parking and without opening
                // the movement dialog, but the plate, cuvette and mirror have already been moved
                // in by then.
                if (IsEmSlideIn == false || IsExSlideIn == false)
                {
                    // The three line-break arguments fill the placeholders of the resource text;
                    // the last one leaves a blank line.
                    string szMsg = string.Format(Resources.WARNING_FILTER_OUT, "\r\n",
                                                 "\r\n", "\r\n\r\n");
                    DialogResult res = MessageBox.Show(oForm, szMsg, Resources.CAPTION_FILTER_OUT,
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                    if (res != DialogResult.OK) return;
                }

                // Parking comes after the user confirms, so a cancelled warning leaves the stacker
                // where it is.
                Server.ConnectedStacker.Park();
            }

            // Reached with a stacker only after parking; without a stacker it is always reached.
            Server.ConnectedReader.Movement.ShowMovementsDialog(oForm);
        }

        /// <summary>
        /// Shows the user settings dialog.
        /// </summary>
        public override void ShowPropertiesDialog(Form oForm)
        {
            Server.ConnectedReader.Service.ShowUserSettingDialog(oForm);
        }

        /// <summary>
        /// Shows the definition filter dialog.
        /// </summary>
        public override void ShowFilterDefinitionDialog(Form oForm)
        {
            // The filter definition dialog is always opened with halogen exchange switched on.
            bool halogenExchangeOn = true;
            Server.ConnectedReader.Service.ShowDefineFilterDialog(oForm, halogenExchangeOn);
        }

        #region IDevice implementation

        /// <summary>
        /// Add measurement exception listener.
        /// </summary>
        /// <param name="MeasurementExceptionListener">Measurement exception listener</param>
        public void AddExceptionListener(ExceptionListener MeasurementExceptionListener)
        {
            // Only the most recent listener is kept in the field; an earlier one stays registered
            // with the server until it is removed.
            m_ExceptionListener = MeasurementExceptionListener;
            Server.AddExceptionListener(m_ExceptionListener);
        }

        /// <summary>
        /// Remove measurement exception listener
        /// </summary>
        /// <param name="MeasurementExceptionListener">Measurement exception listener</param>
        public void RemoveExceptionListener(ExceptionListener MeasurementExceptionListener)
        {
            // The listener passed in is removed from the server, but the stored field is left as
            // it is.
            Server.RemoveExceptionListener(MeasurementExceptionListener);
        }

        /// <summary>
        /// Add external action listener
        /// </summary>
        /// <param name="fctnListener">External action listener</param>
        public void AddExternalActionListener(ExternalActionListener fctnListener)
        {
            // As with exception listeners, only the last listener added is kept in the field.
            m_fctnActionListener = fctnListener;
            Server.AddExternalActionListener(m_fctnActionListener);
        }

        /// <summary>
        /// Remove external action listener
        /// </summary>
        /// <param name="fctnListener">External action listener</param>
        public void RemoveExternalActionListener(ExternalActionListener fctnListener)
        {
            Server.RemoveExternalActionListener(fctnListener);
        }

        #endregion IDevice implementation
    }
}
