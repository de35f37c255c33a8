/*
 * Holds one fixed-size record of ticker values and gain, dark and bright readings for a
 * measurement and a reference channel, and converts it to and from a byte stream. Each field is
 * written and read in declaration order and passes through Endian.Reverse both ways, so ToBinary
 * and FromBinary must keep the same order. ArrayFromBinary uses SizeOf to split the rest of a
 * stream into consecutive records.
 */
using System;
using System.IO;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
	public struct AbsorbancePrepareDataItem
	{
		public UInt32 tickerOverflows;
		public UInt16 tickerCounter;
		public UInt16 measGain;
		public UInt16 measDark;
		public UInt16 measBright;
		public UInt16 refGain;
		public UInt16 refDark;
		public UInt16 refBright;

		/// <summary>
		/// Computed once by serializing a default instance, so it always matches the byte count
		/// ToBinary writes, then cached in m_SizeOf.
		/// </summary>
		public static int SizeOf 
		{
			get { 
				if (m_SizeOf < 0)
				{
					var dummy = new AbsorbancePrepareDataItem();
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
			binWriter.Write(Endian.Reverse(measGain));
			binWriter.Write(Endian.Reverse(measDark));
			binWriter.Write(Endian.Reverse(measBright));
			binWriter.Write(Endian.Reverse(refGain));
			binWriter.Write(Endian.Reverse(refDark));
			binWriter.Write(Endian.Reverse(refBright));
		}
		
		public byte[] ToBinary()
		{
			var ms = new MemoryStream();
			var binWriter = new BinaryWriter(ms);
			
			ToBinary(binWriter);
			return ms.ToArray();
		}

		public void FromBinary(BinaryReader binReader)
		{
			tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			tickerCounter = Endian.Reverse(binReader.ReadUInt16());
			measGain = Endian.Reverse(binReader.ReadUInt16());
			measDark = Endian.Reverse(binReader.ReadUInt16());
			measBright = Endian.Reverse(binReader.ReadUInt16());
			refGain = Endian.Reverse(binReader.ReadUInt16());
			refDark = Endian.Reverse(binReader.ReadUInt16());
			refBright = Endian.Reverse(binReader.ReadUInt16());
		}
		
		public void FromBinary(byte[] binArray)
		{
			var ms = new MemoryStream(binArray);
			var binReader = new BinaryReader(ms);
			
			FromBinary(binReader);
		}

		public static AbsorbancePrepareDataItem[] ArrayFromBinary(BinaryReader binReader)
		{
			// Counts whole records from the current position to the end, and a trailing partial
			// record is left unread: 40 bytes left with a SizeOf of 18 gives 2 items. The stream
			// must support Length.
			int numOfItems = (int)(binReader.BaseStream.Length - binReader.BaseStream.Position) / SizeOf;
			AbsorbancePrepareDataItem[] dataItems = new AbsorbancePrepareDataItem[numOfItems];
			// Calling FromBinary on the array element itself fills the stored struct in place.
			for(int i = 0; i < numOfItems; ++i)
				dataItems[i].FromBinary(binReader);

			return dataItems;
		}

		public static AbsorbancePrepareDataItem[] ArrayFromBinary(byte[] bytesArray, int iOffset)
		{
			var ms = new MemoryStream(bytesArray);
			var binReader = new BinaryReader(ms);
			// Counting starts at iOffset, so the bytes before it are skipped.
			ms.Position = iOffset;

			return ArrayFromBinary(binReader);
		}

		/// <summary>
		/// A negative value marks the size as not yet computed.
		/// </summary>
		private static int m_SizeOf = -1;
	}
}
