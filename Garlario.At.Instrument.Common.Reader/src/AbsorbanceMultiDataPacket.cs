/*
 * Holds an absorbance packet whose header carries a numPackets value after the label number and
 * excitation wavelength, followed by AbsorbanceDataItem records up to the end of the stream.
 * Reading and writing mirror each other field for field. The item array is sized from the
 * remaining bytes, not from numPackets. GetDebugDescription formats any
 * IAbsorbanceMultiDataPacket, including the packet count.
 */
using System;
using System.Text;
using System.IO;

using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
    /// <summary>
    /// Basic packet structure for Absorbance data (after Ratio calculation in embedded code)
    /// </summary>
    public struct AbsorbanceMultiDataPacket : IAbsorbanceMultiDataPacket
    {
		/// <summary>
		/// Declared first but serialized third, after labelNumber and exWavelength; the order in
		/// ToBinary and FromBinary is the one that counts on the wire.
		/// </summary>
		public ushort numPackets;
		public ushort labelNumber;
		public ushort exWavelength;
		public AbsorbanceDataItem[] dataItems;

		#region IAbsorbanceMultiDataPacket Properties

		public ushort NumberOfPackets
		{
			get { return numPackets; }
            set { numPackets = value; }
		}

		public ushort LabelNumber
		{
			get { return labelNumber; }
            set { labelNumber = value; }
		}

		public ushort ExWavelength
		{
			get { return exWavelength; }
            set { exWavelength = value; }
		}

		public AbsorbanceDataItem[] DataItems
		{
			get { return dataItems; }
		}

		#endregion IAbsorbanceMultiDataPacket Properties
		
		/// <summary>
		/// The header is three ushorts (6 bytes), so k items give 6 + 10k bytes.
		/// </summary>
		public void ToBinary(BinaryWriter binWriter)
		{
			//currently corporate for little endian
			binWriter.Write(Endian.Reverse(labelNumber));
			binWriter.Write(Endian.Reverse(exWavelength));
			binWriter.Write(Endian.Reverse(numPackets));
            foreach (AbsorbanceDataItem dataItem in dataItems)
                dataItem.ToBinary(binWriter);
		}
	
		public byte[] ToBinary()
		{
			MemoryStream memStream;
			BinaryWriter binWriter;

			memStream = new MemoryStream();
			binWriter = new BinaryWriter(memStream);
			
			ToBinary(binWriter);
			// convert to array and save in variable
			return memStream.ToArray();
		}
		public void FromBinary(BinaryReader binReader)
		{
			// currently corporate little endian
		 	labelNumber     = Endian.Reverse(binReader.ReadUInt16());
			exWavelength    = Endian.Reverse(binReader.ReadUInt16());
			// Stored as read; this value neither limits nor is checked against the number of items
			// that follow.
			numPackets      = Endian.Reverse(binReader.ReadUInt16());
            // For example, a 26-byte packet has a 6-byte header, and its remaining 20 bytes give 2
            // items.
            dataItems       = AbsorbanceDataItem.ArrayFromBinary(binReader);	
		}
		
		public void FromBinary(byte[] binArray)
		{
			MemoryStream memStream;
			BinaryReader binReader;

			memStream = new MemoryStream(binArray);
            binReader = new BinaryReader(memStream);

            FromBinary(binReader);
		}
		
		public static string GetDebugDescription(IAbsorbanceMultiDataPacket oDataPacket,
            string sDelimiter, AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			StringBuilder stringBuilder;
			stringBuilder = new StringBuilder();
			stringBuilder.Append("Abs Datas: ");
			stringBuilder.Append(sDelimiter); 
			// The packet count leads the text even though it comes third in the binary layout.
			stringBuilder.AppendFormat("Packets={0}", oDataPacket.NumberOfPackets);
			stringBuilder.Append(sDelimiter); 
			stringBuilder.AppendFormat("Label={0}", oDataPacket.LabelNumber);
			stringBuilder.Append(sDelimiter); 
			stringBuilder.AppendFormat("ExWL={0}", oDataPacket.ExWavelength);
			stringBuilder.Append(sDelimiter); 
			stringBuilder.Append("Data: ");

			foreach(AbsorbanceDataItem oDataItem in oDataPacket.DataItems)
			{
				// The converter folds the overflow count and the counter into one value; without
				// it both raw fields are printed.
				if (oTickerConverter != null)
				{
					stringBuilder.Append(sDelimiter);
					stringBuilder.AppendFormat("MeasCount={0}, RefCount={1}, Ticker(ms)={2}", 
						oDataItem.measCount, oDataItem.refCount,
						oTickerConverter(oDataItem.tickerOverflows, oDataItem.tickerCounter));
				}
				else
				{
                    stringBuilder.Append(sDelimiter);
					stringBuilder.AppendFormat("MeasCount={0}, RefCount={1}, Ticker={2}, TickerOverflows={3}", 
						oDataItem.measCount, oDataItem.refCount, 
						oDataItem.tickerCounter, oDataItem.tickerOverflows);
				}
			}
			return stringBuilder.ToString();
		}
	}
}
