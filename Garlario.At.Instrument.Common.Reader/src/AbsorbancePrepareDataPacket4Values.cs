/*
 * Holds a prepare-stage packet for four-channel samples: a label and excitation wavelength header
 * followed by 36-byte AbsorbancePrepareDataItem4Values records. ToBinary appends each item's own
 * byte array. Reading uses a private static helper that fills the caller's struct by ref, with
 * FromBinary and CreateFromBinary as the entry points. GetDebugDescription dumps each item's
 * twelve channel values and three reference values on one delimited line.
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
    public struct AbsorbancePrepareDataPacket4Values
    {
		/// <summary>
		/// The default instance has null dataItems, so SizeOf ends up as the 4 header bytes only.
		/// </summary>
		private static int m_SizeOf = -1;
		public static int SizeOf 
		{
			get 
			{ 
				if (m_SizeOf< 0)
				{
					// Create instance and get binary struct size
					AbsorbancePrepareDataPacket4Values oItem = new AbsorbancePrepareDataPacket4Values();
					byte[] binArray = oItem.ToBinary();
					m_SizeOf = binArray.Length;
				}
				return m_SizeOf;
			}
		}
		
		public ushort labelNumber ;
		public ushort exWavelength; 
        public AbsorbancePrepareDataItem4Values[] dataItems;

		public byte[] ToBinary()
		{
			MemoryStream memStream;
			BinaryWriter binWriter;

			memStream = new MemoryStream();
			binWriter = new BinaryWriter(memStream);
			
			// currently corporate for little endian
			binWriter.Write(Endian.Reverse(labelNumber));
			binWriter.Write(Endian.Reverse(exWavelength));

			// n items produce 4 + 36n bytes; null dataItems leaves only the header.
			if (dataItems != null)
				foreach (AbsorbancePrepareDataItem4Values oItem in dataItems)
					binWriter.Write(oItem.ToBinary());

			// convert to array and save in variable
			return memStream.ToArray();
		}

		/// <summary>
		/// By-ref parameter so the header and item array are stored in the caller's struct, not in
		/// a copy.
		/// </summary>
		private static void FromBinary(ref AbsorbancePrepareDataPacket4Values dest, BinaryReader binReader)
		{
			// currently corporate little endian
			dest.labelNumber = Endian.Reverse(binReader.ReadUInt16());
			dest.exWavelength = Endian.Reverse(binReader.ReadUInt16());
            // For example, a 76-byte packet has a 4-byte header, and its remaining 72 bytes give 2
            // items.
            dest.dataItems = AbsorbancePrepareDataItem4Values.ArrayFromBinary(binReader);
		}
		
		private static void FromBinary(ref AbsorbancePrepareDataPacket4Values dest, byte[] binArray)
		{
			MemoryStream memStream;
			BinaryReader binReader;

			memStream = new MemoryStream(binArray);
			binReader = new BinaryReader(memStream);
			
			FromBinary(ref dest, binReader);
		}
		
		public void FromBinary(byte[] binArray)
		{
			// Passing this by ref lets the static helper overwrite the current struct value in
			// place.
			AbsorbancePrepareDataPacket4Values.FromBinary(ref this, binArray);
		}
		
		public static AbsorbancePrepareDataPacket4Values CreateFromBinary(byte[] binArray)
		{
			AbsorbancePrepareDataPacket4Values dataPacket = new AbsorbancePrepareDataPacket4Values();
			
			// The local copy is filled in place and then returned by value.
			dataPacket.FromBinary(binArray);
			
			return dataPacket;
		}
		
		public static string GetDebugDescription(AbsorbancePrepareDataPacket4Values oDataPacket,
			string sDelimiter, AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			StringBuilder stringBuilder;
			stringBuilder = new StringBuilder();
			stringBuilder.Append("Abs Prepare: ");
			stringBuilder.Append(sDelimiter); 
			stringBuilder.AppendFormat("Label={0}", oDataPacket.labelNumber);
			stringBuilder.Append(sDelimiter); 
			stringBuilder.AppendFormat("ExWL={0}", oDataPacket.exWavelength);
			// As in the other prepare packet, no "Data: " label is written, so the first item
			// follows two delimiters.
			stringBuilder.Append(sDelimiter);

			foreach(AbsorbancePrepareDataItem4Values oItem in oDataPacket.dataItems)
			{
				if (oTickerConverter != null)
				{
					stringBuilder.Append(sDelimiter);
					// Values print grouped by quantity, four gains, four darks and four brights
					// separated by "|", matching their binary order.
					stringBuilder.AppendFormat("MeasGains={0}|{1}|{2}|{3}, MeasDarks={4}|{5}|{6}|{7}," +
						" MeasBrights={8}|{9}|{10}|{11}, RefGain={12}, RefDark={13}, RefBright={14}, Ticker(ms)={15}", 
						oItem.measGain0, oItem.measGain1, oItem.measGain2, oItem.measGain3, 
						oItem.measDark0, oItem.measDark1, oItem.measDark2, oItem.measDark3, 
						oItem.measBright0, oItem.measBright1, oItem.measBright2, oItem.measBright3, 
						oItem.refGain, oItem.refDark, oItem.refBright,
						oTickerConverter(oItem.tickerOverflows, oItem.tickerCounter));
				}
				else
				{
                    // Without a converter no ticker value is printed at all, unlike the other
                    // packet dumps, which fall back to the raw counter and overflow count.
                    stringBuilder.Append(sDelimiter);
                    stringBuilder.AppendFormat("MeasGains={0}|{1}|{2}|{3}, MeasDarks={4}|{5}|{6}|{7}," +
						" MeasBrights={8}|{9}|{10}|{11}, RefGain={12}, RefDark={13}, RefBright={14}", 
						oItem.measGain0, oItem.measGain1, oItem.measGain2, oItem.measGain3, 
						oItem.measDark0, oItem.measDark1, oItem.measDark2, oItem.measDark3, 
						oItem.measBright0, oItem.measBright1, oItem.measBright2, oItem.measBright3, 
						oItem.refGain, oItem.refDark, oItem.refBright);
				}
			}

			return stringBuilder.ToString();
		}
    }
}
