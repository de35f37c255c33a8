/*
 * Declares an assembly-level attribute, allowed once per assembly, that stores an entry class name
 * and an instrument type string given to its constructor and exposes both read-only.
 */
using System;

namespace Garlario.At.XFluor.Core
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class DeviceAttribute : Attribute
    {
        protected string m_sEntryClass;
        protected string m_sInstrumentType;

        public DeviceAttribute(string sEntryClass, string sType)
        {
            m_sEntryClass = sEntryClass;
            m_sInstrumentType = sType;
        }

        public string EntryClass
        {
            get { return m_sEntryClass; }
        }

        public string InstrumentType
        {
            get { return m_sInstrumentType; }
        }
    }
}
