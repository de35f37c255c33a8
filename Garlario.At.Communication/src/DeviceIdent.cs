using System;

namespace Garlario.At.Communication
{
    /// <summary>
    /// DeviceIdent holds instrument information, extracted from instrument 
    /// answer of DIdentity request. Only complete for Venusdevices!)
    /// Device identity is determined by the serial number.
    /// </summary>
    /// <example>
    /// "V1.00[STD]INST,Sealer V&P,BENCH TOP,PC_V4.22,255,A00191,Wellmate IOM";
    /// Instrument Class,Short Name,Long Name,Firmware Version,Instrument type (255 = PC instrument),Serial No.,Alias Name
    /// "V1.00[HI ]INST,Reloader OEM,,FW_Reload_V1.04.18,3,A00193,MTXRemoveBCRack";
    /// </example>
    public class DeviceIdent
    {
        #region Fields

        private string m_sClass;
        private string m_sShortName;
        private string m_sLongName;
        /// <summary>
        /// Readonly because equality and the hash code depend on it; it is set only in the
        /// constructors.
        /// </summary>
        private readonly string m_sSerialNumber;
        private string m_sFirmwareVersion;
        private string m_sAliasName;

        #endregion

        #region Properties


        // Instrument Class                     String    See Class Abbreviations.
        // Short Name                           String    Short device name (32 characters max.).
        // Long Name                            String    Long device name (128 characters max).
        // Firmware Version                     Byte      "16 ]" for PC instruments.
        // Instrument type (255 = PC instrument)    Byte
        // Serial No.                           Value     Info file value <#A00001> + '#' [See List of Serial Numbers.
        // Alias Name                           String    Default: "" (if not defined in info file).

        /// <summary>
        /// Instrument Class   1)     String    See Constants->Class Abbreviations.
        /// </summary>
        public String Class
        {
            get { return m_sClass; }
            set { m_sClass = value; }
        }

        /// <summary>
        /// Short Name     Short device name  (Max: 32 characters)     String     
        /// </summary>
        public String ShortName
        {
            get { return m_sShortName; }
            set { m_sShortName = value; }
        }

        /// <summary>
        ///  Long Name     Long device name (Max: 128 characters)     String     
        /// </summary>
        public String LongName
        {
            get { return m_sLongName; }
            set { m_sLongName = value; }
        }

        /// <summary>
        ///  Alias Name     Alias device name (Max: 128 characters)     String     
        /// </summary>
        public String AliasName
        {
            get { return m_sAliasName; }
            set { m_sAliasName = value; }
        }

        /// <summary>
        ///  Serial No.     	Value	    #A00001 - #A65535, 
        /// </summary>
        public String SerialNumber
        {
            get { return m_sSerialNumber; }
        }

        /// <summary>
        ///  Firmware Version    Byte	    "16]" for PC instruments. etc.
        /// </summary>
        public String FirmwareVersion
        {
            get { return m_sFirmwareVersion; }
            set { m_sFirmwareVersion = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the DeviceIdent class with more information.
        /// </summary>
        /// <param name="sSerialNumber"></param>
        public DeviceIdent(string sSerialNumber)
        {
            // All other fields stay null.
            m_sSerialNumber = sSerialNumber;
        }

        /// <summary>
        /// Creates a new instance of the DeviceIdent class with more information.
        /// </summary>
        /// <param name="sArgArray"></param>
        public DeviceIdent(string[] sArgArray)
        {
            // Exactly 7 fields are required. Index 0 is not read, and indexes 1 to 6 fill Class,
            // ShortName, LongName, FirmwareVersion, the serial number and AliasName.
            if (sArgArray.Length != 7)
            {
                throw new ArgumentException("Wrong number of parameters in DeviceIdent");
            }

            Class = sArgArray[1];
            ShortName = sArgArray[2];
            LongName = sArgArray[3];
            FirmwareVersion = sArgArray[4];
            m_sSerialNumber = sArgArray[5];
            AliasName = sArgArray[6];
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Equality comparer.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two idents are equal exactly when their serial numbers match as strings; all other
            // fields are ignored. Two idents with a null serial are equal.
            if (obj == null)
            {
                return false;
            }

            DeviceIdent di = obj as DeviceIdent;
            // Cast to object so this test does not call the overloaded == operator.
            if ((object) di == null)
            {
                return false;
            }

            return SerialNumber == di.SerialNumber;
        }

        /// <summary>
        /// Equality Comparer
        /// </summary>
        /// <param name="di"></param>
        /// <returns></returns>
        public bool Equals(DeviceIdent di)
        {
            if ((object) di == null)
            {
                return false;
            }

            return (SerialNumber == di.SerialNumber);
        }

        /// <summary>
        /// Equality comparer
        /// </summary>
        /// <param name="di1"></param>
        /// <param name="di2"></param>
        /// <returns></returns>
        public static bool operator ==(DeviceIdent di1, DeviceIdent di2)
        {
            // Also covers both sides being null, which counts as equal.
            if (ReferenceEquals(di1, di2))
            {
                return true;
            }

            if ((object) di1 == null || (object) di2 == null)
            {
                return false;
            }

            return (di1.SerialNumber == di2.SerialNumber);
        }

        /// <summary>
        /// Not Equal operator
        /// </summary>
        /// <param name="di1"></param>
        /// <param name="di2"></param>
        /// <returns></returns>
        public static bool operator !=(DeviceIdent di1, DeviceIdent di2)
        {
            return !(di1 == di2);
        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Uses only the serial number, matching Equals, so equal idents hash alike.
            return SerialNumber.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Shows the alias, which is null unless set.
            return AliasName;
        }

        #endregion
    }
}
