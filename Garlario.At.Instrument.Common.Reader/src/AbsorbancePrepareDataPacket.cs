/*
 * Holds a prepare-stage packet: a label and excitation wavelength header followed by
 * AbsorbancePrepareDataItem records read from the rest of the stream. Reading goes through a
 * private static FromBinary that writes into the caller's struct by ref. The public FromBinary
 * passes ref this to it, and CreateFromBinary wraps that for a fresh packet. GetDebugDescription
 * reads the fields directly and prints each item on its own delimited line.
 */
using System;
using System.Text;
using System.IO;

using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
    /// <summary>
    /// Basic packet structure for Absorbance Prepare data (before actual Ratio calculation)
    /// </summary>
    public struct AbsorbancePrepareDataPacket
    {
		/// <summary>
		/// Measured on a default instance whose dataItems is null, so only the header is written
		/// and the value is the 4 header bytes, not the item data.
		/// </summary>
		private static int m_SizeOf = -1;
		public static int SizeOf 
		{
			get 
			{ 
				if (m_SizeOf< 0)
				{
					// Create instance and get binary struct size
					AbsorbancePrepareDataPacket oItem = new AbsorbancePrepareDataPacket();
					byte[] binArray = oItem.ToBinary();
					m_SizeOf = binArray.Length;
				}
				return m_SizeOf;
			}
		}
		
		public ushort labelNumber ;
		public ushort exWavelength; 
        public AbsorbancePrepareDataItem[] dataItems;

		public byte[] ToBinary()
		{
			MemoryStream memStream;
			BinaryWriter binWriter;

			memStream = new MemoryStream();
			binWriter = new BinaryWriter(memStream);
			
			// currently corporate for little endian
			binWriter.Write(Endian.Reverse(labelNumber));
			binWriter.Write(Endian.Reverse(exWavelength));

			// Null items are allowed here, and the packet is then just the 4-byte header.
			if (dataItems != null)
				foreach (AbsorbancePrepareDataItem oItem in dataItems)
					binWriter.Write(oItem.ToBinary());

			// convert to array and save in variable
			return memStream.ToArray();
		}

		/// <summary>
		/// Takes the struct by ref so the assignments land in the caller's variable rather than in
		/// a copy.
		/// </summary>
		private static void FromBinary(ref AbsorbancePrepareDataPacket dest, BinaryReader binReader)
		{
			// currently corporate little endian
			dest.labelNumber = Endian.Reverse(binReader.ReadUInt16());
			dest.exWavelength = Endian.Reverse(binReader.ReadUInt16());
            // How many items are read is decided by AbsorbancePrepareDataItem.ArrayFromBinary from
            // the bytes after the header.
            dest.dataItems = AbsorbancePrepareDataItem.ArrayFromBinary(binReader);
		}
		
		private static void FromBinary(ref AbsorbancePrepareDataPacket dest, byte[] binArray)
		{
			MemoryStream memStream;
			BinaryReader binReader;

			memStream = new MemoryStream(binArray);
			binReader = new BinaryReader(memStream);
			
			FromBinary(ref dest, binReader);
		}
		
		public void FromBinary(byte[] binArray)
		{
			// Inside a struct instance method, this is a variable, so passing it by ref lets the
			// static helper fill the current value.
			AbsorbancePrepareDataPacket.FromBinary(ref this, binArray);
		}
		
		public static AbsorbancePrepareDataPacket CreateFromBinary(byte[] binArray)
		{
			AbsorbancePrepareDataPacket dataPacket = new AbsorbancePrepareDataPacket();
			
			// dataPacket is a local variable, so FromBinary updates it in place before it is
			// returned by value.
			dataPacket.FromBinary(binArray);
			
			return dataPacket;
		}
		
		public static string GetDebugDescription(AbsorbancePrepareDataPacket oDataPacket,
			string sDelimiter, AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			StringBuilder stringBuilder;
			stringBuilder = new StringBuilder();
			stringBuilder.Append("Abs Prepare: ");
			stringBuilder.Append(sDelimiter); 
			stringBuilder.AppendFormat("Label={0}", oDataPacket.labelNumber);
			stringBuilder.Append(sDelimiter); 
			stringBuilder.AppendFormat("ExWL={0}", oDataPacket.exWavelength);
			// There is no "Data: " label here, so the first item follows two delimiters in a row.
			stringBuilder.Append(sDelimiter);

			foreach(AbsorbancePrepareDataItem oItem in oDataPacket.dataItems)
			{
				if (oTickerConverter != null)
				{
					stringBuilder.Append(sDelimiter);
					stringBuilder.AppendFormat("MeasGain={0}, MeasDark={1}, RefGain={2}, RefDark={3}, RefBright={4}, Ticker(ms)={5}", 
						oItem.measGain, oItem.measDark, oItem.refGain, oItem.refDark, oItem.refBright,
						oTickerConverter(oItem.tickerOverflows, oItem.tickerCounter));
				}
				else
				{
                    stringBuilder.Append(sDelimiter);
                    stringBuilder.AppendFormat("MeasGain={0}, MeasDark={1}, RefGain={2}, RefDark={3}, RefBright={4}, Ticker={5}, TickerOverflows={6}",
						oItem.measGain, oItem.measDark, oItem.refGain, oItem.refDark, oItem.refBright,
						oItem.tickerCounter, oItem.tickerOverflows);
				}
			}

			return stringBuilder.ToString();
		}

	}
}
