/*
 * Parses the reader's big-endian binary measurement blocks into structs and formats them as debug
 * text. A prepare packet is a 4-byte header followed by 54-byte reference items, and a scan packet
 * is a 6-byte header followed by 22-byte count items. In both, the item count comes from the block
 * length, and each item reads its fields from a BinaryReader shared with the packet, so items are
 * read in sequence. Time stamps stay as raw overflow and counter values until a
 * ConvertTickerDelegate such as SunriseMiniTicker.ToMilliSeconds turns them into milliseconds.
 * Scan packets can also be written back with ToBinary.
 */
using System;
using System.IO;
using System.Text;

using Garlario.At.Common.Data;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Instrument.Reader
{
	/// <summary>
	/// Constants of the binary absorbance data of the reader.
	/// </summary>
	public static class SunriseAbsorbanceBinaryData
	{
		/// <summary>
		/// Channels read at once, one for each row of a plate column.
		/// </summary>
		public const int NROFCHANNEL = 8;
	}

	/// <summary>
	/// The reader's time stamps: a 16-bit counter running at 40 MHz / 64 (625 kHz) and the number
	/// of its overflows.
	/// </summary>
	public static class SunriseMiniTicker
	{
		/// <summary>
		/// The tick rate is CLOCK_HZ / DIVIDER = 625,000 per second, so one tick is 1.6 µs; all
		/// three conversions below derive from these two constants.
		/// </summary>
		private const ulong CLOCK_HZ = 40000000;
		private const ulong DIVIDER = 64;

		/// <summary>
		/// Fits <see cref="AbsorbanceDataItem.ConvertTickerDelegate"/>.
		/// </summary>
		public static int ToMilliSeconds(uint nOverflows, ushort nCounter)
		{
			// The overflows form the bits above the 16-bit counter: 1 overflow with counter 0
			// gives 65,536 ticks.
			ulong ulTicks = ((ulong)nOverflows << 16) + nCounter;
			// Multiplying before dividing keeps precision. For example, 65,536 × 64 × 1000 /
			// 40,000,000 = 104.86, which the integer division truncates to 104 ms.
			return (int)(ulTicks * DIVIDER * 1000 / CLOCK_HZ);
		}

		public static ITimerTicker ToTickCounts(ulong microSeconds)
		{
			// This is the inverse direction: 1,000,000 µs × 40,000,000 / 64 / 1,000,000 = 625,000
			// ticks; fractional ticks are truncated.
			return new TickCount(microSeconds * CLOCK_HZ / DIVIDER / 1000000);
		}

		/// <summary>
		/// Reachable only through ToTickCounts; it keeps the tick count and gives back microseconds
		/// on request.
		/// </summary>
		private class TickCount : ITimerTicker
		{
			private ulong m_ulTicks;

			public TickCount(ulong ulTicks)
			{
				m_ulTicks = ulTicks;
			}

			public ulong ToMicroSeconds()
			{
				// 625,000 ticks × 64 × 1,000,000 / 40,000,000 = 1,000,000 µs, so a value from
				// ToTickCounts comes back unchanged when no fraction was lost.
				return m_ulTicks * DIVIDER * 1000000 / CLOCK_HZ;
			}
		}
	}

	/// <summary>
	/// Reference data of one channel set: time stamp, then gain, dark and bright counts of the 8
	/// channels (6 + 3 x 16 = 54 bytes, big-endian).
	/// </summary>
	public struct SunriseAbsorbancePrepareDataItem
	{
		public uint tickerOverflows;
		public ushort tickerCounter;
		public ushort[] measGain;
		public ushort[] measDark;
		public ushort[] measBright;

		/// <summary>
		/// Consumes exactly 54 bytes from the reader's current position, advancing the stream
		/// shared with the packet; a block that ends early makes the BinaryReader throw
		/// EndOfStreamException.
		/// </summary>
		public void FromBinary(BinaryReader binReader)
		{
			tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			tickerCounter = Endian.Reverse(binReader.ReadUInt16());
			measGain = ReadChannels(binReader);
			measDark = ReadChannels(binReader);
			measBright = ReadChannels(binReader);
		}

		/// <summary>
		/// Each call creates a new array, so the gain, dark and bright arrays never share storage.
		/// </summary>
		private static ushort[] ReadChannels(BinaryReader binReader)
		{
			ushort[] values = new ushort[SunriseAbsorbanceBinaryData.NROFCHANNEL];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = Endian.Reverse(binReader.ReadUInt16());
			}
			return values;
		}
	}

	/// <summary>
	/// Prepare (reference) packet: label and wavelength (2 x 2 bytes), then items to the end of the
	/// block.
	/// </summary>
	public struct SunriseAbsorbancePrepareDataPacket
	{
		/// <summary>
		/// 6 bytes of time stamp plus 3 arrays × 2 bytes × 8 channels gives 54, the bytes
		/// FromBinary consumes per item.
		/// </summary>
		private const int ITEMSIZE = 6 + 3 * 2 * SunriseAbsorbanceBinaryData.NROFCHANNEL;

		public ushort labelNumber;
		public ushort exWavelength;
		public SunriseAbsorbancePrepareDataItem[] dataItems;

		public static SunriseAbsorbancePrepareDataPacket CreateFromBinary(byte[] binArray)
		{
			BinaryReader binReader = new BinaryReader(new MemoryStream(binArray));
			SunriseAbsorbancePrepareDataPacket dataPacket = new SunriseAbsorbancePrepareDataPacket();
			dataPacket.labelNumber = Endian.Reverse(binReader.ReadUInt16());
			dataPacket.exWavelength = Endian.Reverse(binReader.ReadUInt16());
			// The item count comes from the length after the 4 header bytes: 112 bytes give (112 -
			// 4) / 54 = 2 items. Leftover bytes short of a whole item are ignored, 4 to 57 bytes
			// give an empty array, and fewer than 4 make the header reads throw.
			dataPacket.dataItems = new SunriseAbsorbancePrepareDataItem[(binArray.Length - 4) / ITEMSIZE];
			for (int i = 0; i < dataPacket.dataItems.Length; i++)
			{
				// FromBinary is called on the array element itself, so the struct is filled in
				// place; calling it on a copy, such as a foreach variable, would leave the array's
				// items empty.
				dataPacket.dataItems[i].FromBinary(binReader);
			}
			return dataPacket;
		}

		/// <summary>
		/// Builds one line from the header and one section per item, separated by sDelimiter. With
		/// "|" it reads "Abs Prepare: |Label=1|ExWL=405|MeasGain=…". Channel values are joined by
		/// ';' whatever the delimiter, and each item's time stamp goes through oTickerConverter.
		/// </summary>
		public static string GetDebugDescription(SunriseAbsorbancePrepareDataPacket oDataPacket,
			string sDelimiter, AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Abs Prepare: ");
			stringBuilder.Append(sDelimiter);
			stringBuilder.AppendFormat("Label={0}", oDataPacket.labelNumber);
			stringBuilder.Append(sDelimiter);
			stringBuilder.AppendFormat("ExWL={0}", oDataPacket.exWavelength);
			foreach (SunriseAbsorbancePrepareDataItem oItem in oDataPacket.dataItems)
			{
				stringBuilder.Append(sDelimiter);
				stringBuilder.AppendFormat("MeasGain={0}, MeasDark={1}, MeasBright={2}, Ticker(ms)={3}",
					string.Join(";", oItem.measGain), string.Join(";", oItem.measDark), string.Join(";", oItem.measBright),
					oTickerConverter(oItem.tickerOverflows, oItem.tickerCounter));
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// Counts of the 8 channels at one scan position, with time stamp (6 + 16 = 22 bytes).
	/// </summary>
	public struct SunriseAbsorbanceDataItem
	{
		/// <summary>
		/// 6 + 2 × 8 = 22 bytes: what FromBinary reads, and what ToBinary writes when measCounts
		/// holds 8 values.
		/// </summary>
		public const int SizeOf = 6 + 2 * SunriseAbsorbanceBinaryData.NROFCHANNEL;

		public uint tickerOverflows;
		public ushort tickerCounter;
		public ushort[] measCounts;

		public void FromBinary(BinaryReader binReader)
		{
			tickerOverflows = Endian.Reverse(binReader.ReadUInt32());
			tickerCounter = Endian.Reverse(binReader.ReadUInt16());
			measCounts = new ushort[SunriseAbsorbanceBinaryData.NROFCHANNEL];
			for (int i = 0; i < measCounts.Length; i++)
			{
				measCounts[i] = Endian.Reverse(binReader.ReadUInt16());
			}
		}

		/// <summary>
		/// Writes as many counts as measCounts holds, so the item is 22 bytes only with 8 counts;
		/// measCounts must already be set, as it is on an item filled by FromBinary.
		/// </summary>
		public void ToBinary(BinaryWriter binWriter)
		{
			binWriter.Write(Endian.Reverse(tickerOverflows));
			binWriter.Write(Endian.Reverse(tickerCounter));
			foreach (ushort count in measCounts)
			{
				binWriter.Write(Endian.Reverse(count));
			}
		}
	}

	/// <summary>
	/// Scan packet: label, wavelength and number of scan positions (3 x 2 bytes, big-endian), then
	/// one item per position to the end of the block.
	/// </summary>
	public struct SunriseAbsorbanceMultiDataPacket : ISunriseAbsorbanceMultiDataPacket
	{
		private ushort labelNumber;
		private ushort exWavelength;
		/// <summary>
		/// Taken from the header as sent; the number of entries in DataItems comes from the block
		/// length, not from this field.
		/// </summary>
		private ushort numPackets;
		/// <summary>
		/// Set only by FromBinary, since there is no setter, so ToBinary needs a prior FromBinary
		/// to have items to write.
		/// </summary>
		private SunriseAbsorbanceDataItem[] dataItems;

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

		public ushort NumberOfPackets
		{
			get { return numPackets; }
			set { numPackets = value; }
		}

		public SunriseAbsorbanceDataItem[] DataItems
		{
			get { return dataItems; }
		}

		/// <summary>
		/// Inverse of FromBinary: a packet read from a block of 6 + 22n bytes serialises back to 6
		/// header bytes plus n items of 22 bytes.
		/// </summary>
		public byte[] ToBinary()
		{
			MemoryStream memStream = new MemoryStream();
			BinaryWriter binWriter = new BinaryWriter(memStream);
			binWriter.Write(Endian.Reverse(labelNumber));
			binWriter.Write(Endian.Reverse(exWavelength));
			binWriter.Write(Endian.Reverse(numPackets));
			foreach (SunriseAbsorbanceDataItem dataItem in dataItems)
			{
				dataItem.ToBinary(binWriter);
			}
			return memStream.ToArray();
		}

		/// <summary>
		/// Replaces all four fields: label, wavelength and packet count come from the first 6
		/// bytes.
		/// </summary>
		public void FromBinary(byte[] binArray)
		{
			BinaryReader binReader = new BinaryReader(new MemoryStream(binArray));
			labelNumber = Endian.Reverse(binReader.ReadUInt16());
			exWavelength = Endian.Reverse(binReader.ReadUInt16());
			numPackets = Endian.Reverse(binReader.ReadUInt16());
			// For example, 50 bytes give (50 - 6) / 22 = 2 items; extra bytes short of 22 are
			// ignored.
			dataItems = new SunriseAbsorbanceDataItem[(binArray.Length - 6) / SunriseAbsorbanceDataItem.SizeOf];
			for (int i = 0; i < dataItems.Length; i++)
			{
				// The element is accessed by index so FromBinary fills the stored struct, not a
				// copy.
				dataItems[i].FromBinary(binReader);
			}
		}

		/// <summary>
		/// Same layout as the prepare description, but with the packet count first, then label and
		/// wavelength, then one MeasCounts section per item.
		/// </summary>
		public static string GetDebugDescription(ISunriseAbsorbanceMultiDataPacket oDataPacket,
			string sDelimiter, AbsorbanceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Abs Datas: ");
			stringBuilder.Append(sDelimiter);
			stringBuilder.AppendFormat("Packets={0}", oDataPacket.NumberOfPackets);
			stringBuilder.Append(sDelimiter);
			stringBuilder.AppendFormat("Label={0}", oDataPacket.LabelNumber);
			stringBuilder.Append(sDelimiter);
			stringBuilder.AppendFormat("ExWL={0}", oDataPacket.ExWavelength);
			foreach (SunriseAbsorbanceDataItem oDataItem in oDataPacket.DataItems)
			{
				stringBuilder.Append(sDelimiter);
				stringBuilder.AppendFormat("MeasCounts={0}, Ticker(ms)={1}", string.Join(";", oDataItem.measCounts),
					oTickerConverter(oDataItem.tickerOverflows, oDataItem.tickerCounter));
			}
			return stringBuilder.ToString();
		}
	}
}
