/*
 * Hands out increasing 64-bit sequence numbers through one lazily created instance whose counter
 * is static and shared by every caller; each request also raises a count exposed by References.
 */
using System;

namespace Garlario.At.Common.Results
{
	/// <summary>
	/// This class is an internal class of DataOutput Measurement for
	/// generating a sequence number.
	/// </summary>
	internal class Sequence
	{
		private Sequence() 
		{ 
			m_nNumOfReferences = 0;
		}

		internal static int References
		{
			get { return m_nNumOfReferences; }
		}

		private static Sequence GetInstance()
		{
			if (m_oInstance == null)
			{
				m_oInstance = new Sequence();
			}
			m_nNumOfReferences++;
			return m_oInstance;
		}

		private UInt64 GenerateSequence()
		{
			// Values run 1 to UInt64.MaxValue; the call after MaxValue is returned resets the
			// counter to 0 and returns 1, so 0 is never returned.
			if (m_nSequenceNumber >= UInt64.MaxValue)
			{
				m_nSequenceNumber = 0;
			}
			return ++m_nSequenceNumber;
		}

		internal static UInt64 GenerateSequenceNumber()
		{
			return Sequence.GetInstance().GenerateSequence();
		}

		private static Sequence m_oInstance = null; 
		private static UInt64   m_nSequenceNumber = 0;
		private static int m_nNumOfReferences; 
	}
}
