using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.At.Common;
using Garlario.At.Common.Strings;

namespace Garlario.At.Communication.Port.SIM.Common
{
	/// <summary>
	/// Generic module class that handles basic commands like GIT (GetInfo), SST (SetTimer), RST (ReadTimer), GET (GetError).
	/// To implement a device simulator specific function, derive a new class from the ModulSim class and override
	/// the funcion ProcessCommand. Call this (base class) implementation for handling generic commands or implement
	/// processing of all available commands within the derived class.
	/// </summary>
	public class ModuleSim
	{
		#region ModulSim members
		protected readonly string m_sVersion;
		protected readonly string m_sHardwareVersion;
		protected readonly string m_sName;
		protected readonly string m_sFullname;

		protected readonly ModulMemory m_Memory;
		/// <summary>
		/// All three block sizes are fixed at 128 for every module, whatever sizes are passed in.
		/// </summary>
		protected readonly int m_iMemoryMaxBlockSize;

		protected readonly byte[] m_FirmwareFlash;
		protected readonly int m_iFirmwareFlashMaxBlockSize;

		protected readonly byte[] m_EEPROM;
		protected readonly int m_iEEPROMMaxBlockSize;

		#endregion // ModulSim members

		#region ModulSim classes

		public class Motor
		{
			#region Local data member
			/// <summary>
			/// The range string is passed to NumValue unchanged.
			/// </summary>
			private NumValue m_Position;
			#endregion // Local data member

			#region Public methods
			public Motor(int position, string range)
			{
				m_Position = new NumValue(position, range);
			}
			public void ProcessMoveAbsolute(string sMotor1, int iCoord1, string sMotor2, int iCoord2, string sMotor3, int iCoord3)
			{
			}
			#endregion // Public methods
			#region Public properties
			public NumValue Position
			{
				get { return m_Position; }
			}
			#endregion // Public properties
		}

		public class MotorInfo : Dictionary<string, Motor>
		{
			/// <summary>
			/// Keys come out in the dictionary's enumeration order.
			/// </summary>
			public string[] ToStringArray
			{
				get
				{
					string[] a = new string[this.Count];
					Dictionary<string, Motor>.KeyCollection s = this.Keys;
					int i = 0;
					foreach (string key in s) a[i++] = key;
					return a;
				}
			}
		}
		public class PositionInfo : Dictionary<string, StringValue>
		{
			public string[] ToStringArray
			{
				get
				{
					string[] a = new string[this.Count];
					Dictionary<string, StringValue>.KeyCollection s = this.Keys;
					int i = 0;
					foreach (string key in s) a[i++] = key;
					return a;
				}
			}
		}
		#endregion // ModulSim classes

		public ModuleSim(string sName, string sFullname, string sVersionInfo, string sHardwareVersionInfo, int memsize, int flashsize, int eepromsize)
		{
			m_sName = sName;
			m_sFullname = sFullname;
			m_sVersion = sVersionInfo;
			m_sHardwareVersion = sHardwareVersionInfo;

			// Memory is kept as a hex string of memsize bytes, all initially zero.
			m_Memory = new ModulMemory(memsize);
			m_iMemoryMaxBlockSize = 128;

			m_FirmwareFlash = new byte[flashsize];
			m_iFirmwareFlashMaxBlockSize = 128;

			m_EEPROM = new byte[eepromsize];
			m_iEEPROMMaxBlockSize = 128;

			// Every module gets motors X, Y and Z at position 0, whatever kind of module it is.
			m_Motors.Add("X", new Motor(0, "-100000~300000:1"));
			m_Motors.Add("Y", new Motor(0, "-100000~300000:1"));
			m_Motors.Add("Z", new Motor(0, "-100000~300000:1"));

			// The "*" entry always exists, so the LogicalPosition property can read and write it
			// without a key check.
			m_LogicalPosition.Add("*", new StringValue("INIT","INIT|HOME|IN|OUT|HEATING|SHAKING|FLOATING"));
		}
		/// <summary>
		/// Byte storage as a hex string with two characters per byte. For example, size 4 gives
		/// "00000000" with Length 4, and index 3 reads characters 6 and 7.
		/// </summary>
		public class ModulMemory
		{
			private String m_sMemory = "";
			public ModulMemory(int iSize)
			{
				m_sMemory = m_sMemory.PadLeft(iSize * 2, '0');
			}
			/// <summary>
			/// Replaces the whole content, so Length follows the new string. Reading a byte parses
			/// it as hex, so non-hex characters make byte.Parse throw a FormatException.
			/// </summary>
			public void SetMemory(string sMemory)
			{
				m_sMemory = sMemory;
			}
			public byte this[int index]
			{
				get
				{
					if (index * 2 >= m_sMemory.Length)
					{
						throw new IndexOutOfRangeException();
					}
					return byte.Parse(m_sMemory.Substring(index * 2, 2), System.Globalization.NumberStyles.HexNumber);
				}
			}
			public int Length
			{
				get
				{
					// With an odd string length, the last character is not counted.
					return m_sMemory.Length / 2;
				}
			}
			public byte[] GetAsBytes()
			{
				// A new array is built on every call, so changing it leaves the stored memory
				// unchanged.
				byte[] bytes = new byte[m_sMemory.Length / 2];

				for (int i = 0; i < m_sMemory.Length / 2; ++i)
				{
					bytes[i] = byte.Parse(m_sMemory.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
				}
				return bytes;
			}

			#region implicit operators

			public static implicit operator byte[] (ModulMemory oMemory)
			{
				return oMemory.GetAsBytes();
			}
			/// <summary>
			/// Gives the raw hex text, not the bytes.
			/// </summary>
			public static implicit operator string(ModulMemory oMemory)
			{
				return oMemory.m_sMemory;
			}

			#endregion // implicit operators
		}

