using System;
using System.Collections.Generic;
using System.IO;

namespace Garlario.At.Instrument.Reader
{
	/// <summary>
	/// Logical positions of a module. The names are the keywords of the instrument
	/// ("ABSOLUTE MTP,OUT", answer of "?ABSOLUTE MTP,POS"), so they must not be renamed.
	/// </summary>
	public enum LOGICALPOSITION
	{
		UNKNOWN,
		IN,
		OUT,
		OUT_RIGHT,
		FLOATING,
		INIT,
		HOME,
		HEATING,
		SHAKING
	}

	/// <summary>
	/// Filter sets; the names are the command words ("EXCITATION 1,...", "#EXCITATION WAVELENGTH").
	/// The values are far apart, so value plus filter index stays unique per set.
	/// </summary>
	public enum FilterSetType
	{
		EXCITATION = 0,
		EMISSION = 100
	}

	/// <summary>
	/// Position of the plate carrier as the driver last moved it.
	/// </summary>
	public enum PlatePosition
	{
		Out,
		In
	}

	/// <summary>
	/// Signal validation of the absorbance calculation.
	/// </summary>
	public enum VALIDATIONMODE
	{
		NoValidation,
		FullValidation
	}

	/// <summary>
	/// Data of a measurement run kept by the driver (reference data of the prepare, keyed
	/// "MeasGain.&lt;label&gt;.&lt;wavelength&gt;" etc.). Dump and Restore carry it over a saved
	/// measurement state; values of type DateTime, ushort and int[][] are kept.
	/// </summary>
	public class MeasurementRuntimeData
	{
		private Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public IDictionary<string, object> Values
		{
			get { return m_Values; }
		}

		/// <summary>
		/// Layout: the tag "MRT01", the entry count, then per entry the key, a type letter
		/// (D = DateTime ticks, U = ushort, A = int[][]) and the value.
		/// </summary>
		public byte[] Dump()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write("MRT01");
			bw.Write(m_Values.Count);
			foreach (KeyValuePair<string, object> pair in m_Values)
			{
				bw.Write(pair.Key);
				if (pair.Value is DateTime)
				{
					bw.Write('D');
					bw.Write(((DateTime)pair.Value).Ticks);
				}
				else if (pair.Value is ushort)
				{
					bw.Write('U');
					bw.Write((ushort)pair.Value);
				}
				else
				{
					int[][] arr = (int[][])pair.Value;
					bw.Write('A');
					bw.Write(arr.Length);
					foreach (int[] row in arr)
					{
						bw.Write(row.Length);
						foreach (int value in row)
						{
							bw.Write(value);
						}
					}
				}
			}
			return ms.ToArray();
		}

		public void Restore(byte[] arrDump)
		{
			BinaryReader br = new BinaryReader(new MemoryStream(arrDump));
			if (br.ReadString() != "MRT01")
			{
				throw Garlario.At.Instrument.Common.InstrumentException.ParameterFormatError("DUMP");
			}
			Dictionary<string, object> values = new Dictionary<string, object>();
			int iCount = br.ReadInt32();
			for (int i = 0; i < iCount; i++)
			{
				string sKey = br.ReadString();
				switch (br.ReadChar())
				{
					case 'D':
						values.Add(sKey, new DateTime(br.ReadInt64()));
						break;
					case 'U':
						values.Add(sKey, br.ReadUInt16());
						break;
					default:
						int[][] arr = new int[br.ReadInt32()][];
						for (int j = 0; j < arr.Length; j++)
						{
							arr[j] = new int[br.ReadInt32()];
							for (int k = 0; k < arr[j].Length; k++)
							{
								arr[j][k] = br.ReadInt32();
							}
						}
						values.Add(sKey, arr);
						break;
				}
			}
			m_Values = values;
		}
	}
}
