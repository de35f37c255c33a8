namespace Garlario.At.Common
{
	/// <summary>
	/// The AdvancedInfoType is used as an index for an array containing 
	/// the information that is shown in the Vision Error Dialog in 
	/// advanced modus. If a type is not defined in the array, then 
	/// this information is not shown in the Vision Error Dialog.
	/// </summary>
	public enum AdvancedInfoType
	{
		/// <summary>
		/// Message of exception
		/// </summary>
		Message = 0,
		/// <summary>
		/// HelpLink of exception
		/// </summary>
		HelpLink = 1,
		/// <summary>
		/// exception data
		/// </summary>
		Data = 2,
		/// <summary>
		/// exception stack trace
		/// </summary>
		StackTrace = 3,
		/// <summary>
		/// all informations of exception
		/// </summary>
		All = 4,
		/// <summary>
		/// code traces and function calls
		/// </summary>
		CallStack = 5,
		/// <summary>
		/// special informations
		/// </summary>
		SpecialData = 6,
		/// <summary>
		/// location of log files
		/// </summary>
		Logfiles = 7,
		/// <summary>
		/// versions of block firmwares
		/// </summary>
		Versions = 8
	};

	/// <summary>
	/// This type is used to identify the dump 
	/// type. The dump type defines the format 
	/// of data type to dump.
	/// </summary>
	public enum DumpType
	{
		/// <summary>
		/// dump records as unsigned byte values
		/// </summary>
		HexByte = 0,
		/// <summary>
		/// dump records using a two byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		HexInt16 = 1,
		/// <summary>
		/// dump records using a four byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		HexInt32 = 2,
		/// <summary>
		/// dump records using a eight byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		HexInt64 = 3,
		/// <summary>
		/// dump records as unsigned byte values
		/// </summary>
		DecByte = 4,
		/// <summary>
		/// dump records using a two byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		DecInt16 = 5,
		/// <summary>
		/// dump records using a four byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		DecInt32 = 6,
		/// <summary>
		/// dump records using a eight byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		DecInt64 = 7,
		/// <summary>
		/// dump records using a four byte data format 
		/// that is displayed as decimal values of 
		/// single type.
		/// </summary>
		DecSingle = 8,
		/// <summary>
		/// dump records using a eight byte data format 
		/// that is displayed as decimal values of 
		/// double type.
		/// </summary>
		DecDouble = 9,
		// Spellings other parts use for the same formats.
		INTEGER = DecInt32, IntegerData = DecInt32, IntergerType = DecInt32, Decimal = DecInt32, DumpInt = DecInt32,
		Format = DecInt32, Matrix = DecInt32, Array = DecInt32, CSVWithIndex = DecInt32, BYTE = DecInt32,
		HEX = HexInt32, DUMP_HEX = HexInt32,
		DoubleData = DecDouble, DoubleFixed = DecDouble, CSVWithIndexDouble = DecDouble, DUMP_SCIENTIFIC = DecDouble
	}

	/// <summary>
	/// This type is used to identify the dump 
	/// type. 
	/// </summary>
	public enum BinaryDumpType
	{
		/// <summary>
		/// dump records as unsigned byte values
		/// </summary>
		HexByte = 1,
		/// <summary>
		/// dump records using a two byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		HexInt16 = 2,
		/// <summary>
		/// dump records using a four byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		HexInt32 = 4,
		/// <summary>
		/// dump records using a eight byte data format 
		/// that is displayed as hexadecimal values.
		/// </summary>
		HexInt64 = 8,
		// Spellings other parts use for the byte dump.
		Hex = HexByte, Dump = HexByte
	}
}
