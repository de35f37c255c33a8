using log4net;
using Garlario.At.Communication.Port;
using Garlario.At.Common;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common
{
    /// <summary>
    /// Gives access to the built-in stacker as <see cref="IInstrumentCom"/> interface.
    /// </summary>
    public interface IInstrumentWithBuiltInStacker
    {
        /// <summary>
        /// Gets the connected instrument (communication) in order to access its specific functions.
        /// </summary>
        /// <returns>The interface.</returns>
        IInstrumentCom GetStackerInstrument();

        ///<summary>
        /// remove attach of instrument to stacker instrument
        /// </summary>         
        void RemoveInstrumentTypeStacker();

        ///<summary>
        /// Checks weather the stacker is enabled.
        /// </summary>         
        /// <return> Ture if the build in stacker is enabled.Otherwise returns false.</return>
        bool IsStackerEnabled();
    }
}