		#region Public methods
		public string VersionInfo
		{
			get { return m_sVersion; }
		}
		public string HardwareVersionInfo
		{
			get { return m_sHardwareVersion; }
		}
		public string Name
		{
			get { return m_sName; }
		}
		public string Fullname
		{
			get { return m_sFullname; }
		}
		public ModulMemory Memory
		{
			get { return m_Memory; }
		}
		public int MemoryMaxBlockSize
		{
			get { return m_iMemoryMaxBlockSize; }
		}
		public byte[] FirmwareFlash
		{
			get { return m_FirmwareFlash; }
		}
		public int FirmwareFlashMaxBlockSize
		{
			get { return m_iFirmwareFlashMaxBlockSize; }
		}
		public byte[] EEPROM
		{
			get { return m_EEPROM; }
		}
		public int EEPROMMaxBlockSize
		{
			get { return m_iEEPROMMaxBlockSize; }
		}
		public Motor GetMotor(string motor)
		{
			// Throws KeyNotFoundException for a name not in m_Motors. Use HasMotor first.
			return m_Motors[motor];
		}
		public string GetMotors()
		{
			string[] m = m_Motors.ToStringArray;
			string sMotors = Utils.ArrayToString(m, 0, m.Length, "|");

			return sMotors;
		}
		#endregion // Public methods
		
		protected MotorInfo m_Motors = new MotorInfo();

		public bool HasMotor(String motName)
		{
			return m_Motors.ContainsKey(motName);
		}


		protected PositionInfo m_LogicalPosition = new PositionInfo();
		public string[] LogicalPositions
		{
			get { return m_LogicalPosition.ToStringArray; }
		}
		public string LogicalPosition
		{
			get { return m_LogicalPosition["*"].Value; }
			set { m_LogicalPosition["*"].Value = value; }
		}

		public bool HasLogicalPosition(String logName)
		{
			return m_LogicalPosition.ContainsKey(logName);
		}
		/// <summary>
		/// Throws KeyNotFoundException when no logical position for the gien module exists.
		/// Check with HasLogicalPosition() first if the position is available.
		/// </summary>
		/// <param name="logName">Logical name of the module (e.g. LPM). (Not the physical one like SRP)</param>
		public string GetLogicalPosition(String logName)
		{
				return m_LogicalPosition[logName].Value;
		}
		/// <summary>
		/// Throws KeyNotFoundException when no logical position for the gien module exists.
		/// Check with HasLogicalPosition() first if the position is available.
		/// </summary>
		/// <param name="logName">Logical name of the module (e.g. LPM). (Not the physical one like SRP)</param>
		public string SetLogicalPosition(String logName, String position)
		{
			// Returns the value just assigned.
			return m_LogicalPosition[logName].Value = position; 
		}
		
		/// <summary>
		/// Handles the processing of generic commands as well as of "undefined" module specific commands.
		/// </summary>
		/// <param name="sParams">sParams[0]=Module, sParams[1]=Command, sParams[2...]=command parameters</param>
		/// <returns> answer string. "ST" for quantity and SSL commands.
		/// "ERRnnn: Command handling not implemented for the specified module." for all other commands</returns>
		public virtual string ProcessCommand(string[] sParams)
		{
			string sAnswer = "-";
			string sModule = sParams[0].ToUpper();
			string sCommand = sParams[1].ToUpper();

			// Any command starting with Q is answered "ST".
			if (sParams[1].ToUpper()[0] == 'Q')
			{
				sAnswer = "ST";
			}
			else if (sParams[1].ToUpper() == "SSL")
			{
				sAnswer = "ST";
			}
			else
			{
				// The error code is always 0.
				sAnswer = String.Format("ERR{0:000}: Command handling not implemented for the specified module {1} - {2}.", 0, sParams[0], sParams[1]);
			}
			return sAnswer;
		}
	}
}
