/*
 * Defines the binary records exchanged with the reader and the contracts around them. Each record
 * struct writes its fields with BinaryWriter through Endian.Reverse and reads them back in the
 * same order with BinaryReader. A lazily cached SizeOf measures the bytes ToBinary emits for a
 * default instance. Packet parsers read a fixed header and hand the remaining bytes to an item
 * type's ArrayFromBinary, which slices them into as many whole records as fit. GetDebugDescription
 * methods turn a parsed packet into one delimited text line, optionally converting the raw ticker
 * pair through a delegate the caller supplies.
 */
using System;
using System.IO;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
    /// <summary>
    /// One luminescence reading: a data count paired with ticker overflow and counter values. The
    /// declaration order of the fields is also their wire order.
    /// </summary>
    public struct LuminescenceDataItem
    {
       
        #region Properties

        /// <summary>
        /// -1 marks the size as not yet measured. A real size is zero or more, so the first SizeOf
        /// call fills this in and later calls reuse it.
        /// </summary>
        static int m_SizeOf = -1;
        /// <summary>
        /// Serializes a default instance and returns its length, so the value always matches what
        /// ToBinary writes. If Endian.Reverse keeps each field's type, that is 4 + 2 + 4 = 10
        /// bytes.
        /// </summary>
        public static int SizeOf
        {
            get
            {
                if (m_SizeOf < 0)
                {
                    LuminescenceDataItem item = new LuminescenceDataItem();
                    byte[] bytesArray = item.ToBinary();
                    m_SizeOf = bytesArray.Length;
                }
                return m_SizeOf;
            }
        }


        public uint   tickerOverflows;
        public ushort tickerCounter;
        public int    dataCount;

        #endregion

        /// <summary>
        /// Writes tickerOverflows, tickerCounter and dataCount in that order. FromBinary and
        /// ArrayFromBinary read the same order, so a field change must be made in all three places.
        /// </summary>
        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter binWriter = new BinaryWriter(memStream);

            binWriter.Write( Endian.Reverse(tickerOverflows));
            binWriter.Write( Endian.Reverse(tickerCounter));
            binWriter.Write( Endian.Reverse(dataCount));

            return memStream.ToArray();
        }

        /// <summary>
        /// Reads from position 0 and ignores any bytes after the first record. An array shorter
        /// than one record makes BinaryReader throw EndOfStreamException.
        /// </summary>
        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);
            BinaryReader binReader = new BinaryReader(memStream);

            tickerOverflows     = Endian.Reverse(binReader.ReadUInt32());
            tickerCounter       = Endian.Reverse(binReader.ReadUInt16());
            dataCount           = Endian.Reverse(binReader.ReadInt32());
        }

        //This function is a special case to be able to parse multiple
        //instances of LuminescenceDataItem without specifying in a packet

        public static LuminescenceDataItem[] ArrayFromBinary(byte[] bytesArray, int iOffset)
        {
            // Only whole records count and trailing bytes are dropped. With 10-byte records, 35
            // bytes and offset 4 give (35 - 4) / 10 = 3 items, read from bytes 4 to 33. An offset
            // past the end gives zero items when the shortfall is under one record. A larger
            // shortfall gives a negative count, and the array allocation throws on it.
            int nNumberOfItems = (bytesArray.Length - iOffset) / SizeOf;

            LuminescenceDataItem[] items = 
                new LuminescenceDataItem[nNumberOfItems];

            MemoryStream memStream = new MemoryStream(bytesArray);
            BinaryReader binReader = new BinaryReader(memStream);

            // Skips the header the caller has already parsed. The stream spans the whole array, so
            // the offset is counted from the array's first byte.
            memStream.Position = iOffset;

            for(int i = 0; i < nNumberOfItems; i++)
            {
                items[i].tickerOverflows    = Endian.Reverse(binReader.ReadUInt32());
                items[i].tickerCounter      = Endian.Reverse(binReader.ReadUInt16());
                items[i].dataCount          = Endian.Reverse(binReader.ReadInt32());
            }

            return items;
        }

        /// <summary>
        /// Lets GetDebugDescription show a converted ticker. It receives an item's overflow and
        /// counter values and returns the int that is printed as Ticker(ms).
        /// </summary>
        public delegate int ConvertTickerDelegate(uint nOverflows, ushort nCounter);

	}

    

    /// <summary>
    /// A label and emission wavelength header followed by a variable number of LuminescenceDataItem
    /// records that fill the rest of the buffer.
    /// </summary>
    public struct LuminescenceDataPacket
    {
        #region Properties

        static int m_SizeOf = -1;
        /// <summary>
        /// Measures only the two-ushort header, because ToBinary does not write dataItems.
        /// </summary>
        public static int SizeOf
        {
            get
            {
                if (m_SizeOf < 0)
                {
                    LuminescenceDataPacket item = new LuminescenceDataPacket();
                    byte[] bytesArray = item.ToBinary();
                    m_SizeOf = bytesArray.Length;
                }
                return m_SizeOf;
            }
        }

        public ushort label;
        public ushort emWavelength;
        public LuminescenceDataItem[] dataItems;
        #endregion

        /// <summary>
        /// Emits the header alone. Parsing this output with FromBinary therefore yields an empty
        /// item array: (4 - 4) / 10 = 0 items.
        /// </summary>
        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter binWriter = new BinaryWriter(memStream);

            binWriter.Write( Endian.Reverse(label));
            binWriter.Write( Endian.Reverse(emWavelength));

            return memStream.ToArray();
        }

        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);
            BinaryReader binReader = new BinaryReader(memStream);

            label           = Endian.Reverse(binReader.ReadUInt16());
            emWavelength    = Endian.Reverse(binReader.ReadUInt16());

            // Everything from the reader's current position, just after the header, is taken as
            // item records.
            dataItems = LuminescenceDataItem.ArrayFromBinary(
                binArray, (int)memStream.Position);
        }

        /// <summary>
        /// Builds one delimited line holding the header fields and then one entry per item.
        /// dataItems must be non-null, as FromBinary leaves it; on a default packet it is null and
        /// the foreach throws.
        /// </summary>
        public static string GetDebugDescription(
            LuminescenceDataPacket oDataPacket, 
            string sDelimiter,
            LuminescenceDataItem.ConvertTickerDelegate oTickerConverter)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Lumi Datas: ");
            sb.Append(sDelimiter);
            sb.AppendFormat("Label={0}",oDataPacket.label);
            sb.Append(sDelimiter);
            sb.AppendFormat("EmWL={0}",oDataPacket.emWavelength);
            sb.Append(sDelimiter);
            sb.Append("Data: ");

            foreach(LuminescenceDataItem item in oDataPacket.dataItems)
            {
                // With a converter, the two ticker parts are folded into one millisecond value.
                // Without one, both raw parts are printed.
                if(oTickerConverter != null)
                {
                    sb.Append(sDelimiter);
                    sb.AppendFormat(
                        "DataCount={0}, Ticker(ms)={1}",
                        item.dataCount,
                        oTickerConverter(item.tickerOverflows, item.tickerCounter));
                }
                else
                {
                    sb.Append(sDelimiter);
                    sb.AppendFormat(
                        "DataCount={0}, Ticker={1}, TickerOverflows={2}",
                        item.dataCount,
                        item.tickerCounter,
                        item.tickerOverflows);
                }
            }
            return sb.ToString();
        }


    }

    /// <summary>
    /// Same layout as LuminescenceDataPacket with an emission attenuation byte after the
    /// wavelength, so the item records start one byte later.
    /// </summary>
    public struct LuminescenceDataPacketEx1
    {
        #region Properties

        static int m_SizeOf = -1;
        /// <summary>
        /// Measures the five-byte header only (two ushorts and a byte), since dataItems are not
        /// serialized.
        /// </summary>
        public static int SizeOf
        {
            get
            {
                if (m_SizeOf < 0)
                {
                    LuminescenceDataPacketEx1 item = new LuminescenceDataPacketEx1();
                    byte[] bytesArray = item.ToBinary();
                    m_SizeOf = bytesArray.Length;
                }
                return m_SizeOf;
            }
        }

        public ushort label;
        public ushort emWavelength;
        public byte emAttenuation;
        public LuminescenceDataItem[] dataItems;
        #endregion

        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter binWriter = new BinaryWriter(memStream);

            binWriter.Write( Endian.Reverse(label));
            binWriter.Write( Endian.Reverse(emWavelength));
            // A single byte has no byte order, so it is written without Endian.Reverse. FromBinary
            // reads it back the same way.
            binWriter.Write( emAttenuation );

            return memStream.ToArray();
        }

        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);
            BinaryReader binReader = new BinaryReader(memStream);

            label           = Endian.Reverse(binReader.ReadUInt16());
            emWavelength    = Endian.Reverse(binReader.ReadUInt16());
            emAttenuation   = binReader.ReadByte();

            // Position is 5 here, just past the attenuation byte, which is where the item records
            // begin.
            dataItems = LuminescenceDataItem.ArrayFromBinary(
                binArray, (int)memStream.Position);
        }

        /// <summary>
        /// Same output as the LuminescenceDataPacket version with an added Atten field. dataItems
        /// must likewise be non-null.
        /// </summary>
        public static string GetDebugDescription(
            LuminescenceDataPacketEx1 oDataPacket, 
            string sDelimiter,
            LuminescenceDataItem.ConvertTickerDelegate oTickerConverter)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Lumi Datas: ");
            sb.Append(sDelimiter);
            sb.AppendFormat("Label={0}",oDataPacket.label);
            sb.Append(sDelimiter);
            sb.AppendFormat("EmWL={0}",oDataPacket.emWavelength);
            sb.Append(sDelimiter);
            sb.AppendFormat("Atten={0}",oDataPacket.emAttenuation);
            sb.Append(sDelimiter);
            sb.Append("Data: ");

            foreach(LuminescenceDataItem item in oDataPacket.dataItems)
            {
                if(oTickerConverter != null)
                {
                    sb.Append(sDelimiter);
                    sb.AppendFormat(
                        "DataCount={0}, Ticker(ms)={1}",
                        item.dataCount,
                        oTickerConverter(item.tickerOverflows, item.tickerCounter));
                }
                else
                {
                    sb.Append(sDelimiter);
                    sb.AppendFormat(
                        "DataCount={0}, Ticker={1}, TickerOverflows={2}",
                        item.dataCount,
                        item.tickerCounter,
                        item.tickerOverflows);
                }
            }
            return sb.ToString();
        }


    }


    /// <summary>
    /// Absorbance packet whose items each carry four measurement counts. Unlike the luminescence
    /// packets it also serializes its items. Its core methods work on a BinaryReader or
    /// BinaryWriter, so the packet can sit inside a larger stream.
    /// </summary>
    public struct AbsorbanceMultiDataPacket4Values : IAbsorbanceMultiDataPacket4Values
    {
        /// <summary>
        /// Declared first but sent third: the wire order is labelNumber, exWavelength, numPackets.
        /// </summary>
        public ushort numPackets;
        public ushort labelNumber;
        public ushort exWavelength;
        public AbsorbanceDataItem4Values[] dataItems;

        #region Public Properties

        public ushort NumberOfPackets
        {
            get { return (numPackets); }
            set { numPackets = value;}
        }
        public ushort LabelNumber
        {
            get { return (labelNumber); }
            set { labelNumber = value; }
        }
        public ushort ExWavelength
        {
            get { return (exWavelength);}
            set { exWavelength = value;}
        }
        /// <summary>
        /// Always null, because this packet holds only four-value items, which callers read from
        /// DataItems4Values. The member exists because the interface inherits it from
        /// IAbsorbanceDataPacket.
        /// </summary>
        public AbsorbanceDataItem[] DataItems
        {
            get { return (null); }
        }
        public AbsorbanceDataItem4Values[] DataItems4Values
        {
            get { return (dataItems);}
        }

        #endregion

        #region IReaderDataPacket Members


        /// <summary>
        /// Writes the three-ushort header, then each item through its own ToBinary onto the same
        /// writer. dataItems must be non-null. numPackets is written as stored and is not compared
        /// with the item count.
        /// </summary>
        public void ToBinary(System.IO.BinaryWriter binWriter)
        {
			binWriter.Write( Endian.Reverse(labelNumber));
			binWriter.Write( Endian.Reverse(exWavelength));
			binWriter.Write( Endian.Reverse(numPackets));
           
            foreach(AbsorbanceDataItem4Values dataItem in dataItems)
            {
                dataItem.ToBinary(binWriter);
            }
        }

        /// <summary>
        /// Wraps the stream overload in a MemoryStream and returns the bytes written.
        /// </summary>
        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter binWriter = new BinaryWriter(memStream);

            ToBinary(binWriter);

            return memStream.ToArray();
        }

        /// <summary>
        /// Reads the header in the order ToBinary wrote it. It then leaves item parsing to
        /// AbsorbanceDataItem4Values.ArrayFromBinary on the same reader; numPackets is not passed
        /// to it.
        /// </summary>
        public void FromBinary(System.IO.BinaryReader binReader)
        {
			labelNumber     = Endian.Reverse(binReader.ReadUInt16());
			exWavelength    = Endian.Reverse(binReader.ReadUInt16());
            numPackets      = Endian.Reverse(binReader.ReadUInt16());
            dataItems       = AbsorbanceDataItem4Values.ArrayFromBinary(binReader);
        }

        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);
            BinaryReader binReader = new BinaryReader(memStream);

            FromBinary(binReader);
        }

        /// <summary>
        /// Method to retrieve a string containing a dump of the objects value
        /// it is unrelated to avoid dependencies
        /// </summary>
        /// <param name="oDataPacket">DataPacket with value</param>
        /// <param name="sDelimiter">Custom divider/Delimiter</param>
        /// <param name="oTickerConverter">Ticker converter routine</param>
        /// <returns>String with a dump of the values</returns>
        public static string GetDebugDescription(
            IAbsorbanceMultiDataPacket4Values oDataPacket,
            string sDelimiter,
            AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Abs Datas: ");
            sb.Append(sDelimiter);
            sb.AppendFormat("Packets={0}",oDataPacket.NumberOfPackets);
            sb.Append(sDelimiter);
            sb.AppendFormat("Label={0}",oDataPacket.LabelNumber);
            sb.Append(sDelimiter);
            sb.AppendFormat("ExWL={0}",oDataPacket.ExWavelength);
            sb.Append(sDelimiter);
            sb.Append("Data: ");

            // DataItems4Values must be non-null, and each item needs at least four measCounts,
            // since indexes 0 to 3 are read.
            foreach( AbsorbanceDataItem4Values item in oDataPacket.DataItems4Values)
            {
                // The converter here is AbsorbanceDataItem's delegate type, a different type from
                // LuminescenceDataItem.ConvertTickerDelegate.
                if(oTickerConverter != null)
                {
                    sb.Append(sDelimiter);
                    sb.AppendFormat(
                        "MeasCounts={0}; {1}; {2}; {3}, RefCount={4}, Ticker(ms)={5}",
                        item.measCounts[0],
                        item.measCounts[1],
                        item.measCounts[2],
                        item.measCounts[3],
                        item.refCount,
                        oTickerConverter(item.tickerOverflows, item.tickerCounter));
                }
                else
                {
                    sb.Append(sDelimiter);
                    sb.AppendFormat(
                        "MeasCounts={0}; {1}; {2}; {3}, RefCount={4}, Ticker={5}, TickerOverflows={6}",
                        item.measCounts[0],
                        item.measCounts[1],
                        item.measCounts[2],
                        item.measCounts[3],
                        item.refCount,
                        item.tickerCounter,
                        item.tickerOverflows);
                }
            }
            return sb.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Receives measurement data typed as object, so the sender and the handler must agree on the
    /// runtime payload type.
    /// </summary>
    public interface IHandleMeasurementData
    {
        void HandlePrepareData( object data );
		void CleanUpQueueAfterPrepareDataHandling();
        void HandleScanData(object data);
    }
      public interface ILogging
    {
        Garlario.At.Common.LoggingCommon Logging
        {get;}
    }

    /// <summary>
    /// Byte-array serialization contract. Of the structs in this file, only
    /// AbsorbanceMultiDataPacket4Values implements it, through IAbsorbanceMultiDataPacket4Values.
    /// The others have matching methods but cannot be used through this interface.
    /// </summary>
    public interface IInstrumentDataPacket
    {
        byte[] ToBinary();

        void FromBinary(byte[] binArray);
    }

    public interface IFluorescenceDataPacket : IInstrumentDataPacket
    {
        #region Properties

        ushort LabelNumber
        { get; set;}
        ushort ExWavelength
        { get; set;}
        ushort EmWavelength
        { get; set;}
        FluorescenceDataItem[] DataItems
        { get;}

        #endregion


    }

    public interface IFluorescenceMultiDataPacket : IFluorescenceDataPacket, IInstrumentDataPacket
    {
        #region Properties

        ushort NumberOfPackets
        { get; set;}

        #endregion

    }

    public interface IAbsorbanceDataPacket : IInstrumentDataPacket
    {
        #region Properties

        ushort LabelNumber
        { get; set;}
        ushort ExWavelength
        { get; set;}
        AbsorbanceDataItem[] DataItems
        { get;}
        #endregion

    }
    public interface IAbsorbanceDataPacket4Values: IAbsorbanceDataPacket, IInstrumentDataPacket
    {
        AbsorbanceDataItem4Values[] DataItems4Values
        { get;}
    }


    public interface IAbsorbanceMultiDataPacket : IAbsorbanceDataPacket, IInstrumentDataPacket
    {
        #region Properties

        ushort NumberOfPackets
        { get; set;}
        #endregion
       
    }

    /// <summary>
    /// Derives from IAbsorbanceDataPacket, not from IAbsorbanceDataPacket4Values or
    /// IAbsorbanceMultiDataPacket. Its NumberOfPackets and DataItems4Values are therefore its own
    /// members, and an implementer cannot be used as either of those interfaces.
    /// </summary>
    public interface IAbsorbanceMultiDataPacket4Values: IAbsorbanceDataPacket, IInstrumentDataPacket
    {
        ushort NumberOfPackets
        { get; set;}
        AbsorbanceDataItem4Values[] DataItems4Values
        { get;}
    }

    /// <summary>
    /// Selects the excitation or emission filter slide for IConnectReader's filter moves. No member
    /// has the value 0, so default(FilterSlide) is not a named slide.
    /// </summary>
    public enum FilterSlide
    {
        FilterEx = 1,
        FilterEm = 2
    }

    

    /// <summary>
    /// A single fixed-size record with the same ticker fields as LuminescenceDataItem, holding
    /// refDark in place of dataCount.
    /// </summary>
    public struct  LuminescencePrepareDataPacket
    {
        #region Properties

        static int m_SizeOf = -1;
        /// <summary>
        /// Measured on a LuminescenceDataItem, whose uint, ushort, int sequence matches this
        /// struct's ToBinary. The value equals this struct's size only while both layouts stay
        /// alike.
        /// </summary>
        public static int SizeOf
        {
            get
            {
                if (m_SizeOf < 0)
                {
                    LuminescenceDataItem item = new LuminescenceDataItem();
                    byte[] bytesArray = item.ToBinary();
                    m_SizeOf = bytesArray.Length;
                }
                return m_SizeOf;
            }
        }

        public uint   tickerOverflows;
        public ushort tickerCounter;
        public int    refDark;

        #endregion

        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter binWriter = new BinaryWriter(memStream);

            binWriter.Write( Endian.Reverse(tickerOverflows));
            binWriter.Write( Endian.Reverse(tickerCounter));
            binWriter.Write( Endian.Reverse(refDark));

            return memStream.ToArray();
        }

        /// <summary>
        /// Fills dest through a ref, so the public instance method can target the caller's own
        /// variable rather than a copy.
        /// </summary>
        private static void FromBinary(ref LuminescencePrepareDataPacket dest, System.IO.BinaryReader binReader)
        {
            dest.tickerOverflows     = Endian.Reverse(binReader.ReadUInt32());
            dest.tickerCounter       = Endian.Reverse(binReader.ReadUInt16());
            dest.refDark             = Endian.Reverse(binReader.ReadInt32());
        }

        private static void FromBinary(ref LuminescencePrepareDataPacket dest, byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);
            BinaryReader binReader = new BinaryReader(memStream);

            FromBinary(ref dest, binReader);
        }

        public void FromBinary(byte[] binArray)
        {
            // In a struct method, this refers to the caller's variable. Passing ref this therefore
            // updates the very instance FromBinary is called on.
            FromBinary(ref this, binArray);
        }

        /// <summary>
        /// Parses into a fresh value in one expression, through the instance FromBinary.
        /// </summary>
        public static LuminescencePrepareDataPacket CreateFromBinary(byte[] binArray)
        {
            LuminescencePrepareDataPacket dest = new LuminescencePrepareDataPacket();
            dest.FromBinary(binArray);
            return dest;
        }

        public static string GetDebugDescription(
         LuminescencePrepareDataPacket oDataPacket,
         string sDelimiter,
         LuminescenceDataItem.ConvertTickerDelegate oTickerConverter)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Lumi Prepare: ");
            sb.Append(sDelimiter);

            if(oTickerConverter != null)
            {
                sb.AppendFormat(
                    "RefDark={0}, Ticker(ms)={1}",
                    oDataPacket.refDark,
                    oTickerConverter(oDataPacket.tickerOverflows, oDataPacket.tickerCounter));
            }
            else
            {
                sb.AppendFormat(
                    "RefDark={0}, Ticker={1}, TickerOverflows={2}",
                    oDataPacket.refDark,
                    oDataPacket.tickerCounter,
                    oDataPacket.tickerOverflows);
            }
            // A closing delimiter is added here, which the data packet descriptions do not do.
            sb.Append(sDelimiter);

            return sb.ToString();
        }

    }

   


    /// <summary>
    /// Ticker-only record holding uint overflows and a ushort counter. That is 6 bytes if
    /// Endian.Reverse keeps the types. It follows the same write and read pattern as
    /// LuminescenceDataItem.
    /// </summary>
    public struct InjectionDataItem
    {
       
        static int m_SizeOf = -1;
        public static int SizeOf
        {
            get
            {
                if (m_SizeOf < 0)
                {
                    InjectionDataItem item = new InjectionDataItem();
                    byte[] bytesArray = item.ToBinary();
                    m_SizeOf = bytesArray.Length;
                }
                return m_SizeOf;
            }
        }

        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter binWriter = new BinaryWriter(memStream);
            binWriter.Write( Endian.Reverse(tickerOverflows));
            binWriter.Write( Endian.Reverse(tickerCounter));
            return memStream.ToArray();
        }

        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);
            BinaryReader binReader = new BinaryReader(memStream);
            tickerOverflows     = Endian.Reverse(binReader.ReadUInt32());
            tickerCounter       = Endian.Reverse(binReader.ReadUInt16());
        }

        //This function is a special case to be able to parse multiple
        //instances of InjectionDataItem without specifying in a packet

        public static InjectionDataItem[] ArrayFromBinary(byte[] bytesArray, int iOffset)
        {
            // Same whole-record slicing as LuminescenceDataItem.ArrayFromBinary: 20 bytes at
            // offset 0 with 6-byte records give 3 items and 2 ignored bytes.
            int nNumberOfItems = (bytesArray.Length - iOffset) / SizeOf;
            InjectionDataItem[] items = new InjectionDataItem[nNumberOfItems];
            MemoryStream memStream = new MemoryStream(bytesArray);
            BinaryReader binReader = new BinaryReader(memStream);
            memStream.Position = iOffset;
            for(int i = 0; i < nNumberOfItems; i++)
            {
                items[i].tickerOverflows    = Endian.Reverse(binReader.ReadUInt32());
                items[i].tickerCounter      = Endian.Reverse(binReader.ReadUInt16());
            }
            return items;
        }


        public uint   tickerOverflows;
        public ushort tickerCounter;
	}

    /// <summary>
    /// A packet with no header: the whole buffer is a run of InjectionDataItem records.
    /// </summary>
    public struct InjectionDataPacket
    {
        static int m_SizeOf = -1;
        public static int SizeOf
        {
            get
            {
                if (m_SizeOf < 0)
                {
                    InjectionDataPacket item = new InjectionDataPacket();
                    byte[] bytesArray = item.ToBinary();
                    m_SizeOf = bytesArray.Length;
                }
                return m_SizeOf;
            }
        }

       

        /// <summary>
        /// Writes nothing, so SizeOf is 0 and dataItems are never serialized.
        /// </summary>
        public byte[] ToBinary()
        {
            MemoryStream memStream = new MemoryStream();
         
            return memStream.ToArray();
        }

        public void FromBinary(byte[] binArray)
        {
            MemoryStream memStream = new MemoryStream(binArray);

            // A new MemoryStream is at position 0, so item parsing starts at the buffer's first
            // byte.
            dataItems = InjectionDataItem.ArrayFromBinary(binArray, (int)memStream.Position);
        }
        public InjectionDataItem[] dataItems;
	}

    public interface IHandleInjectionData
    {
        void HandleInjectionData( object data );
    }

    /// <summary>
    ///  Common statics
    /// </summary>
    public class MeasMode
    {
        /// <summary>
        /// Mode keys grouped by technique. They are const, so their text is compiled into
        /// referencing code and has to match the strings compared elsewhere.
        /// </summary>
        public class Lumi
        {
            public const string Fixed = "LUM.FIXED";
            public const string Multi = "LUM.MULTICOLOR";
        }

        public class Abs
        {
            public const string Fixed = "ABS.FIXED";
            public const string Scan =  "ABS.SCAN";
			public const string Cuv =   "ABS.CUV";
		}

        /// <summary>
        /// Top and Bottom use the same member names and differ only in the key prefix.
        /// </summary>
        public class FI
        {
            public class Top
            {
                public const string Fixed =     "FI.TOP.FIXED";
                public const string ExScan =    "FI.TOP.EXSCAN";
                public const string EmScan =    "FI.TOP.EMSCAN";
                public const string SyncScan =  "FI.TOP.SYNCSCAN";
                public const string Scan3D =    "FI.TOP.3DSCAN";
            }
            public class Bottom
            {
                public const string Fixed =     "FI.BOTTOM.FIXED";
                public const string ExScan =    "FI.BOTTOM.EXSCAN";
                public const string EmScan =    "FI.BOTTOM.EMSCAN";
                public const string SyncScan =  "FI.BOTTOM.SYNCSCAN";
                /// <summary>
                /// Bottom 3D scan key, spelled as the reader definitions key it (see
                /// HasFluoresenceScan).
                /// </summary>
                public const string Scan3D =    "FI.BOTTOM.3DSCAN";
            }
        }

        public class Pol
        {
            public const string Fixed = "POL";
        }

        public class Cuvette
        {
            public const string Fixed = "CUVETTE.FIXED";
            public const string Scan =  "CUVETTE.SCAN";
        }
    }

}
