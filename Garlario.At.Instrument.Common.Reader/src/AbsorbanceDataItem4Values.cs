/*
 * Serializes a sample that carries four measurement counts in a fixed array between the ticker
 * counter and the reference count, using the same ticker and Endian.Reverse scheme as the
 * single-count sample. Because it is a class, ArrayFromBinary creates each element before filling
 * it, and each instance owns its own measCounts array. The record length used to split a stream
 * into items is a fixed constant rather than a measured one.
 */
using System;
using System.IO;

using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
    /// <summary>
    /// Basic packet structure for Absorbance data (after Ratio calculation in embedded code)
    /// </summary>
    public class AbsorbanceDataItem4Values
    {
            /// <summary>
            /// 16 = 4 (uint ticker overflows) + 2 (ticker counter) + 4 × 2 (measurement counts) + 2
            /// (reference count); it must be updated by hand if the layout or the length of
            /// measCounts changes.
            /// </summary>
            private static int m_SizeOf = 16;
            public static int SizeOf 
        {
            get 
            { 
                return m_SizeOf;
            }
        }
        
        public uint tickerOverflows;
        public ushort tickerCounter ;
        /// <summary>
        /// ToBinary and FromBinary both loop over this array's actual length, so an array of
        /// another length changes the record size while SizeOf stays 16.
        /// </summary>
        public ushort[] measCounts = new ushort[4];
        public ushort refCount; 

        public void ToBinary(BinaryWriter binWriter)
        {
            //currently corporate for little endian
            binWriter.Write(Endian.Reverse(tickerOverflows));
            binWriter.Write(Endian.Reverse(tickerCounter));
            // Counts go out in index order 0 to 3 and are read back in the same order.
            foreach(ushort value in measCounts)
                binWriter.Write(Endian.Reverse(value));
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
        public void FromBinary(BinaryReader binReader)
        {
            // currently corporate little endian
            tickerOverflows     = Endian.Reverse(binReader.ReadUInt32());
            tickerCounter       = Endian.Reverse(binReader.ReadUInt16());
            for (int ii=0; ii < measCounts.Length; ii++)
                measCounts[ii]  = Endian.Reverse(binReader.ReadUInt16());
            refCount            = Endian.Reverse(binReader.ReadUInt16());
        }
        
        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream;
            BinaryReader binReader;

            memStream = new MemoryStream(binArray);
            binReader = new BinaryReader(memStream);
            
            FromBinary(binReader);
        }

        public static AbsorbanceDataItem4Values[] ArrayFromBinary(BinaryReader binReader)
        {
            // For example, 40 remaining bytes / 16 gives 2 items, and the 8 trailing bytes are
            // left unread.
            int iLength = (int)(binReader.BaseStream.Length -
                binReader.BaseStream.Position) / SizeOf;

            AbsorbanceDataItem4Values[] dataItems = new AbsorbanceDataItem4Values[iLength];
            for (int ii=0; ii < iLength; ii++)
            {
                // Slots of a new class array start as null, so an instance has to exist before
                // FromBinary can fill it.
                dataItems[ii] = new AbsorbanceDataItem4Values();
                dataItems[ii].FromBinary(binReader);
            }
            return dataItems;
        }
        
        public static AbsorbanceDataItem4Values[] ArrayFromBinary(byte[] bytesArray, int iOffset)
        {
            MemoryStream memStream;
            BinaryReader binReader;

            memStream = new MemoryStream(bytesArray);
            binReader = new BinaryReader(memStream);

            // The offset lets a caller skip bytes that precede the items, and only the bytes from
            // there on are divided into records.
            memStream.Position = iOffset;
            return ArrayFromBinary(binReader);
        }
    }
}
