using Garlario.At.Communication.Port;
using Garlario.At.Common;
using Garlario.At.Instrument;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common
{
    /// <summary>
    /// Common interface for barcode reader device
    /// </summary>
    public interface IBarcode
    {
        /// <summary>
        /// ReadBarcode asks the device for a barcode; GetBarcode returns one by type without the
        /// read step implied by the name.
        /// </summary>
        string ReadBarcode(string sType);

        string GetBarcode(string sType);

    }

    /// <summary>
    /// Implemented by a stacker that is built into an instrument, so it can find that instrument by
    /// serial number.
    /// </summary>
    public interface IBuiltInStacker
    {
        /// <summary>
        /// Gets the corresponding instrument serial number which shall be 
        /// used to make connection to the instrument.
        /// </summary>
        /// <returns></returns>
        string GetCorrespondingInstrumentSerialNumber();
    }
}
