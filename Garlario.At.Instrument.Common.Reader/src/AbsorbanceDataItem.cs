/*
 * Serializes one absorbance sample to and from a byte stream: a two-part ticker (overflow count
 * plus counter), a measurement count and a reference count. It can also read a whole run of such
 * samples from the rest of a stream. Every field passes through Endian.Reverse on both write and
 * read, so the two directions stay symmetric only while they keep the same field order.
 * ArrayFromBinary splits the stream using SizeOf, which learns the record length once by
 * serializing a default instance.
 */
using System;
using System.IO;

using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
    /// <summary>
    /// Basic packet structure for Absorbance data (after Ratio calculation in embedded code)
    /// </summary>
    public struct AbsorbanceDataItem
    {
		/// <summary>
		/// -1 marks the size as not yet computed; the getter replaces it with the measured length
		/// on first use.
		/// </summary>
		private static int m_SizeOf = -1;
		public static int SizeOf 
		{
			get 
			{ 
				if (m_SizeOf< 0)
				{
					// Create instance and get binary struct size
					AbsorbanceDataItem oItem = new AbsorbanceDataItem();
					// One uint plus three ushorts serialize to 10 bytes, so this yields 10 unless
					// fields are added or their types change.
					byte[] binArray = oItem.ToBinary();
					m_SizeOf = binArray.Length;
				}
				return m_SizeOf;
			}
		}
		
		public uint tickerOverflows;
        public ushort tickerCounter;
        public ushort measCount;
        public ushort refCount;

		/// <summary>
		/// Field order here is the wire layout and must match FromBinary(BinaryReader) exactly.
		/// </summary>
		public void ToBinary(BinaryWriter binWriter)
		{
			//currently corporate for little endian
			binWriter.Write(Endian.Reverse(tickerOverflows));
			binWriter.Write(Endian.Reverse(tickerCounter));
			binWriter.Write(Endian.Reverse(measCount));
			binWriter.Write(Endian.Reverse(refCount));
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
		/// Reads in the same order ToBinary writes and leaves the reader just past this record, so
		/// consecutive calls walk a run of samples.
		/// </summary>
		public void FromBinary(BinaryReader binReader)
		{
			// currently corporate little endian
			tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			tickerCounter   = Endian.Reverse(binReader.ReadUInt16());
			measCount       = Endian.Reverse(binReader.ReadUInt16());
			refCount        = Endian.Reverse(binReader.ReadUInt16());
		}
		
		public void FromBinary(byte[] binArray)
		{
			MemoryStream memStream;
			BinaryReader binReader;

			memStream = new MemoryStream(binArray);
            binReader = new BinaryReader(memStream);

            FromBinary(binReader);
		}

        public static AbsorbanceDataItem[] ArrayFromBinary(BinaryReader binReader)
        {
            // Item count is the bytes remaining after the current position divided by the record
            // size, rounded down: 25 remaining bytes with SizeOf 10 give 2 items, and the last 5
            // bytes stay unread.
            int iLength = (int)(binReader.BaseStream.Length -
                binReader.BaseStream.Position) / SizeOf;

            AbsorbanceDataItem[] dataItems = new AbsorbanceDataItem[iLength];
            for (int ii = 0; ii < iLength; ii++)
            {
                // Array elements of a struct type are variables, so FromBinary fills each one in
                // place with no instance created first.
                dataItems[ii].FromBinary(binReader);
            }
            return dataItems;
        }

        public static AbsorbanceDataItem[] ArrayFromBinary(byte[] bytesArray, int iOffset)
        {
            MemoryStream memStream;
            BinaryReader binReader;

            memStream = new MemoryStream(bytesArray);
            binReader = new BinaryReader(memStream);

            // Skipping iOffset bytes first means the length calculation counts only the bytes from
            // the offset onward.
            memStream.Position = iOffset;
            return ArrayFromBinary(binReader);
        }

        /// <summary>
        /// Convert ticker values function
        /// </summary>
        public delegate int ConvertTickerDelegate(uint nOverflows, ushort nCounter);
    }
}
