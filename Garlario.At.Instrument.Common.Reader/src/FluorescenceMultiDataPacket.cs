/*
 * Represents a fluorescence packet with a packet count in its header: label number, excitation and
 * emission wavelength, then numPackets, followed by FluorescenceDataItem records. Wire order
 * differs from field declaration order, because numPackets comes fourth in both ToBinary and
 * FromBinary. The item list is read to the end of the stream, independent of numPackets.
 * GetDebugDescription formats any IFluorescenceMultiDataPacket.
 */
using System.IO;
using System.Text;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
	public struct FluorescenceMultiDataPacket : IFluorescenceMultiDataPacket
	{
		public ushort numPackets;
		public ushort labelNumber;
		public ushort exWavelength;
		public ushort emWavelength;

		public ushort NumberOfPackets
		{
			get { return numPackets; }
			set { numPackets = value; }
		}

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

		public ushort EmWavelength
		{
			get { return emWavelength; }
			set { emWavelength = value; }
		}

		/// <summary>
		/// Null in a default instance, and it must be assigned before ToBinary, which iterates it.
		/// </summary>
		public FluorescenceDataItem[] dataItems;
		public FluorescenceDataItem[] DataItems
		{
			get { return dataItems; }
		}

		public void ToBinary(BinaryWriter binWriter)
		{
			binWriter.Write(Endian.Reverse(labelNumber));
			binWriter.Write(Endian.Reverse(exWavelength));
			binWriter.Write(Endian.Reverse(emWavelength));
			// Written after the wavelengths, the same position FromBinary reads it from.
			binWriter.Write(Endian.Reverse(numPackets));
			foreach (FluorescenceDataItem fdi in dataItems)
				fdi.ToBinary(binWriter);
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
			labelNumber = Endian.Reverse(binReader.ReadUInt16());
			exWavelength = Endian.Reverse(binReader.ReadUInt16());
			emWavelength = Endian.Reverse(binReader.ReadUInt16());
			numPackets = Endian.Reverse(binReader.ReadUInt16());
			// The item count comes from the remaining byte length and not from numPackets, so the
			// two can differ.
			dataItems = FluorescenceDataItem.ArrayFromBinary(binReader);
		}

		public void FromBinary(byte[] binArray)
		{
			var ms = new MemoryStream(binArray);
			var binReader = new BinaryReader(ms);

			FromBinary(binReader);
		}

		public static string GetDebugDescription(IFluorescenceMultiDataPacket oDataPacket, string sDelimiter, FluorescenceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			var oDataString = new System.Text.StringBuilder();

			oDataString.Append("Fluo Datas: ");
			// Unlike the later fields, Packets follows the prefix with no delimiter: with "|" the
			// result starts "Fluo Datas: Packets=2|Label=1|ExWL=485|...".
			oDataString.AppendFormat("Packets={0}", oDataPacket.NumberOfPackets);

			oDataString.Append(sDelimiter);
			oDataString.AppendFormat("Label={0}", oDataPacket.LabelNumber);

			oDataString.Append(sDelimiter);
			oDataString.AppendFormat("ExWL={0}", oDataPacket.ExWavelength);

			oDataString.Append(sDelimiter);
			oDataString.AppendFormat("EmWL={0}", oDataPacket.EmWavelength);

			oDataString.Append(sDelimiter);
			oDataString.Append("Data: ");
			foreach (var item in oDataPacket.DataItems)
			{
				// With a converter the ticker pair collapses into one converted value, and
				// otherwise the raw counter and overflow count are listed.
				if (oTickerConverter != null)
				{
					oDataString.Append(sDelimiter);
					oDataString.AppendFormat("MeasCount={0}, RefCount={1}, Ticker(ms)={2}",
											 item.measCount,
											 item.refCount,
											 oTickerConverter(item.tickerOverflows, item.tickerCounter));
				}
				else
				{
					oDataString.Append(sDelimiter);
					oDataString.AppendFormat("MeasCount={0}, RefCount={1}, Ticker={2}, TickerOverflows={3}",
											 item.measCount,
											 item.refCount,
											 item.tickerCounter,
											 item.tickerOverflows);
				}
			}

			return oDataString.ToString();
		}
	}
}
