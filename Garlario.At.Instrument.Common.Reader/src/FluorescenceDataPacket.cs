/*
 * Represents a fluorescence data packet: a header of label number, excitation wavelength and
 * emission wavelength, followed by FluorescenceDataItem records. FromBinary reads the header and
 * then hands the same reader to FluorescenceDataItem.ArrayFromBinary, which consumes the rest of
 * the stream, so the packet must end its buffer. GetDebugDescription builds a readable line from
 * any IFluorescenceDataPacket.
 */
using System.IO;
using System.Text;
using Garlario.At.Common.Data;

namespace Garlario.At.Instrument.Common.Reader
{
	public struct FluorescenceDataPacket : IFluorescenceDataPacket
	{
		public ushort labelNumber;
		public ushort exWavelength;
		public ushort emWavelength;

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
		/// Null in a default instance until FromBinary runs or it is assigned, and ToBinary
		/// iterates it, so it must be set first.
		/// </summary>
		public FluorescenceDataItem[] dataItems;
		public FluorescenceDataItem[] DataItems
		{
			get { return dataItems; }
		}

		/// <summary>
		/// Writes the header and then each item in order, matching the layout FromBinary expects.
		/// </summary>
		public void ToBinary(BinaryWriter binWriter)
		{
			binWriter.Write(Endian.Reverse(labelNumber));
			binWriter.Write(Endian.Reverse(exWavelength));
			binWriter.Write(Endian.Reverse(emWavelength));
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
			// No item count is stored, so the count comes from the bytes remaining after the
			// header.
			dataItems = FluorescenceDataItem.ArrayFromBinary(binReader);
		}
		
		public void FromBinary(byte[] binArray)
		{
			var ms = new MemoryStream(binArray);
			var binReader = new BinaryReader(ms);

			FromBinary(binReader);
		}

		/// <summary>
		/// Each field is preceded by sDelimiter: with "|" and no converter the result starts "Fluo
		/// Datas: |Label=1|ExWL=485|EmWL=520|Data: |MeasCount=...".
		/// </summary>
		public static string GetDebugDescription(IFluorescenceDataPacket oDataPacket, string sDelimiter, FluorescenceDataItem.ConvertTickerDelegate oTickerConverter)
		{
			var oDataString = new System.Text.StringBuilder();

			oDataString.Append("Fluo Datas: ");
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
				
				// With a converter the ticker pair is shown as one converted value, and without
				// one the raw counter and overflow count are printed.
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
