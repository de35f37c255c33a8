using System;

namespace Garlario.At.Common
{
	/// <summary>
	/// First-in first-out queue of bytes with a fixed capacity (a ring buffer). Every member locks
	/// the queue, so it is thread-safe as it is.
	/// </summary>
	public class BinaryDataQueue
	{
		public BinaryDataQueue(int capacity)
		{
			m_arrBuffer = new byte[capacity];
		}

		/// <summary>
		/// The queue locks itself; the queue is returned as it is.
		/// </summary>
		public static BinaryDataQueue Synchronized(BinaryDataQueue queue)
		{
			return queue;
		}

		public int QueueSize
		{
			get {
				lock (this) {
					return m_arrBuffer.Length;
				}
			}
		}

		/// <summary>
		/// Changes the capacity; the bytes queued are kept. A size smaller than the bytes queued
		/// throws.
		/// </summary>
		public void SetQueueSize(int size)
		{
			lock (this) {
				if (size < m_iCount) {
					throw new ArgumentOutOfRangeException("size");
				}
				byte[] arrNew = new byte[size];
				for (int i = 0; i < m_iCount; i++) {
					arrNew[i] = m_arrBuffer[(m_iHead + i) % m_arrBuffer.Length];
				}
				m_arrBuffer = arrNew;
				m_iHead = 0;
			}
		}

		public int BytesInQueue
		{
			get {
				lock (this) {
					return m_iCount;
				}
			}
		}

		public void Clear()
		{
			lock (this) {
				m_iHead = 0;
				m_iCount = 0;
			}
		}

		/// <summary>
		/// Appends as many of the bytes as fit; returns the number appended.
		/// </summary>
		public int PutBytes(byte[] arrBytes, int iStartIndex, int cbCount)
		{
			lock (this) {
				int iPut = Math.Min(cbCount, m_arrBuffer.Length - m_iCount);
				for (int i = 0; i < iPut; i++) {
					m_arrBuffer[(m_iHead + m_iCount + i) % m_arrBuffer.Length] = arrBytes[iStartIndex + i];
				}
				m_iCount += iPut;
				return iPut;
			}
		}

		/// <summary>
		/// Removes up to cbCount bytes from the head into arrBytes at iStartIndex; returns the
		/// number removed.
		/// </summary>
		public int GetBytes(ref byte[] arrBytes, int iStartIndex, int cbCount)
		{
			lock (this) {
				int iGet = Math.Min(cbCount, m_iCount);
				for (int i = 0; i < iGet; i++) {
					arrBytes[iStartIndex + i] = m_arrBuffer[(m_iHead + i) % m_arrBuffer.Length];
				}
				m_iHead = (m_iHead + iGet) % m_arrBuffer.Length;
				m_iCount -= iGet;
				return iGet;
			}
		}

		/// <summary>
		/// The byte at the given distance from the head, left in the queue.
		/// </summary>
		public byte PeekByte(int iOffset)
		{
			lock (this) {
				if (iOffset < 0 || iOffset >= m_iCount) {
					throw new ArgumentOutOfRangeException("iOffset");
				}
				return m_arrBuffer[(m_iHead + iOffset) % m_arrBuffer.Length];
			}
		}

		private byte[] m_arrBuffer;
		private int m_iHead = 0;
		private int m_iCount = 0;
	}
}
