/*
 * Holds one fluorescence preparation record: excitation wavelength, a ticker pair, gain and dark
 * readings for the measurement and reference channels, and a reference bright value. ToBinary and
 * FromBinary walk the fields in the same order with Endian.Reverse on each, so the two must change
 * together. Reading goes through private static helpers that fill a struct passed by ref. The
 * public FromBinary passes ref this, and CreateFromBinary wraps it to return a new filled
 * instance.
 */
using System;
using System.IO;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
	public struct FluorescencePrepareDataPacket
	{
		public ushort exWavelength;
		public UInt32 tickerOverflows;
		public UInt16 tickerCounter;
		public ushort measGain;
		public ushort measDark;
		public ushort refGain;
		public ushort refDark;
		public ushort refBright;

		/// <summary>
		/// Found by serializing a default instance once and then cached, and a negative m_SizeOf
		/// means it is not yet computed.
		/// </summary>
		public static int SizeOf 
		{
			get { 
				if (m_SizeOf < 0)
				{
					var dummy = new FluorescencePrepareDataPacket();
					byte[] dummyBytes = dummy.ToBinary();
					m_SizeOf = dummyBytes.Length;
				}
				return m_SizeOf;
			}
		}
		
		public void ToBinary(BinaryWriter binWriter)
		{
			binWriter.Write(Endian.Reverse(exWavelength));
			binWriter.Write(Endian.Reverse(tickerOverflows));
			binWriter.Write(Endian.Reverse(tickerCounter));
			binWriter.Write(Endian.Reverse(measGain));
			binWriter.Write(Endian.Reverse(measDark));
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

		/// <summary>
		/// Writing through ref updates the caller's struct rather than a copy.
		/// </summary>
		private static void FromBinary(ref FluorescencePrepareDataPacket dest, BinaryReader binReader)
		{
			dest.exWavelength = Endian.Reverse(binReader.ReadUInt16());
			dest.tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			dest.tickerCounter = Endian.Reverse(binReader.ReadUInt16());
			dest.measGain = Endian.Reverse(binReader.ReadUInt16());
			dest.measDark = Endian.Reverse(binReader.ReadUInt16());
			dest.refGain = Endian.Reverse(binReader.ReadUInt16());
			dest.refDark = Endian.Reverse(binReader.ReadUInt16());
			dest.refBright = Endian.Reverse(binReader.ReadUInt16());
		}
		
		/// <summary>
		/// Reads from index 0, so extra bytes are ignored, and a too-short array makes BinaryReader
		/// throw EndOfStreamException.
		/// </summary>
		private static void FromBinary(ref FluorescencePrepareDataPacket dest, byte[] binArray)
		{
			var ms = new MemoryStream(binArray);
			var binReader = new BinaryReader(ms);
			
			FromBinary(ref dest, binReader);
		}
		
		/// <summary>
		/// Must be called on a variable, because calling it on a copy, such as a value returned
		/// from a property, fills only that copy.
		/// </summary>
		public void FromBinary(byte[] binArray)
		{
			FromBinary(ref this, binArray);
		}
		
		public static FluorescencePrepareDataPacket CreateFromBinary(byte[] binArray)
		{
			var item = new FluorescencePrepareDataPacket();
			item.FromBinary(binArray);
			return item;
		}

		public static string GetDebugDescription(FluorescencePrepareDataPacket oDataPacket, string sDelimiter, FluorescenceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			var oDataString = new System.Text.StringBuilder();

			oDataString.Append("Fluo Prepare: ");
			oDataString.Append(sDelimiter);
			oDataString.AppendFormat("ExWL={0}", oDataPacket.exWavelength);

			// This delimiter plus the one in each branch put two delimiters between the wavelength
			// and the gain list.
			oDataString.Append(sDelimiter);
			// With a converter the ticker becomes one converted value, and without one the raw
			// counter and overflow count are printed.
			if (oTickerConverter != null)
			{
				oDataString.Append(sDelimiter);
				oDataString.AppendFormat("MeasGain={0}, MeasDark={1}, RefGain={2}, RefDark={3}, RefBright={4}, Ticker(ms)={5}",
										 oDataPacket.measGain,
										 oDataPacket.measDark,
										 oDataPacket.refGain,
										 oDataPacket.refDark,
										 oDataPacket.refBright,
										 oTickerConverter(oDataPacket.tickerOverflows, oDataPacket.tickerCounter));
			}
			else
			{
				oDataString.Append(sDelimiter);
				oDataString.AppendFormat("MeasGain={0}, MeasDark={1}, RefGain={2}, RefDark={3}, RefBright={4}, Ticker={5}, TickerOverflows={6}",
										 oDataPacket.measGain,
										 oDataPacket.measDark,
										 oDataPacket.refGain,
										 oDataPacket.refDark,
										 oDataPacket.refBright,
										 oDataPacket.tickerCounter,
										 oDataPacket.tickerOverflows);
			}

			return oDataString.ToString();
		}
		
		private static int m_SizeOf = -1;
	}
}
