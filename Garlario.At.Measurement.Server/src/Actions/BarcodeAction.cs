/*
 * Reads barcodes from the reader and/or the stacker when the run reaches this action, and reports
 * each result as an activity notification through the MCS manager. The reader path runs only if
 * the reader has a barcode interface and lists BARCODE among its instrument functions. The stacker
 * path runs whenever the run state's stacker also implements IBarcode. ReadingFrom picks the
 * source: null, empty or ALL selects the built-in reader of each device, while any other value is
 * passed through unchanged.
 */
using System;
using System.Diagnostics;

using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Grid;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Common;
using Garlario.At.Common.Results;


namespace Garlario.At.Measurement.Server.Actions
{
    public class BarcodeAction : Action, IAction
    {
        #region private
        /// <summary>
        /// Narrows the inherited ScriptBase to a Barcode; it is null when the script base is of
        /// another type.
        /// </summary>
        private DocumentManagement.Barcode ScriptBase
        {
            get
            {
                return base.ScriptBase as DocumentManagement.Barcode;
            }
        }
        #endregion

        #region constructor

        public BarcodeAction()
            : base()
        {
        }

        #endregion
        #region public functions
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, DocumentManagement.Barcode oScriptBase)
        {
            ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            return oMessages;
        }

        public override int Run(IRunState oState)
        {
            System.Diagnostics.Trace.WriteLine("Run Barcode Action (ID=" + ScriptBase.ID + ")");

            IBarcode barcode = oState.Reader.Barcode;
            if (barcode != null)
            {
                IInformation oInformation = oState.Reader.Information;
                FunctionList oFunctionList = oInformation.GetInstrumentFunctionList();

                if (oFunctionList.IsAvailable("BARCODE"))
                {
                    string strBarCode;
                    // ToUpper makes the match case-insensitive. A value such as STACKER is not
                    // caught here, so it reaches the reader's ReadBarcode unchanged.
                    if (ScriptBase.ReadingFrom == null  ||
                        ScriptBase.ReadingFrom == string.Empty || 
                        ScriptBase.ReadingFrom.ToUpper() == "BUILT-IN" || 
                        ScriptBase.ReadingFrom.ToUpper() == "ALL")
                    {
                        strBarCode = barcode.ReadBarcode("BUILT-IN");
                    }
                    else
                    {
                        strBarCode = barcode.ReadBarcode(ScriptBase.ReadingFrom);
                    }

                    // Each device read produces its own notification, keyed Barcode_Reader or
                    // Barcode_Stacker, so a run reading both sends two messages.
                    ActivityNotification anoti = new ActivityNotification(oState.RunGuid);
                    anoti.ID = ID;
                    anoti.TimeStamp = DateTime.Now;
                    anoti.ActivityDictionary.Add("Barcode_Reader", strBarCode);
                    McsManager.GetMcs().SendMessage(anoti);
                }
            }

            // The stacker is read only when the run state's stacker object also implements
            // IBarcode.
            barcode = oState.Stacker as IBarcode;
            if (barcode != null)
            {
                string strBarCode;
                // On the stacker side, STACKER maps to the stacker's built-in reader, just as
                // BUILT-IN does on the reader side.
                if (ScriptBase.ReadingFrom == null ||
                        ScriptBase.ReadingFrom == string.Empty ||
                        ScriptBase.ReadingFrom.ToUpper() == "STACKER" ||
                        ScriptBase.ReadingFrom.ToUpper() == "ALL")
                {
                    strBarCode = barcode.ReadBarcode("BUILT-IN");
                }
                else
                {
                    strBarCode = barcode.ReadBarcode(ScriptBase.ReadingFrom);
                }
                ActivityNotification anoti = new ActivityNotification(oState.RunGuid);
                anoti.ID = ID;
                anoti.TimeStamp = DateTime.Now;
                anoti.ActivityDictionary.Add("Barcode_Stacker", strBarCode);
                McsManager.GetMcs().SendMessage(anoti);
            }
            // The result is always 0, whether or not any barcode was read.
            return 0;
        }
        #endregion

    }
}
