/*
 * Holds one fluorescence sample, a ticker pair plus measurement and reference counts, and converts
 * it to and from a byte stream in declaration order with Endian.Reverse on each field. The packet
 * types read their item lists through ArrayFromBinary, which splits the rest of a stream into
 * SizeOf-sized records.
 */
using System;
using System.IO;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
	public struct FluorescenceDataItem
	{
		public UInt32 tickerOverflows;
		public UInt16 tickerCounter;
		public UInt16 measCount;
		public UInt16 refCount;

		/// <summary>
		/// Serializes a default instance once and caches the length, keeping it equal to what
		/// ToBinary writes.
		/// </summary>
		public static int SizeOf 
		{
			get { 
				if (m_SizeOf < 0)
				{
					var dummy = new FluorescenceDataItem();
					byte[] dummyBytes = dummy.ToBinary();
					m_SizeOf = dummyBytes.Length;
				}
				return m_SizeOf;
			}
		}
		
		public void ToBinary(BinaryWriter binWriter)
		{
			binWriter.Write(Endian.Reverse(tickerOverflows));
			binWriter.Write(Endian.Reverse(tickerCounter));
			binWriter.Write(Endian.Reverse(measCount));
			binWriter.Write(Endian.Reverse(refCount));
		}
		
		public byte[] ToBinary()
		{
			var ms = new MemoryStream();
			var binWriter = new BinaryWriter(ms);
			
			ToBinary(binWriter);
			return ms.ToArray();
		}

		/// <summary>
		/// Private, but ArrayFromBinary can still call it because it is in the same type.
		/// </summary>
		private void FromBinary(BinaryReader binReader)
		{
			tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			tickerCounter = Endian.Reverse(binReader.ReadUInt16());
			measCount = Endian.Reverse(binReader.ReadUInt16());
			refCount = Endian.Reverse(binReader.ReadUInt16());
		}
		
		/// <summary>
		/// Reads from the start of binArray, and bytes past one record are ignored.
		/// </summary>
		public void FromBinary(byte[] binArray)
		{
			var ms = new MemoryStream(binArray);
			var binReader = new BinaryReader(ms);
			
			FromBinary(binReader);
		}

		/// <summary>
		/// Used by the debug descriptions to turn an overflow count and a counter into one
		/// displayed value, labelled in ms.
		/// </summary>
		public delegate int ConvertTickerDelegate(uint nOverflows, ushort nCounter);

		public static FluorescenceDataItem[] ArrayFromBinary(BinaryReader binReader)
		{
			// Reads whole records only, and any trailing bytes shorter than SizeOf stay in the
			// stream.
			int numOfItems = (int)(binReader.BaseStream.Length - binReader.BaseStream.Position) / SizeOf;
			FluorescenceDataItem[] dataItems = new FluorescenceDataItem[numOfItems];
			for(int i = 0; i < numOfItems; ++i)
				dataItems[i].FromBinary(binReader);

			return dataItems;
		}

		public static FluorescenceDataItem[] ArrayFromBinary(byte[] bytesArray, int iOffset)
		{
			var ms = new MemoryStream(bytesArray);
			var binReader = new BinaryReader(ms);
			ms.Position = iOffset;

			return ArrayFromBinary(binReader);
		}

		private static int m_SizeOf = -1;
	}
}
