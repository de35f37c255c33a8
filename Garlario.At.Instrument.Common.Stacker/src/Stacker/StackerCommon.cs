using System;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Communication.Port;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Settings;

namespace Garlario.At.Instrument.Stacker
{
    ///<summary>
    /// PLATE POSITIONS
    ///</summary>
    public enum PLATE_POSITION
    {
        /// <summary>
        /// UNKOWN 
        /// </summary>
        UNKNOWN = -1,

        /// <summary>
        /// No Plate
        /// </summary>
        NOPLATE = 0,

        /// <summary>
        /// Transfer
        /// </summary>
        TRANSFER = 1,

        /// <summary>
        /// Loader
        /// </summary>
        LOADER = 2,

        /// <summary>
        /// Instrument
        /// </summary>
        INSTRUMENT = 3,
    }
    ///<summary>
    /// Stacker StackerCommon base implementation
    ///</summary>
    public abstract class StackerCommon : InstrumentCommon
    {
        /// <summary> 
        /// <see cref="IStacker"/>
        /// </summary>
        public StackerCommon() : base() { }

        ///<summary> 
        /// <see cref="IStacker"/>
        ///</summary>
        public StackerCommon(string sArgs) : base(sArgs) { }

        ///<summary> 
        /// <see cref="IStacker"/>
        ///</summary>
        public StackerCommon(string sArgs, IPortCom attachedPort) : base(sArgs, attachedPort) { }

        ///<summary>
        /// Settings Language
        ///</summary>
        ///<param name="s">s</param>
        public virtual void SetInstrumentLanguage(string s)
        {
            // Throws until a derived stacker overrides it, so callers must not reach the base
            // version.
            throw new NotImplementedException("IInformation - SetInstrumentLanguage");
        }

        ///<summary>
        /// Get Setting Language
        ///</summary>
        ///<returns></returns>
        public virtual string GetInstrumentLanguage()
        {
            // Throws until a derived stacker overrides it, the same as SetInstrumentLanguage.
            throw new NotImplementedException("IInformation - GetInstrumentLanguage");
        }

        /// <summary>
        /// <see cref="IInformation"/>
        /// </summary>
        public virtual IInformation Information
        {
            // Returns null unless overridden. Callers must null-check Information, Movement and
            // Barcode before using them.
            get { return null; }
        }

        /// <summary>
        /// <see cref="IMovement"/>
        /// </summary>
        public virtual IMovement Movement
        {
            get { return null; }
        }

        /// <summary>
        /// Barcode
        /// </summary>
        public virtual IBarcode Barcode
        {
            get { return null; }
        }
        /// <summary>
        /// Stacker service interface
        /// </summary>
        public virtual IStackerService GetServiceInterface()
        {
            // Null means this stacker offers no service interface, so check the result before
            // calling any single-step service move.
            return null;
        }
    }
}
