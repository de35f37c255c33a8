/*
 * Keeps the main module's stored settings in memory and moves them to and from the instrument.
 * InitVariables reads a hash block and a 144-byte record from the "MAI" memory area, checks the
 * hash, then parses the fields into a private struct. The two monochromator calibration tables are
 * fetched separately over the command channel, in chunks of at most 1000 bytes. FlushVariables
 * does the reverse: it serialises the struct in the same field order, sends the calibration
 * tables, then writes the hash and the record back. InitWithDefaults fills the struct with fixed
 * values and flushes at once, so it changes the instrument too, while the public properties touch
 * only the in-memory struct.
 */
using System;
using System.IO;
using System.Text;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Instrument.Reader
{
	internal class VariablesMain : VariablesBase, IVariablesModuleMain
	{
		#region declaration section
		private const string csMEM_MonoModuleName_EM = "MEM";					// Memory module name for Emission
		private const string csMEM_MonoModuleName_EX = "MEX";					// Memory module name for Excitation
		#region ciMEMSerNr_*
		/// <summary>
		/// Passed only to the mono text read and write helpers, together with the word range 0 to
		/// 7.
		/// </summary>
		private const int ciMEMSerNr_BlockNr   = 4;		    // Block nr where the text values are stored
		private const int ciMEMSerNr_WordNrFrom= 0;			// first word
		private const int ciMEMSerNr_WordNrTo  = 7;			// last word
		#endregion
		private IService m_oService = null;
		private Garlario.At.Instrument.Common.IInformation m_oInformation = null;
		/// <summary>
		/// Holds the decoded record; every property and both transfer methods read or write this
		/// single instance.
		/// </summary>
		private VariablesStructMain m_Variables = new VariablesStructMain();
		/// <summary>
		/// Hash block as read from, or last written to, offset 0 of "MAI"; it is null until
		/// InitVariables or FlushVariables runs.
		/// </summary>
		private VariablesHashCode m_VariablesHashCode = null;
		/// <summary>
		/// Set in the constructor from the entry assembly's attribute and left at 0 when no such
		/// attribute is found; InitWithDefaults copies these three into the record.
		/// </summary>
		private uint m_iSWNumber;
		private uint m_iXSWNumber;
		private uint m_iHWNumber;
		/// <summary>
		/// Byte length of the record after the hash block: 6 header bytes, an 18-byte serial,
		/// 2+2+2, two 18-byte serials and six 4-byte values give 90, and three 18-byte version-2
		/// serials bring it to 144.
		/// </summary>
		private const int VARIABLES_SIZE = 144;
		private byte[] m_VariablesMemory = new byte[VARIABLES_SIZE];
		/// <summary>
		/// FlushVariables raises any lower stored version to this value, so written records always
		/// carry the three version-2 serial numbers.
		/// </summary>
		private const int CURRENT_VERSION = 2;

		/// <summary>
		/// Largest chunk sent or received by one EXCORR or EMCORR command in the binary transfers.
		/// </summary>
		private const int MaxSizeBinBlock=1000;

		private string m_sMonoEXSerialNumber = null;				// Serial number Excitation mono
		private string m_sMonoEMSerialNumber = null;				// Serial number Emission mono

		protected Garlario.At.Common.InstrumentLogging m_oLogging = new Garlario.At.Common.InstrumentLogging("Instrument");
		#endregion

		#region class MainNativeStruct : Variables structure for main
		/// <summary>
		/// Field order matches the order InitVariables reads and FlushVariables writes; the two
		/// calibration arrays are not part of the 144-byte record and travel by separate commands.
		/// </summary>
		private class VariablesStructMain
		{
			public UInt16 m_Version;
			public UInt16 m_Subversion;
			public UInt16 m_Size;
			public byte[] m_SerialNr;
			public UInt16 m_LumiSecurityHeight;
			public Int16 m_TestSpotX;
			public Int16 m_TestSpotY;
			public byte[] m_SerialNrInj;
			public byte[] m_SerialNrPlateTransport;
			public UInt32 m_SWCompatibilityNum;
			public UInt32 m_XSWCompatibilityNum;
			public UInt32 m_HWCompatibilityNum;
			public UInt32 m_MainCPUFrequency;
			public UInt32 m_MainCPUFrequencyDiff;
			public UInt32 m_FIDarkMax;
			public float[] m_ExcitationMonoCalibration;				// Excitation Monochromator Calibration -> see ASM register CorrEx
			public float[] m_EmissionMonoCalibration;				// Emission Monochromator Calibration -> see ASM register CorrEm
			// Version 2
			public byte[] m_SerialNrAbsorbanceModule;
			public byte[] m_SerialNrPolarizationModule;
			public byte[] m_SerialNrStackerModule;

		}
		#endregion

		#region class VariablesMain : Constructor 
		/// <summary> 
		/// Constructor. 
		/// </summary> 
		/// <param name="service">IService interface</param> 
		public VariablesMain(IService service) 
		{ 
			if (service == null) 
			{ 
				throw new ArgumentNullException("service"); 
			} 
			m_oService = service; 
			// Null when the service does not implement IInformation; the mono serial steps then
			// keep their "0" default on read and skip the write.
			m_oInformation = service as Garlario.At.Instrument.Common.IInformation;
			// find instrument variant from attribute
			foreach (System.Reflection.Assembly ass in AppDomain.CurrentDomain.GetAssemblies()) 
			{ 
				// Only assemblies with an entry point are checked, and the first one carrying a
				// GenerationNumberAttribute wins; if none carries it, the three numbers remain 0.
				if (ass.EntryPoint != null) 
				{ 
					object[] arrgenerationnumberattributs = ass.GetCustomAttributes(typeof(Garlario.At.Instrument.GenerationNumberAttribute), true); 
					if (arrgenerationnumberattributs.Length>0) 
					{ 
						Garlario.At.Instrument.GenerationNumberAttribute genNrAttr = arrgenerationnumberattributs[0] as Garlario.At.Instrument.GenerationNumberAttribute; 
						m_iSWNumber = genNrAttr.SoftwareNumber; 
						m_iXSWNumber = genNrAttr.XSoftwareNumber; 
						m_iHWNumber = genNrAttr.HardwareNumber; 
						break; 
					} 
				} 
			} 
		} 
		#endregion 

		#region Variable "Version" (ushort)
		public UInt16 VersionMain
		{
			get {return m_Variables.m_Version;}
			set {m_Variables.m_Version=value;}
		}
		#endregion

		#region Variable "Subversion" (ushort)
		public UInt16 SubversionMain
		{
			get {return m_Variables.m_Subversion;}
			set {m_Variables.m_Subversion=value;}
		}
		#endregion

		#region Variable "SerialNrStackerModule" (string)
		/// <summary>
		/// The getter decodes the 18 bytes as ASCII and trims NUL padding from both ends; the array
		/// starts null, so InitVariables or InitWithDefaults must have set it first.
		/// </summary>
		public string SerialNrStackerModule
		{
			get
			{
				string sSerialNrStackerModule = System.Text.ASCIIEncoding.ASCII.GetString(m_Variables.m_SerialNrStackerModule); 
				return sSerialNrStackerModule.Trim(new Char[] {'\0'}); 
			}
			set
			{
				// The setter always allocates a fresh zeroed 18-byte buffer, so a shorter value
				// leaves NUL padding, a value longer than 18 characters makes GetBytes throw, and
				// non-ASCII characters are stored as '?'.
				m_Variables.m_SerialNrStackerModule = new byte[18];
				System.Text.ASCIIEncoding.ASCII.GetBytes(value, 0, value.Length, m_Variables.m_SerialNrStackerModule, 0);
			}
		}
		#endregion
	
		#region Variable "SerialNrAbsorbanceModule" (string)
		/// <summary>
		/// Same 18-byte ASCII scheme; written only when the record version is above 1, which
		/// FlushVariables guarantees by raising the version.
		/// </summary>
		public string SerialNrAbsorbanceModule
		{
			get
			{
				string sSerialNrAbsorbanceModule = System.Text.ASCIIEncoding.ASCII.GetString(m_Variables.m_SerialNrAbsorbanceModule); 
				return sSerialNrAbsorbanceModule.Trim(new Char[] {'\0'}); 
			}
			set
			{
				m_Variables.m_SerialNrAbsorbanceModule = new byte[18];
				System.Text.ASCIIEncoding.ASCII.GetBytes(value, 0, value.Length, m_Variables.m_SerialNrAbsorbanceModule, 0);
			}
		}
		#endregion
	
		#region Variable "SerialNrPolarizationModule" (string)
		public string SerialNrPolarizationModule
		{
			get
			{
				string sSerialNrPolarizationModule = System.Text.ASCIIEncoding.ASCII.GetString(m_Variables.m_SerialNrPolarizationModule); 
				return sSerialNrPolarizationModule.Trim(new Char[] {'\0'}); 
			}
			set
			{
				m_Variables.m_SerialNrPolarizationModule = new byte[18];
				System.Text.ASCIIEncoding.ASCII.GetBytes(value, 0, value.Length, m_Variables.m_SerialNrPolarizationModule, 0);
			}
		}
		#endregion
	
		#region Variable "SerialNrMain" (string)
		/// <summary>
		/// Main serial; InitWithDefaults fills it from the instrument's ?SERIAL reply rather than
		/// with zeros.
		/// </summary>
		public string SerialNrMain
		{
			get 
			{
				string sSerialNr = System.Text.ASCIIEncoding.ASCII.GetString(m_Variables.m_SerialNr); 
				return sSerialNr.Trim(new Char[] {'\0'}); 
			}
			set
			{
				m_Variables.m_SerialNr = new byte[18];
				System.Text.ASCIIEncoding.ASCII.GetBytes(value, 0, value.Length, m_Variables.m_SerialNr, 0);
			}
		}
		#endregion

		#region Variable "SWCompatibilityNumberMain" (uint)
		/// <summary>
		/// Read from the record by InitVariables; InitWithDefaults replaces it with the number
		/// taken from the entry assembly attribute.
		/// </summary>
		public UInt32 SWCompatibilityNumber
		{
			get {return(m_Variables.m_SWCompatibilityNum);}
			set {m_Variables.m_SWCompatibilityNum=value;}
		}
		#endregion
		
		#region Variable "XSWCompatibilityNumberMain" (uint)
		public UInt32 XSWCompatibilityNumber
		{
			get {return(m_Variables.m_XSWCompatibilityNum);}
			set {m_Variables.m_XSWCompatibilityNum=value;}
		}
		#endregion

		#region Variable "HWCompatibilityNumberMain" (uint)
		public UInt32 HWCompatibilityNumber
		{
			get {return(m_Variables.m_HWCompatibilityNum);}
			set {m_Variables.m_HWCompatibilityNum=value;}
		}
		#endregion

		#region Variable "SerialNrInjector" (string)
		/// <summary>
		/// Stored in the version-1 part of the record, right after the two test spot coordinates.
		/// </summary>
		public string SerialNrInjector
		{
			get 
			{
				string sSerialNrInj = System.Text.ASCIIEncoding.ASCII.GetString(m_Variables.m_SerialNrInj); 
				return sSerialNrInj.Trim(new Char[] {'\0'}); 
			}
			set
			{
				m_Variables.m_SerialNrInj = new byte[18];
				System.Text.ASCIIEncoding.ASCII.GetBytes(value, 0, value.Length, m_Variables.m_SerialNrInj, 0);
			}
		}
		#endregion

		public string SerialNrInjector2
		{
			get 
			{
				throw new NotImplementedException("SerialNrInjector2");
			}
			set
			{
				throw new NotImplementedException("SerialNrInjector2");
			}
		}

		public string SerialNrMeasHead
		{
			get 
			{
				throw new NotImplementedException("SerialNrMeasHead");
			}
			set
			{
				throw new NotImplementedException("SerialNrMeasHead");
			}
		}
		
		#region Variable "SerialNrPlateTransport" (string)
		/// <summary>
		/// Stored in the version-1 part of the record, directly after the injector serial and
		/// before the compatibility numbers.
		/// </summary>
		public string SerialNrPlateTransport
		{
			get 
			{
				string sSerialNrStr = System.Text.ASCIIEncoding.ASCII.GetString(m_Variables.m_SerialNrPlateTransport); 
				return sSerialNrStr.Trim(new Char[] {'\0'}); 
			}
			set
			{
				m_Variables.m_SerialNrPlateTransport = new byte[18];
				System.Text.ASCIIEncoding.ASCII.GetBytes(value, 0, value.Length, m_Variables.m_SerialNrPlateTransport, 0);
			}
		}
		#endregion

		#region Variable "LumiSecurityHeightMain" (ushort)
		public UInt16 LumiSecurityHeight
		{
			get {return(m_Variables.m_LumiSecurityHeight);}
			set {m_Variables.m_LumiSecurityHeight=value;}
		}
		#endregion
		#region Variable "TestSpotXMain" (int16)
		/// <summary>
		/// Signed, so negative coordinates such as the default -222 round-trip through ReadInt16
		/// and Write unchanged.
		/// </summary>
		public Int16 TestSpotX
		{
			get {return(m_Variables.m_TestSpotX);}
			set {m_Variables.m_TestSpotX=value;}
		}
		#endregion

		#region Variable "TestSpotYMain" (int16)
		public Int16 TestSpotY
		{
			get {return(m_Variables.m_TestSpotY);}
			set {m_Variables.m_TestSpotY=value;}
		}
		#endregion

		#region Variable "MainCPUFrequency" (uint)
		public UInt32 MainCPUFrequency
		{
			get {return(m_Variables.m_MainCPUFrequency);}
			set {m_Variables.m_MainCPUFrequency=value;}
		}
		#endregion
		#region Variable "MainCPUFrequencyDiff" (uint)
		public UInt32 MainCPUFrequencyDiff
		{
			get {return(m_Variables.m_MainCPUFrequencyDiff);}
			set {m_Variables.m_MainCPUFrequencyDiff=value;}
		}
		#endregion
		#region Variable "FIDarkMax" (uint)
		public UInt32 FIDarkMax
		{
			get {return(m_Variables.m_FIDarkMax);}
			set {m_Variables.m_FIDarkMax=value;}
		}
		#endregion

		#region Variable "ExcitationCalibration" (float[])
		/// <summary>
		/// Returns and accepts the array itself, not a copy, so changes made by a caller alter what
		/// FlushVariables sends; the array length sets how many floats WriteMonoCalibration
		/// transmits.
		/// </summary>
		public float[] ExcitationCalibration
		{
			get {return (m_Variables.m_ExcitationMonoCalibration);}
			set {m_Variables.m_ExcitationMonoCalibration = value;}
		}
		#endregion

		#region Variable "EmissionCalibration" (float[])
		public float[] EmissionCalibration
		{
			get {return (m_Variables.m_EmissionMonoCalibration);}
			set {m_Variables.m_EmissionMonoCalibration = value;}
		}
		#endregion

		#region Variable "MonoEXSerialNumber"
		/// <summary>
		/// Kept outside the record; InitVariables and InitWithDefaults set it to "0", and
		/// FlushVariables passes it to the mono memory write helper only when the MEX module is
		/// listed.
		/// </summary>
		public string MonoEXSerialNumber
		{
			get {return (m_sMonoEXSerialNumber);}
			set {m_sMonoEXSerialNumber = value;}
		}
		#endregion

		#region Variable "MonoEMSerialNumber"
		public string MonoEMSerialNumber
		{
			get {return (m_sMonoEMSerialNumber);}
			set {m_sMonoEMSerialNumber = value;}
		}
		#endregion

		#region Variable "InitVariables" {HW}
		/// <summary>
		/// Read the variables from the instrument memory and convert them into "C#" variables.
		/// </summary>
		#region InitVariables()
		public void InitVariables()
		{
			m_oLogging.Info("VariablesMain.cs - InitVariables()");
			// The hash block sits at offset 0 of "MAI" and the record follows it, so the record
			// offset equals VariablesHashCode.Size.
			m_VariablesHashCode = new VariablesHashCode(m_oService.MemoryRead("MAI", 0, VariablesHashCode.Size, null));
			m_VariablesMemory = m_oService.MemoryRead("MAI", VariablesHashCode.Size, VariablesMain.VARIABLES_SIZE, null);
			using(MemoryStream oMS = new MemoryStream(m_VariablesMemory))
			{
				using(BinaryReader oBR = new BinaryReader(oMS))
				{
					m_Variables.m_Version = oBR.ReadUInt16();
					m_Variables.m_Subversion = oBR.ReadUInt16();
					m_Variables.m_Size = oBR.ReadUInt16();
					// Caps the stored length so the hash never covers more than the 144 bytes
					// read; a stored size of 200, for example, becomes 144.
					if (m_Variables.m_Size > VariablesMain.VARIABLES_SIZE)
					{
						m_Variables.m_Size = VariablesMain.VARIABLES_SIZE;
					}
					
					VariablesHashCode oNewHashCode = CalculateHashCode(m_VariablesMemory, m_Variables.m_Size);
					// On an invalid hash the method returns without parsing. It throws unless
					// m_bIgnoreMemoryError is set; otherwise a Yes in the dialog writes defaults
					// and a No leaves earlier values untouched. In every case the mono serial
					// numbers below are not refreshed.
					if (!IsHashcodeValid(oNewHashCode, m_VariablesHashCode))
					{
						m_oLogging.Warn("VariablesMain.cs - CRC incorrect or wrong version number");
						if (!m_bIgnoreMemoryError) 
						{
							throw Garlario.At.Instrument.Common.InstrumentException.WrongCRCOrVersion("Main");
						}
						else
						{
							if (System.Windows.Forms.MessageBox.Show("Memory mismatch in Main-Modul. Fill with default settings?","Memory Mismatch",System.Windows.Forms.MessageBoxButtons.YesNo)==System.Windows.Forms.DialogResult.Yes)
							{
								InitWithDefaults();
							}
						}
						return;
					}
					// A hash that passes the validity check but is not equal to the stored one
					// also leads to defaults, and those defaults are flushed to the instrument.
					if (!oNewHashCode.Equals(m_VariablesHashCode))
					{
						this.InitWithDefaults();
						return;
					}
					else
					{
						// Reading continues at byte 6, right after the three header values, in the
						// same order FlushVariables writes.
						m_Variables.m_SerialNr = oBR.ReadBytes(18);
						m_Variables.m_LumiSecurityHeight = oBR.ReadUInt16();
						m_Variables.m_TestSpotX = oBR.ReadInt16();
						m_Variables.m_TestSpotY = oBR.ReadInt16();
						m_Variables.m_SerialNrInj = oBR.ReadBytes(18);
						m_Variables.m_SerialNrPlateTransport = oBR.ReadBytes(18);

						m_Variables.m_SWCompatibilityNum = oBR.ReadUInt32();
						m_Variables.m_XSWCompatibilityNum = oBR.ReadUInt32();
						m_Variables.m_HWCompatibilityNum = oBR.ReadUInt32();
						m_Variables.m_MainCPUFrequency = oBR.ReadUInt32();
						m_Variables.m_MainCPUFrequencyDiff = oBR.ReadUInt32();
						m_Variables.m_FIDarkMax = oBR.ReadUInt32();
						// Fetches both calibration tables over the command channel; it does not
						// consume any bytes from this reader.
						this.ReadMonoCalibration();

						// Zero-filled first, so records with version 1 or lower still give empty
						// strings, not null, from the three module serial getters.
						m_Variables.m_SerialNrAbsorbanceModule = new byte[18];
						m_Variables.m_SerialNrPolarizationModule = new byte[18];
						m_Variables.m_SerialNrStackerModule = new byte[18];
						if (m_Variables.m_Version>1)
						{
							m_Variables.m_SerialNrAbsorbanceModule = oBR.ReadBytes(18);
							m_Variables.m_SerialNrPolarizationModule = oBR.ReadBytes(18);
							m_Variables.m_SerialNrStackerModule = oBR.ReadBytes(18);
						}
					}
				}
			}

			// update serial numbers of the monos
			//
			m_sMonoEXSerialNumber = "0";								// default
			// Each mono serial defaults to "0" and is replaced only when the service exposes
			// IInformation and the module list contains that mono's memory module.
			if (m_oInformation!=null)
			{
				if (m_oInformation.GetInstrumentModuleList().IsAvailable(csMEM_MonoModuleName_EX))
				{
					m_sMonoEXSerialNumber = MonoReadTextFromMemBuffer(csMEM_MonoModuleName_EX, 
						ciMEMSerNr_BlockNr, ciMEMSerNr_WordNrFrom, ciMEMSerNr_WordNrTo);
				}
			}
			m_sMonoEMSerialNumber = "0";								// default
			if (m_oInformation != null)
			{
				if (m_oInformation.GetInstrumentModuleList().IsAvailable(csMEM_MonoModuleName_EM))
				{
					m_sMonoEMSerialNumber = MonoReadTextFromMemBuffer(csMEM_MonoModuleName_EM,
						ciMEMSerNr_BlockNr, ciMEMSerNr_WordNrFrom, ciMEMSerNr_WordNrTo);
				}
			}
		}
		#endregion

		private string MonoReadTextFromMemBuffer(string sModule, int iBlockNr, int iWordNrFrom, int iWordNrTo)
		{
			return "";
		}
		
		private void MonoWriteTextToMemBuffer(string sModule, int iBlockNr, int iWordNrFrom, int iWordNrTo, string sValue)
		{
		}

		/// <summary>
		/// Fetches bytesToRead bytes in chunks. For each chunk it sends a ?CONFIG EXCORR or EMCORR
		/// query with the offset and count and checks the reply. It then receives the bytes at that
		/// offset with a 5000 ms timeout and checks a trailing status string read within 2000 ms.
		/// </summary>
		private void ReceiveBinData(bool bExCorr, ref byte[] data , int bytesToRead)
		{
			Error eCause=null;
			SunriseMini sunrise = new SunriseMini();
			string commandString = "";
			// Ceiling division: 2500 bytes gives 2 plus 1 for the remainder, so 3 chunks at
			// offsets 0, 1000 and 2000 with counts 1000, 1000 and 500; 0 bytes sends nothing.
			int blocks = bytesToRead/MaxSizeBinBlock;
			if ((bytesToRead%MaxSizeBinBlock)>0)
				blocks+=1;
			string sResponse = "";
			int offset=0;
			int count=0;

			for (int i=0;i<blocks;i++)
			{
				offset =i*MaxSizeBinBlock;
				// For exactly 2000 bytes the second chunk fails this test, but the else branch
				// still yields 2000 - 1000 = 1000, so the last chunk is full.
				if ((offset+MaxSizeBinBlock)<bytesToRead)
					count=MaxSizeBinBlock;
				else
					count = bytesToRead - offset;
				if (bExCorr)
					commandString = string.Format("?CONFIG EXCORR {0} {1}", offset, count);
				else
					commandString = string.Format("?CONFIG EMCORR {0} {1}", offset, count);
				sResponse = m_oService.SendCommand(commandString);
				if (sunrise.IsInstrumentFailed(sResponse, out eCause)) 
				{ 
					sunrise.ThrowDeviceException(commandString, eCause); 
				} 
				// The caller allocates data at full size before calling, and each chunk lands at
				// its own offset in it.
				this.m_oService.PassThrough.ReceiveBinary(ref data,offset,count,5000);
				sResponse = m_oService.PassThrough.ReceiveString(2000);
				if (sunrise.IsInstrumentFailed(sResponse, out eCause)) 
				{ 
					sunrise.ThrowDeviceException("ReceiveBinary wait for ST", eCause); 
				}
			}
		}

		/// <summary>
		/// Mirror of ReceiveBinData. It announces each chunk with a CONFIG command ending in
		/// ",BIN:", sends the bytes, then waits up to 10000 ms for the status reply. A failure at
		/// either check throws with the command text.
		/// </summary>
		private void WriteBinData(bool bExCorr, byte[] data , int bytesToWrite)
		{
			Error eCause=null;
			SunriseMini sunrise = new SunriseMini();
			string commandString = "";
			int blocks = bytesToWrite/MaxSizeBinBlock;
			if ((bytesToWrite%MaxSizeBinBlock)>0)
				blocks+=1;
			string sResponse = "";
			int offset=0;
			int count=0;
			for (int i=0;i<blocks;i++)
			{
				offset =i*MaxSizeBinBlock;
				if ((offset+MaxSizeBinBlock)<bytesToWrite)
					count=MaxSizeBinBlock;
				else
					count = bytesToWrite - offset;
				if (bExCorr)
					commandString = string.Format("CONFIG EXCORR {0} {1},BIN:", offset, count);
				else
					commandString = string.Format("CONFIG EMCORR {0} {1},BIN:", offset, count);
				sResponse = m_oService.SendCommand(commandString);
				if (sunrise.IsInstrumentFailed(sResponse, out eCause)) 
				{ 
					sunrise.ThrowDeviceException(commandString, eCause); 
				} 
				this.m_oService.PassThrough.SendBinary(data, offset, count);
				sResponse = m_oService.PassThrough.ReceiveString(10000); 
				if (sunrise.IsInstrumentFailed(sResponse, out eCause)) 
				{ 
					sunrise.ThrowDeviceException(commandString, eCause); 
				} 
			}
		}

		/// <summary>
		/// Each table is sized as a SunriseMini constant times 4 bytes per float, and the received
		/// bytes are decoded in index order with BinaryReader.ReadSingle, which is little-endian.
		/// </summary>
		private void ReadMonoCalibration()
		{
			int iSize;
			byte[] bTemp;
			const int iValueSize = sizeof(float);
			System.IO.Stream oStream;
			System.IO.BinaryReader oReader;

			iSize = SunriseMini.EX_CALIBRATION_WAVELENGTHS * iValueSize;
			bTemp = new byte[iSize];
			m_Variables.m_ExcitationMonoCalibration = new float[iSize/iValueSize];
			// Excitation is fetched before emission, so a device failure in the first transfer
			// stops the second.
			ReceiveBinData(true,ref bTemp, iSize);
			oStream = new System.IO.MemoryStream(bTemp);
			oReader = new System.IO.BinaryReader(oStream);
			for (int iIter=0; iIter < m_Variables.m_ExcitationMonoCalibration.Length; iIter++)
			{
				m_Variables.m_ExcitationMonoCalibration[iIter] = oReader.ReadSingle();
			}
			//
			// Emission....
			//
			iSize = SunriseMini.EM_CALIBRATION_WAVELENGTHS * iValueSize;
			bTemp = new byte[iSize];
			m_Variables.m_EmissionMonoCalibration = new float[iSize/iValueSize];
			ReceiveBinData(false,ref bTemp, iSize);
			oStream = new System.IO.MemoryStream(bTemp);
			oReader = new System.IO.BinaryReader(oStream);
			for (int iIter=0; iIter < m_Variables.m_EmissionMonoCalibration.Length; iIter++)
			{
				m_Variables.m_EmissionMonoCalibration[iIter] = oReader.ReadSingle();
			}
		}
		#endregion

		#region Variable "FlushVariables" {HW}
		/// <summary>
		/// Convert the "C#" variables into the "REGISTER" variables and write them to the instrument.
		/// </summary>
		#region FlushVariables()
		public void FlushVariables()
		{
			m_oLogging.Info("VariablesMain.cs - FlushVariables()");
			// A fresh 144-byte buffer backs a fixed-size MemoryStream, so writing past 144 bytes
			// throws. Every serial array must also be non-null, so InitVariables or
			// InitWithDefaults must have run first.
			m_VariablesMemory = new byte[VariablesMain.VARIABLES_SIZE];
			System.IO.MemoryStream oWriter = new System.IO.MemoryStream(m_VariablesMemory);
			BinaryWriter BW = new BinaryWriter(oWriter);
			// Raises versions below 2 to 2, so the version-2 branch further down always runs and a
			// version-1 record read earlier is upgraded on write.
			if (m_Variables.m_Version < 0 || m_Variables.m_Version < VariablesMain.CURRENT_VERSION)
			{
				m_Variables.m_Version = VariablesMain.CURRENT_VERSION;
			}
			if (m_Variables.m_Subversion < 0)
			{
				m_Variables.m_Subversion = 0;
			}
			// Size is raised to at least 144; a larger stored size is kept and written into the
			// header as it is.
			if (m_Variables.m_Size < VariablesMain.VARIABLES_SIZE)
			{
				m_Variables.m_Size = VariablesMain.VARIABLES_SIZE;
			}
			BW.Write (m_Variables.m_Version);
			BW.Write (m_Variables.m_Subversion);
			BW.Write (m_Variables.m_Size);
			BW.Write (m_Variables.m_SerialNr);
			BW.Write (m_Variables.m_LumiSecurityHeight);
			BW.Write (m_Variables.m_TestSpotX);
			BW.Write (m_Variables.m_TestSpotY);
			BW.Write (m_Variables.m_SerialNrInj);
			BW.Write (m_Variables.m_SerialNrPlateTransport);
			BW.Write (m_Variables.m_SWCompatibilityNum);
			BW.Write (m_Variables.m_XSWCompatibilityNum);
			BW.Write (m_Variables.m_HWCompatibilityNum);
			BW.Write (m_Variables.m_MainCPUFrequency);
			BW.Write (m_Variables.m_MainCPUFrequencyDiff);
			BW.Write (m_Variables.m_FIDarkMax);
			if (m_Variables.m_Version>1)
			{
				BW.Write (m_Variables.m_SerialNrAbsorbanceModule);
				BW.Write (m_Variables.m_SerialNrPolarizationModule);
				BW.Write (m_Variables.m_SerialNrStackerModule);
			}
			// This overload hashes the whole 144-byte buffer, unlike the size-limited call in
			// InitVariables.
			m_VariablesHashCode = CalculateHashCode(m_VariablesMemory);
			// Calibration goes first, so if it throws, neither the hash block nor the record is
			// written to "MAI".
			WriteMonoCalibration();
			// The hash goes to offset 0 and the record right after it, matching the layout
			// InitVariables reads.
			m_oService.MemoryWrite("MAI", m_VariablesHashCode.ToArray(), 0, null);
			m_oService.MemoryWrite("MAI", m_VariablesMemory, VariablesHashCode.Size, null);
			
			// write serial numbers of the monos
			if (m_oInformation!=null)
			{
				if (m_oInformation.GetInstrumentModuleList().IsAvailable(csMEM_MonoModuleName_EX))
				{
					MonoWriteTextToMemBuffer(csMEM_MonoModuleName_EX, 
						ciMEMSerNr_BlockNr, ciMEMSerNr_WordNrFrom, ciMEMSerNr_WordNrTo,m_sMonoEXSerialNumber);
				}
			}
			if (m_oInformation != null)
			{
				if (m_oInformation.GetInstrumentModuleList().IsAvailable(csMEM_MonoModuleName_EM))
				{
					MonoWriteTextToMemBuffer(csMEM_MonoModuleName_EM, 
						ciMEMSerNr_BlockNr, ciMEMSerNr_WordNrFrom, ciMEMSerNr_WordNrTo,m_sMonoEMSerialNumber);
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Serialises each table into a growable MemoryStream and sends it through WriteBinData. It
		/// then issues a CONFIG ... WRITE command, whose reply must parse as a busy timeout, and
		/// waits that long for the final status.
		/// </summary>
		private void WriteMonoCalibration()
		{
			byte[] writeData;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			Error eCause=null;
			SunriseMini sunrise = new SunriseMini();
			int timeout = 0;
			for (int iIter=0; iIter < m_Variables.m_ExcitationMonoCalibration.Length; iIter++)
			{
				writer.Write(m_Variables.m_ExcitationMonoCalibration[iIter]);
			}
			// GetBuffer can return more bytes than were written, so stream.Length limits the
			// transfer; for example, 10 floats send exactly 40 bytes.
			writeData = stream.GetBuffer();
			WriteBinData(true,writeData ,(int) stream.Length);
			string commandString = "CONFIG EXCORR WRITE";
			string sResponse = m_oService.SendCommand(commandString);
			if (!sunrise.ParseInstrumentBusyTimeout(sResponse, ref timeout))
			{
				throw Garlario.At.Instrument.Common.InstrumentException.ReturnedStringFormatError(commandString, sResponse);
			}
			// A parsed timeout of zero or less falls back to an 8000 ms wait.
			if (timeout <= 0) 
			{ 
				timeout = 8000;
			}
			sResponse = m_oService.PassThrough.ReceiveString(timeout);
			if (sunrise.IsInstrumentFailed(sResponse, out eCause)) 
			{ 
				sunrise.ThrowDeviceException(commandString, eCause); 
			}

			//
			// Emission....
			//
			stream = new MemoryStream();
			writer = new BinaryWriter(stream);

			for (int iIter=0; iIter < m_Variables.m_EmissionMonoCalibration.Length; iIter++)
			{
				writer.Write(m_Variables.m_EmissionMonoCalibration[iIter]);
			}
			writeData = stream.GetBuffer();
			WriteBinData(false,writeData ,(int) stream.Length);
			commandString = "CONFIG EMCORR WRITE";
			sResponse = m_oService.SendCommand(commandString);
			// timeout is passed by ref without being reset, so it enters this parse still holding
			// the excitation step's value.
			if (!sunrise.ParseInstrumentBusyTimeout(sResponse, ref timeout))
			{
				throw Garlario.At.Instrument.Common.InstrumentException.ReturnedStringFormatError(commandString, sResponse);
			}
			if (timeout <= 0) 
			{ 
				timeout = 8000;
			}
			sResponse = m_oService.PassThrough.ReceiveString(timeout);
			if (sunrise.IsInstrumentFailed(sResponse, out eCause)) 
			{ 
				sunrise.ThrowDeviceException(commandString, eCause); 
			}
		}
		#endregion

		#region Variable "InitWithDefaults" {GUI}
		/// <summary>
		/// Inits variables with default values for MAIN.
		/// </summary>
		#region InitWithDefaults()
		public void InitWithDefaults()
		{
			m_oLogging.Info("VariablesMain.cs - InitWithDefaults()");
			// Calibration tables are set to all 1.0 at their SunriseMini sizes and module serials
			// are zeroed; only the main serial is requested from the instrument.
			m_Variables.m_Version = CURRENT_VERSION;
			m_Variables.m_Subversion = 0;
			m_Variables.m_Size = VariablesMain.VARIABLES_SIZE;
			m_Variables.m_TestSpotX = 166;
			m_Variables.m_TestSpotY = -222;
			m_Variables.m_LumiSecurityHeight = 200;
			// Sends ?SERIAL, so building defaults needs a working connection even before anything
			// is written.
			m_Variables.m_SerialNr = GetSerialNumber();
			m_Variables.m_MainCPUFrequency = 24000000;
			m_Variables.m_MainCPUFrequencyDiff = 1024;
			m_Variables.m_FIDarkMax = 10;
			m_Variables.m_SerialNrInj = new byte[18];
			m_Variables.m_SerialNrPlateTransport = new byte[18];
			m_Variables.m_SWCompatibilityNum = m_iSWNumber;
			m_Variables.m_XSWCompatibilityNum = m_iXSWNumber;
			m_Variables.m_HWCompatibilityNum = m_iHWNumber;
			m_Variables.m_ExcitationMonoCalibration = new float[SunriseMini.EX_CALIBRATION_WAVELENGTHS];
			for (int iIter=0; iIter < m_Variables.m_ExcitationMonoCalibration.Length; iIter++)
			{
				m_Variables.m_ExcitationMonoCalibration[iIter] = 1.0f;
			}
			m_Variables.m_EmissionMonoCalibration = new float[SunriseMini.EM_CALIBRATION_WAVELENGTHS];
			for (int iIter=0; iIter < m_Variables.m_EmissionMonoCalibration.Length; iIter++)
			{
				m_Variables.m_EmissionMonoCalibration[iIter] = 1.0f;
			}
			m_Variables.m_SerialNrAbsorbanceModule = new byte[18];
			m_Variables.m_SerialNrPolarizationModule = new byte[18];
			m_Variables.m_SerialNrStackerModule = new byte[18];
			m_sMonoEXSerialNumber = "0";
			m_sMonoEMSerialNumber = "0";
			// Flushing here writes the defaults to the instrument at once, including both
			// calibration tables.
			FlushVariables();
		}
		#endregion
		#endregion

		/// <summary>
		/// Copies at most 18 characters of the ?SERIAL reply byte by byte, keeping only the low 8
		/// bits of each char; a shorter reply leaves the rest NUL, so 10 characters leave bytes 10
		/// to 17 zero.
		/// </summary>
		private byte[] GetSerialNumber()
		{
			string sSerial = m_oService.SendCommand("?SERIAL");
			byte[] serialBytes = new byte[18];
			int iLength = sSerial.Length < serialBytes.Length ? sSerial.Length : serialBytes.Length;
			for (int iIter=0; iIter < iLength; iIter++)
			{
				serialBytes[iIter] = (byte)sSerial[iIter];
			}
			return serialBytes;
		}
	}
}
