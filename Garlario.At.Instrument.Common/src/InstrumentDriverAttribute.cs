using System;

namespace Garlario.At.Instrument
{
    /// <summary>
    /// Marks an instrument driver assembly (file name Garlario.At.Instrument.*.*.dll); exactly one
    /// per assembly. Name is the instrument name the driver serves (matched without case against
    /// the name the detection reports), Type holds the instrument types, EntryClass the full name
    /// of the driver class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class InstrumentDriverAttribute : Attribute
    {
        private string m_sName;
        private string m_sVendor;
        private string m_sType;
        private string m_sEntryClass;

        public InstrumentDriverAttribute(string sName, string sVendor, string sType, string sEntryClass)
        {
            m_sName = sName;
            m_sVendor = sVendor;
            m_sType = sType;
            m_sEntryClass = sEntryClass;
        }

        public string Name
        {
            get { return m_sName; }
        }

        public string Vendor
        {
            get { return m_sVendor; }
        }

        public string Type
        {
            get { return m_sType; }
        }

        public string EntryClass
        {
            get { return m_sEntryClass; }
        }
    }

    /// <summary>
    /// Compatibility numbers of the program (on its entry assembly) which the instrument
    /// variables are checked against.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class GenerationNumberAttribute : Attribute
    {
        private uint m_iSoftwareNumber;
        private uint m_iXSoftwareNumber;
        private uint m_iHardwareNumber;

        public GenerationNumberAttribute(uint iSoftwareNumber, uint iXSoftwareNumber, uint iHardwareNumber)
        {
            m_iSoftwareNumber = iSoftwareNumber;
            m_iXSoftwareNumber = iXSoftwareNumber;
            m_iHardwareNumber = iHardwareNumber;
        }

        public uint SoftwareNumber
        {
            get { return m_iSoftwareNumber; }
        }

        public uint XSoftwareNumber
        {
            get { return m_iXSoftwareNumber; }
        }

        public uint HardwareNumber
        {
            get { return m_iHardwareNumber; }
        }
    }
}
