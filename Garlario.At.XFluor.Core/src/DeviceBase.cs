/*
 * Base device description that gives fixed default answers and lets a caller plug in a delegate
 * that supplies the device definition. Subclasses override the virtual members. Capabilities holds
 * a replaceable DeviceCapabilities instance, which starts as a plain new one.
 */
using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
    public class DeviceBase
    {
        private object m_objDefinitions;
        private DeviceDefinitionDelegate m_oDeviceDefinitionDelegate;
        private DeviceCapabilities m_objCapabilities = new DeviceCapabilities();

        public DeviceBase()
        { }

        public delegate object DeviceDefinitionDelegate();

        /// <summary>
        /// Each read calls the delegate again and stores its result. With no delegate set, the last
        /// stored result is returned, which is null until a delegate has run once.
        /// </summary>
        public virtual object Definitions
        {
            get
            {
                if (m_oDeviceDefinitionDelegate != null)
                {
                    m_objDefinitions = m_oDeviceDefinitionDelegate.Invoke();
                }

                return m_objDefinitions;
            }
        }

        public virtual DeviceDefinitionDelegate DeviceDefinition
        {
            get { return m_oDeviceDefinitionDelegate; }
            set { m_oDeviceDefinitionDelegate = value; }
        }

        public virtual bool IsMonochromator
        {
            get { return false; }
        }

        public virtual bool HasBarcode
        {
            get { return false; }
        }

        public DeviceCapabilities Capabilities
        {
            get { return m_objCapabilities; }
            set { m_objCapabilities = value; }
        }

        /// <summary>
        /// The setter discards the value, so this base class reports zero until a subclass
        /// overrides both accessors.
        /// </summary>
        public virtual int MinWellSizeX
        {
            get { return 0; }
            set { }
        }

        public virtual int MinWellSizeY
        {
            get { return 0; }
            set { }
        }

        public virtual int MaximalPlateWithX
        {
            get { return 128280; }
        }

        public virtual int MaximalPlateWithY
        {
            get { return 85980; }
        }

        public virtual System.Collections.Generic.List<Garlario.At.Common.PossibleModuleItem> GetPossibleModuleList()
        {
            return new System.Collections.Generic.List<Garlario.At.Common.PossibleModuleItem>();
        }
    }
}
