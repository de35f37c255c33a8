using System.Windows.Forms;
using Garlario.At.Communication.Port;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Stacker;
using Garlario.At.Settings;

namespace Garlario.At.Instrument.Common.Stacker
{
    ///<summary>
    /// LoadNextPlateStatus
    ///</summary>
    public enum LoadNextPlateStatus
    {
        /// <summary>
        /// OK
        /// </summary>
        OK,

        /// <summary>
        /// NOPLATE
        /// </summary>
        NOPLATE,

        /// <summary>
        /// ERROR
        /// </summary>
        ERROR,
    }
}
