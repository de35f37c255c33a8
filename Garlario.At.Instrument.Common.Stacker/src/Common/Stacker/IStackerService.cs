using System;
using System.Windows.Forms;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;

namespace Garlario.At.Instrument.Common.Stacker
{
    /// <summary>
    /// Generic interface for stacker services.
    /// </summary>
    public interface IStackerService
    {
        /// <summary>
        /// InitTransferModule
        /// </summary>
        /// <returns>bool</returns>
        bool InitTransferModule();

        /// <summary>
        /// InitLoaderModule
        /// </summary>
        /// <returns>bool</returns>
        bool InitLoaderModule();

        /// <summary>
        /// Retrieves plate from stack.
        /// </summary>
        /// <returns>true on success.</returns>
        bool PlateFromStack();

        /// <summary>
        /// Positions plate from Transfer-Position to Instrument.
        /// </summary>
        /// <returns>true on success.</returns>
        bool PlateToInstrument();

        /// <summary>
        /// Positions plate from Instrument to Transfer-position.
        /// </summary>
        /// <returns>true on success.</returns>
        bool PlateFromInstrument();

        /// <summary>
        /// Stores plate from Transfer to the output stack.
        /// </summary>
        /// <returns>true on success.</returns>
        bool PlateToStack();

        /// <summary>
        /// Start positioning wizard.
        /// </summary>
        /// <param name="parent">Owner window of the wizard.</param>
        /// <param name="Movement">IMovement</param>
        /// <param name="plateFilterDelegate">Delegate indicating, if a plate is supported at this transfer position</param>
        /// <returns>DialogResult</returns>
        DialogResult StartPositioningWizard(
            IWin32Window parent, 
            IMovement Movement, 
            PlateListItemCheckDelegate plateFilterDelegate);

        /// <summary>
        /// Stacker Interface
        /// </summary>
        IStacker Stacker
        {
            // The single-step moves follow the plate path described on them: from the stack,
            // transfer to instrument, instrument back to transfer, and transfer to the output
            // stack. PlateToInstrument and PlateToStack both start from the transfer position, so
            // the preceding step must have succeeded first.
            get;
        }
    }
}
