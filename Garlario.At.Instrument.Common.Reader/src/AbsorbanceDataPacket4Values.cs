/*
 * Holds a packet variant whose samples each carry four measurement counts: the same label and
 * wavelength header as the single-count packet, followed by AbsorbanceDataItem4Values records that
 * fill the rest of the stream. Samples are exposed through DataItems4Values, while the DataItems
 * property returns null. Reading relies on AbsorbanceDataItem4Values.ArrayFromBinary and its fixed
 * 16-byte record length. GetDebugDescription prints the four counts of each sample on one
 * delimited line.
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
    public struct AbsorbanceDataPacket4Values : IAbsorbanceDataPacket4Values
    {
        public ushort labelNumber;
        public ushort exWavelength;
        public AbsorbanceDataItem4Values[] dataItems;

        #region IAbsorbanceDataPacket Properties
        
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
        
        /// <summary>
        /// Always null here; code holding this packet has to read DataItems4Values to reach the
        /// samples.
        /// </summary>
        public AbsorbanceDataItem[] DataItems
        {
            get { return null; }
        }
        
        public AbsorbanceDataItem4Values[] DataItems4Values
        {
            get { return dataItems; }
        }
        
        #endregion IAbsorbanceDataPacket Properties
        
        /// <summary>
        /// Writes the 4-byte header and then each item's 16-byte record, so n items make 4 + 16n
        /// bytes.
        /// </summary>
        public void ToBinary(BinaryWriter binWriter)
        {
            //currently corporate for little endian
            binWriter.Write(Endian.Reverse(labelNumber));
            binWriter.Write(Endian.Reverse(exWavelength));
            foreach (AbsorbanceDataItem4Values dataItem in dataItems)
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
            // Item count is the remaining bytes / 16: a 36-byte packet gives 4 header bytes and
            // then 2 items.
            dataItems       = AbsorbanceDataItem4Values.ArrayFromBinary(binReader);    
        }
        
        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream;
            BinaryReader binReader;

            memStream = new MemoryStream(binArray);
            binReader = new BinaryReader(memStream);

            FromBinary(binReader);
        }
        
        /// <summary>
        /// Takes the interface, so any IAbsorbanceDataPacket4Values can be dumped; samples come
        /// from DataItems4Values, not DataItems.
        /// </summary>
        public static string GetDebugDescription(IAbsorbanceDataPacket4Values oDataPacket,
            string sDelimiter, AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
        {
            StringBuilder stringBuilder;
            stringBuilder = new StringBuilder();
            stringBuilder.Append("Abs Datas: ");
            stringBuilder.Append(sDelimiter);
            stringBuilder.AppendFormat("Label={0}", oDataPacket.LabelNumber);
            stringBuilder.Append(sDelimiter);
            stringBuilder.AppendFormat("ExWL={0}", oDataPacket.ExWavelength);
            stringBuilder.Append(sDelimiter);
            stringBuilder.Append("Data: ");

            
            foreach(AbsorbanceDataItem4Values oDataItem in oDataPacket.DataItems4Values)
            {
                // With a converter, the ticker pair collapses to one converted value labelled in
                // ms; otherwise the raw counter and the overflow count appear separately.
                if (oTickerConverter != null)
                {
                    stringBuilder.Append(sDelimiter);
                    // Indexes 0 to 3 directly, so every item's measCounts needs at least four
                    // entries.
                    stringBuilder.AppendFormat("MeasCounts={0}; {1}; {2}; {3}, RefCount={4}, Ticker(ms)={5}", 
                        oDataItem.measCounts[0], oDataItem.measCounts[1], 
                        oDataItem.measCounts[2],oDataItem.measCounts[3], oDataItem.refCount, 
                        oTickerConverter(oDataItem.tickerOverflows, oDataItem.tickerCounter));
                }
                else
                {
                    stringBuilder.Append(sDelimiter);
                    stringBuilder.AppendFormat("MeasCounts={0}; {1}; {2}; {3}, RefCount={4}, Ticker={5}, TickerOverflows={6}", 
                        oDataItem.measCounts[0], oDataItem.measCounts[1], 
                        oDataItem.measCounts[2], oDataItem.measCounts[3], oDataItem.refCount, 
                        oDataItem.tickerCounter, oDataItem.tickerOverflows);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
