using System;
using System.Text;
using System.IO;
using Garlario.At.Communication.Port;
using Garlario.At.Common;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common
{
  public class Binary
  {
    private const byte m_bHeaderSize = 20;
    /// <summary>
    /// Read overwrites these static fields on every call, and ReceiveString and ReceiveBinary use
    /// them. They always refer to the port and decoder of the latest Read call.
    /// </summary>
    private static IDecoding m_oDecoder;
    private static PortCommon m_oPort;

    #region Reading

    /// <summary>
    /// Reader definition.
    /// Returns true to always read next string or binary data. Returns false to stop reader.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="data">The data.</param>
    /// <param name="dataHeader">The data header.</param>
    public delegate bool ReadBinaryEventHandler( string command, byte[] data, Header dataHeader );

    /// <summary>
    /// Reads the specified reader.
    /// </summary>
    /// <remarks>
    /// This method is only usefull for communication with readers.
    /// </remarks>
    /// <param name="reader">The reader.</param>
    /// <param name="port">The port.</param>
    /// <param name="decoder">The decoder.</param>
    /// <param name="timeout">The timeout.</param>
    /// <returns>True if reader behav as expected, else false.</returns>
    public static bool Read( ReadBinaryEventHandler reader, PortCommon port, IDecoding decoder, int timeout )
    {
      if( port == null )
      {
        throw new InstrumentException( "ERR_ILLEGAL_PORT", new ArgumentNullException( "port" ) );
      }
      if( reader == null )
      {
        throw new InstrumentException( "ERR_ILLEGAL_READER", new ArgumentNullException( "reader" ) );
      }
      if( decoder == null )
      {
        throw new InstrumentException( "ERR_ILLEGAL_DECODER", new ArgumentNullException( "decoder" ) );
      }
      if( timeout <= 0 )
      {
        throw new InstrumentException( "ERR_ILLEGAL_TIMEOUT", new ArgumentOutOfRangeException( "timeout" ) );
      }
      m_oPort = port;
      m_oDecoder = decoder;

      Header myHeader = new Header();

      bool myHeaderCorrect = false;
      bool myExit = false;
      bool myContinue = true;
      bool myDataIsIntel = false;

      byte[] myBinaryData = null;
      uint myBinaryDataLength = 0;
      // Each pass receives one text message and, if it announces one, the binary block that
      // follows. The loop ends when the header's data size is covered, after the first message if
      // no valid header was found, or when the reader delegate returns false.
      do
      {
        string myMessage = ReceiveString( timeout );

        int myIndex = myMessage.IndexOf( "BIN:" );
        // A message only counts as a binary announcement if it ends with "BIN:" and has text
        // before it. The length is the decimal text before the first comma, so "24,1BIN:"
        // announces 24 bytes.
        if( myIndex > 0 && myIndex == myMessage.Length - 4 )
        {
          string myBin = myMessage.Substring( 0, myIndex );
          int myComaIndex = myBin.IndexOf( "," );
          uint myBinaryLength = Convert.ToUInt32( myBin.Substring( 0, myComaIndex ) );

          myBinaryData = ReceiveBinary( myBinaryLength, timeout );

          #region Header analyse

          // Only the first block, received while nothing has been counted yet, is parsed as the
          // header.
          if( myBinaryDataLength == 0 )
          {
            // ID and flags are always read most significant byte first. Bit 0x8000 of the flags
            // then selects the byte order of the remaining fields. For example, bytes 01 00 give
            // 256.
            UInt16 myID = ConvertToWORD( myBinaryData[ 0 ], myBinaryData[ 1 ], false );

            if( myID == 256 )
            {
              myHeader.wID = myID;
              myHeader.wFlags = ConvertToWORD( myBinaryData[ 2 ], myBinaryData[ 3 ], false );
              myDataIsIntel = (myHeader.wFlags & 0x8000) == 0x8000;
              Byte myHeaderSize = myBinaryData[ 4 ];

              // With any header size other than 20, myHeaderCorrect stays false and the loop ends
              // after this message.
              if( myHeaderSize == m_bHeaderSize )
              {
                myHeader.bHeaderSize = myHeaderSize;
                myHeader.bFiller = myBinaryData[ 5 ];
                myHeader.dwDataSize = ConvertToDWORD( myBinaryData[ 6 ], myBinaryData[ 7 ], myBinaryData[ 8 ], myBinaryData[ 9 ], myDataIsIntel );
                myHeader.dwMaxBlockSize = ConvertToDWORD( myBinaryData[ 10 ], myBinaryData[ 11 ], myBinaryData[ 12 ], myBinaryData[ 13 ], myDataIsIntel );
                myHeader.wDataType = ConvertToWORD( myBinaryData[ 14 ], myBinaryData[ 15 ], myDataIsIntel );
                myHeader.dwTimeout = ConvertToDWORD( myBinaryData[ 16 ], myBinaryData[ 17 ], myBinaryData[ 18 ], myBinaryData[ 19 ], myDataIsIntel );

                myHeaderCorrect = true;
              }
            }
          }

          #endregion

          // This counts the announced lengths, without the 4 extra bytes ReceiveBinary returns.
          myBinaryDataLength += myBinaryLength;
        }

        if( myHeaderCorrect )
          myExit = (myHeader.dwDataSize <= (myBinaryDataLength - m_bHeaderSize)); // the 20 header bytes are not counted as data
        else
        {
          // Without a valid header, the data size reported to the reader is the total number of
          // bytes received.
          myExit = true;
          myHeader.dwDataSize = myBinaryDataLength;
        }

        // The reader is called for every message. When a message carried no block, myBinaryData
        // still holds the previous block, or null if none has arrived yet.
        myContinue = reader( myMessage, myBinaryData, myHeader );
      }
      while( !myExit && myContinue != false );

      // A trailing status string is read only for headed transfers. Anything other than "ST" makes
      // Read return false.
      if( myHeaderCorrect )
      {
        string myStatus = ReceiveString( timeout );
        if( myStatus != "ST" ) // end of method transfer signal (each block is acknowledged with BIN and not with ST)
          myExit = false;
      }

      // If the reader stopped before the data was complete, Read returns false.
      if( myExit )
        return myContinue;

      return false;
    }

    #endregion

    #region Binary structure

    public struct Header
    {
      public UInt16 wID;
      public UInt16 wFlags;
      public byte bHeaderSize;
      public byte bFiller;
      public UInt32 dwDataSize;
      public UInt32 dwMaxBlockSize;
      public UInt16 wDataType;
      public UInt32 dwTimeout;
    }

    #endregion

    #region private reading methods

    /// <summary>
    /// Intel order puts b1 in the least significant byte. For example, 01 02 03 04 gives 0x04030201
    /// in Intel order and 0x01020304 otherwise.
    /// </summary>
    private static uint ConvertToDWORD( byte b1, byte b2, byte b3, byte b4, bool bIsIntel )
    {
      if( bIsIntel )
        return (uint)b1 + ((uint)b2 << 8) + ((uint)b3 << 16) + ((uint)b4 << 24);
      else
        return (uint)b4 + ((uint)b3 << 8) + ((uint)b2 << 16) + ((uint)b1 << 24);
    }

    private static ushort ConvertToWORD( byte b1, byte b2, bool bIsIntel )
    {
      if( bIsIntel )
        return (ushort)((ushort)b1 + (b2 << 8));
      else
        return (ushort)((ushort)b2 + (b1 << 8));
    }

    /// <summary>
    /// Receives multiple bytes as String until the end of message sign has received.
    /// </summary>
    /// <param name="timeout">The timeout.</param>
    /// <returns>Returns the received String.</returns>
    private static string ReceiveString( int timeout )
    {
      // prepare to receive of bytes as string
      m_oDecoder.StreamBytesStart();

      int myBytesReaded = 0;
      TimeoutTicker myTimeout = new TimeoutTicker( timeout );

      myTimeout.Start();

      do
      {
        //wait a while, to wait for possible arrive more bytes from the instrument
        m_oPort.ReadFromInstrument();
        // The port is polled in 10 ms waits until the timeout expires.
        m_oPort.ReadDataEvent.WaitOne( 10, true );

        //get all available data from the port queue
        for( ; myBytesReaded < m_oPort.BytesToRead; myBytesReaded++ )
        {
          byte myData = m_oPort.PeekQueue( myBytesReaded );
          //has the eom sign be received?
          if( m_oDecoder.StreamStringByte( myData ) == DecodingStreamState.END_OF_MESSAGE )
          {
            //create string from bytes
            byte[] arBytes = new byte[ m_oDecoder.StreamBytesLength ];
            ((IPortCom)m_oPort).Read( ref arBytes, 0, arBytes.Length );

            string myString = m_oDecoder.GetString( arBytes );
            return myString;
          }
        }
      }
      while( !myTimeout.IsTimeout() );


      // if we reach this code, no end of message char is detected. Raise port timeout exception.
      throw new InstrumentException( "ERR_RECEIVESTRING_TIMEOUT" );
    }

    /// <summary>
    /// Receives multiple bytes after the given bytes.
    /// </summary>
    /// <param name="bytes">Number of bytes to be received as byte array.</param>
    /// <returns>Returns the received Byte-Array.</returns>
    private static byte[] ReceiveBinary( uint bytes, int timeout )
    {
      TimeoutTicker myTimeout;

      // The 4 added bytes are the block trailer. The code treats the first of them as an error
      // code and the last as the checksum.
      bytes += 4; // + EOT, BIN, CR, LF

      myTimeout = new TimeoutTicker( timeout );
      myTimeout.Start();

      do
      {
        m_oPort.ReadFromInstrument();
        m_oPort.ReadDataEvent.WaitOne( 10, true );

        // have received a minimum of bytes ?
        if( bytes <= m_oPort.BytesToRead )
        {
          byte[] data = new byte[ bytes ];
          m_oPort.ReadQueue( ref data, 0, (int)bytes );

          //check if checksum is correct
          byte lrc = 0;

          uint i;
          // The checksum is the XOR of the payload bytes only; for example, a payload of 01 02
          // gives 03.
          for( i = 0; i < bytes - 4; i++ )        // without 4 last bytes (EOT, BIN, CR, LF)
          {
            lrc ^= data[ i ];
          }
          // The checksum is tested before the error code, so a corrupted block always reports a
          // checksum error.
          if( lrc != data[ bytes - 1 ] )        //last received byte is the lrc from instrument
          {
            throw new InstrumentException( "ERR_CHECKSUM_ERROR", new InvalidDataException( "Checksum" ) );
          }

          //check end of datas
          byte errorCode = data[ bytes - 4 ];         //this byte is a field for the error code..
          if( errorCode != 0 )      //if = 0 then no error is reported fom the instrument
          {
            throw new InstrumentException( "ERR_BINARY_DATA_FORMAT", new InvalidDataException( "Error number=" + errorCode ) );
          }

          //set the returnvalue
          return data;
        }
      }
      while( !myTimeout.IsTimeout() );

      //no data received -> timeout
      throw new InstrumentException( "ERR_RECEIVEBINARY_TIMEOUT" );
    }

    #endregion
  }
}
