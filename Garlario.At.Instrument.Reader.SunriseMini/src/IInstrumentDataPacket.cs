namespace Garlario.At.Instrument.Reader
{
	/// <summary>
	/// Ifc definition
	/// </summary>
	public interface IInstrumentDataPacket
	{
		/// <summary>
		///  Get Bin raw
		/// </summary>
		byte[] ToBinary();

		/// <summary>
		/// Set Bin raw
		/// </summary>
		void FromBinary( byte[] binArray );
	}

	/// <summary>
	/// Result packet for one label and excitation wavelength; NumberOfPackets tells how many
	/// packets make up the full result.
	/// </summary>
	public interface ISunriseAbsorbanceMultiDataPacket : IInstrumentDataPacket
	{
		ushort LabelNumber { get; set; }
		ushort ExWavelength { get; set; }
		SunriseAbsorbanceDataItem[] DataItems { get; }
		ushort NumberOfPackets { get; set; }
	}
}
