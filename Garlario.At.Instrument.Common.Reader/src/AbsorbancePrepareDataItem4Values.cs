/*
 * Serializes one prepare-stage sample with four channels: the two-part ticker, then gain, dark and
 * bright values for each of four measurement channels and for one reference channel. Every value
 * passes through Endian.Reverse in both directions. ArrayFromBinary splits the remaining stream
 * into records of SizeOf bytes, a length learned once by serializing a default instance. Because
 * it is a class, each array slot is created before it is filled.
 */
using System;
using System.IO;

using Garlario.At.Common.Data;


namespace Garlario.At.Instrument.Common.Reader
{
	public class AbsorbancePrepareDataItem4Values
	{
		/// <summary>
		/// -1 means not yet measured; the first read of SizeOf replaces it and later reads reuse
		/// the stored value.
		/// </summary>
		private static int m_SizeOf = -1;
		public static int SizeOf 
		{
			get 
			{ 
				if (m_SizeOf< 0)
				{
					// Create instance and get binary struct size
					AbsorbancePrepareDataItem4Values oItem = new AbsorbancePrepareDataItem4Values();
					byte[] binArray = oItem.ToBinary();
					// One 4-byte uint plus sixteen 2-byte ushorts gives 36 bytes.
					m_SizeOf = binArray.Length;
				}
				return m_SizeOf;
			}
		}
	
		public uint tickerOverflows;
		public ushort tickerCounter;
		public ushort measGain0; 
		public ushort measGain1; 
		public ushort measGain2; 
		public ushort measGain3; 
		public ushort measDark0; 
		public ushort measDark1; 
		public ushort measDark2; 
		public ushort measDark3; 
		public ushort measBright0; 
		public ushort measBright1; 
		public ushort measBright2; 
		public ushort measBright3; 
		public ushort refGain; 
		public ushort refDark; 
		public ushort refBright; 

		/// <summary>
		/// Order is the ticker pair, then all four gains, four darks and four brights (grouped by
		/// quantity, not by channel), then the reference gain, dark and bright.
		/// </summary>
		public void ToBinary(BinaryWriter binWriter)
		{
			//currently corporate for little endian
			binWriter.Write(Endian.Reverse(tickerOverflows));
			binWriter.Write(Endian.Reverse(tickerCounter));
			binWriter.Write(Endian.Reverse(measGain0));
			binWriter.Write(Endian.Reverse(measGain1));
			binWriter.Write(Endian.Reverse(measGain2));
			binWriter.Write(Endian.Reverse(measGain3));
			binWriter.Write(Endian.Reverse(measDark0));
			binWriter.Write(Endian.Reverse(measDark1));
			binWriter.Write(Endian.Reverse(measDark2));
			binWriter.Write(Endian.Reverse(measDark3));
			binWriter.Write(Endian.Reverse(measBright0));
			binWriter.Write(Endian.Reverse(measBright1));
			binWriter.Write(Endian.Reverse(measBright2));
			binWriter.Write(Endian.Reverse(measBright3));
			binWriter.Write(Endian.Reverse(refGain));
			binWriter.Write(Endian.Reverse(refDark));
			binWriter.Write(Endian.Reverse(refBright));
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
		/// <summary>
		/// Reordering a line here without the same change in ToBinary swaps values silently instead
		/// of failing, since every field after the ticker has the same size.
		/// </summary>
		public void FromBinary(BinaryReader binReader)
		{
			// currently corporate little endian
			tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			tickerCounter = Endian.Reverse(binReader.ReadUInt16());
			measGain0 = Endian.Reverse(binReader.ReadUInt16());
			measGain1 = Endian.Reverse(binReader.ReadUInt16());
			measGain2 = Endian.Reverse(binReader.ReadUInt16());
			measGain3 = Endian.Reverse(binReader.ReadUInt16());
			measDark0 = Endian.Reverse(binReader.ReadUInt16());
			measDark1 = Endian.Reverse(binReader.ReadUInt16());
			measDark2 = Endian.Reverse(binReader.ReadUInt16());
			measDark3 = Endian.Reverse(binReader.ReadUInt16());
			measBright0 = Endian.Reverse(binReader.ReadUInt16());
			measBright1 = Endian.Reverse(binReader.ReadUInt16());
			measBright2 = Endian.Reverse(binReader.ReadUInt16());
			measBright3 = Endian.Reverse(binReader.ReadUInt16());
			refGain = Endian.Reverse(binReader.ReadUInt16());
			refDark = Endian.Reverse(binReader.ReadUInt16());
			refBright = Endian.Reverse(binReader.ReadUInt16());
		}
		
		public void FromBinary(byte[] binArray)
		{
			MemoryStream memStream;
			BinaryReader binReader;

			memStream = new MemoryStream(binArray);
			binReader = new BinaryReader(memStream);
			
			FromBinary(binReader);
		}

		public static AbsorbancePrepareDataItem4Values[] ArrayFromBinary(BinaryReader binReader)
		{
			// For example, 80 remaining bytes / 36 gives 2 records, and 8 bytes are left unread.
			int iLength = (int)(binReader.BaseStream.Length -
				binReader.BaseStream.Position) / SizeOf;

			AbsorbancePrepareDataItem4Values[] dataItems = new AbsorbancePrepareDataItem4Values[iLength];
			for (int ii=0; ii < iLength; ii++)
			{
				// New class array slots are null, so each record needs an instance before
				// FromBinary can fill it.
				dataItems[ii] = new AbsorbancePrepareDataItem4Values();
				dataItems[ii].FromBinary(binReader);
			}
			return dataItems;
		}
		
		public static AbsorbancePrepareDataItem4Values[] ArrayFromBinary(byte[] bytesArray, int iOffset)
		{
			MemoryStream memStream;
			BinaryReader binReader;

			memStream = new MemoryStream(bytesArray);
			binReader = new BinaryReader(memStream);

			// The offset moves the stream past leading bytes, so only what follows is divided into
			// 36-byte records.
			memStream.Position = iOffset;
			return ArrayFromBinary(binReader);
		}

	}
}
