using System;

namespace Garlario.At.Instrument.Reader
{
	/// <summary>
	/// Check value stored in front of a block of instrument variables: the XOR of the block's bytes
	/// taken as 32-bit words, little-endian (4 bytes).
	/// </summary>
	internal class VariablesHashCode
	{
		public static int Size = 4;

		private byte[] m_arrHash;

		public VariablesHashCode(byte[] arrHash)
		{
			m_arrHash = new byte[Size];
			Array.Copy(arrHash, m_arrHash, Size);
		}

		public byte[] ToArray()
		{
			return (byte[])m_arrHash.Clone();
		}

		public override bool Equals(object obj)
		{
			VariablesHashCode other = obj as VariablesHashCode;
			return other != null && BitConverter.ToUInt32(other.m_arrHash, 0) == BitConverter.ToUInt32(m_arrHash, 0);
		}

		public override int GetHashCode()
		{
			return BitConverter.ToInt32(m_arrHash, 0);
		}
	}

	/// <summary>
	/// Base of the instrument variable blocks: computes and checks their check values.
	/// </summary>
	internal abstract class VariablesBase
	{
		/// <summary>
		/// With true a block with a wrong check value is reported to the user instead of throwing.
		/// </summary>
		protected bool m_bIgnoreMemoryError = false;

		protected VariablesHashCode CalculateHashCode(byte[] data, int size)
		{
			byte[] hash = new byte[VariablesHashCode.Size];
			for (int i = 0; i < size; i++)
			{
				hash[i % VariablesHashCode.Size] ^= data[i];
			}
			return new VariablesHashCode(hash);
		}

		protected VariablesHashCode CalculateHashCode(byte[] data)
		{
			return CalculateHashCode(data, data.Length);
		}

		protected bool IsHashcodeValid(VariablesHashCode calculated, VariablesHashCode stored)
		{
			return calculated.Equals(stored);
		}
	}
}
