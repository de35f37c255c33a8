/*
 * Marks a driver assembly with its name, vendor, type, mode and entry class; the compiler allows
 * it once per assembly, and the values are read-only after construction.
 * SimulatorPort.LoadSimulator reads EntryClass as the type to instantiate.
 */
using System;

namespace Garlario.At.Communication
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class PortDriverAttribute : Attribute
    {
        protected string m_sName;
        protected string m_sVendor;
        protected string m_sType;
        protected string m_sMode;
        protected string m_sEntryClass;

        public PortDriverAttribute(string sName, string sVendor, string sType, string sMode, string sEntryClass)
        {
            m_sName = sName;
            m_sVendor = sVendor;
            m_sType = sType;
            m_sMode = sMode;
            m_sEntryClass = sEntryClass;
        }

        public string Name
        {
            get
            {
                return m_sName;
            }
        }

        public string Vendor
        {
            get
            {
                return m_sVendor;
            }
        }

        public string Type
        {
            get
            {
                return m_sType;
            }
        }

        public string Mode
        {
            get
            {
                return m_sMode;
            }
        }

        /// <summary>
        /// Must be a full type name that resolves inside the assembly carrying the attribute,
        /// because it is passed to that assembly's GetType.
        /// </summary>
        public string EntryClass
        {
            get
            {
                return m_sEntryClass;
            }
        }
    }
}
