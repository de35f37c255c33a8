/*
 * Holds the fixed fields of a binary data header, turns them into bytes and back, and formats them
 * for debug output. ToBinary passes each multi-byte field through Endian.Reverse, and FromBinary
 * reads the fields in the same order and reverses them back, so both methods must keep one field
 * order. FromBinary rejects a header whose ID is not 256 or whose size byte differs from the array
 * length.
 */
using System;
using System.Text;
using System.IO;
using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Port;

namespace Garlario.At.Instrument.Common
{
  #region BinaryDataHeader

  /**
  * This structure contains Information which are used for binary data
  */
  public struct BinaryDataHeader
  {
    /*------------------------------------------------------------------ 
      Definitions & Declarations
      ------------------------------------------------------------------*/
    public UInt16 wID;
    /// <summary>
    /// The field sizes add up to 2+2+1+1+4+4+2+4 = 20 bytes, the same header size that Binary.Read
    /// expects.
    /// </summary>
    public UInt16 wFlags;
    public byte   bHeaderSize;
    public byte   bFiller;
    public UInt32 dwDataSize;
    public UInt32 dwMaxBlockSize;
    public UInt16 wDataType;
    public UInt32 dwTimeout;

    /// <summary>
    /// Returns debug information about BinaryDataHeader
    /// </summary>
    public static string GetDebugDescription(BinaryDataHeader oHeader, string sDelimiter)
    {
      StringBuilder description = new StringBuilder();

      description.Append("Header: ");

      description.Append(sDelimiter);
      description.AppendFormat("ID={0}", oHeader.wID);

      description.Append(sDelimiter);
      description.AppendFormat("Flags={0}", oHeader.wFlags);

      description.Append(sDelimiter);
      description.AppendFormat("HeaderSize={0}", oHeader.bHeaderSize);

      description.Append(sDelimiter);
      description.AppendFormat("Filler={0}", oHeader.bFiller);

      description.Append(sDelimiter);
      description.AppendFormat("DataSize={0}", oHeader.dwDataSize);

      description.Append(sDelimiter);
      description.AppendFormat("MaxBlockSize={0}", oHeader.dwMaxBlockSize);

      description.Append(sDelimiter);
      // The data type is shown through BINARYDATATYPEID's description instead of as a raw number.
      description.AppendFormat("DataType={0}", BINARYDATATYPEID.GetDebugDescription(oHeader.wDataType));

      description.Append(sDelimiter);
      description.AppendFormat("Timeout={0}", oHeader.dwTimeout);

      // A delimiter is also added after the last field, so the text always ends with sDelimiter.
      description.Append(sDelimiter);

      return description.ToString();
    }

    /// <summary>
    /// Single bytes are written as they are; only the 16- and 32-bit fields go through
    /// Endian.Reverse.
    /// </summary>
    public byte[] ToBinary()
    {
       MemoryStream elems = new MemoryStream();
       BinaryWriter writer = new BinaryWriter(elems);

       writer.Write(Endian.Reverse(this.wID));
       writer.Write(Endian.Reverse(this.wFlags));
       writer.Write(this.bHeaderSize);
       writer.Write(this.bFiller);
       writer.Write(Endian.Reverse(this.dwDataSize));
       writer.Write(Endian.Reverse(this.dwMaxBlockSize));
       writer.Write(Endian.Reverse(this.wDataType));
       writer.Write(Endian.Reverse(this.dwTimeout));

       return elems.ToArray();
    }

    public void FromBinary(byte[] binArray)
    {
       MemoryStream elems = new MemoryStream( binArray );
       BinaryReader reader = new BinaryReader( elems );

       this.wID = Garlario.At.Common.Data.Endian.Reverse( reader.ReadUInt16() );
       // The ID is checked before anything else is read; 256 is the same ID that Binary.Read tests
       // for.
       if( this.wID != 256 )
         throw InstrumentException.ReturnedBinaryDataFormatError( "Binary Data Header ID" );

       this.wFlags = Garlario.At.Common.Data.Endian.Reverse( reader.ReadUInt16() );
       this.bHeaderSize = reader.ReadByte();
       // A 20-byte array must carry 20 in this byte; an array shorter than the bytes read so far
       // makes BinaryReader throw before this check.
       if( this.bHeaderSize != binArray.Length )
         throw InstrumentException.ReturnedBinaryDataFormatError( "Binary Data Header Length" );

       this.bFiller = reader.ReadByte();
       this.dwDataSize    = Garlario.At.Common.Data.Endian.Reverse( reader.ReadUInt32() );
       this.dwMaxBlockSize = Garlario.At.Common.Data.Endian.Reverse( reader.ReadUInt32() );
       this.wDataType = Garlario.At.Common.Data.Endian.Reverse( reader.ReadUInt16() );
       this.dwTimeout = Garlario.At.Common.Data.Endian.Reverse( reader.ReadUInt32() );
    }
  }
  #endregion
}
