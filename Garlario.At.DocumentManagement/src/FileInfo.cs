using System;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Header of a document file: who made it, when, with what, and for which instrument.
	/// </summary>
	public class FileInfo
	{
		private string m_sInfoCreatedFrom;
		private DateTime m_oInfoCreatedAt;
		private string m_sInfoCreatedWith;
		private string m_sInfoDescription;
		private string m_sInfoType;
		private string m_sInfoVersion;
		private string m_sInstrument;

		/// <summary>
		/// User who created the file.
		/// </summary>
		public string InfoCreatedFrom
		{
			get { return m_sInfoCreatedFrom; }
			set { m_sInfoCreatedFrom = value; }
		}

		/// <summary>
		/// Creation time.
		/// </summary>
		public DateTime InfoCreatedAt
		{
			get { return m_oInfoCreatedAt; }
			set { m_oInfoCreatedAt = value; }
		}

		/// <summary>
		/// Program or class that created the file.
		/// </summary>
		public string InfoCreatedWith
		{
			get { return m_sInfoCreatedWith; }
			set { m_sInfoCreatedWith = value; }
		}

		/// <summary>
		/// Free description.
		/// </summary>
		public string InfoDescription
		{
			get { return m_sInfoDescription; }
			set { m_sInfoDescription = value; }
		}

		/// <summary>
		/// Kind of content, e.g. "Garlario.Measurement.Fragment".
		/// </summary>
		public string InfoType
		{
			get { return m_sInfoType; }
			set { m_sInfoType = value; }
		}

		/// <summary>
		/// Version of the content.
		/// </summary>
		public string InfoVersion
		{
			get { return m_sInfoVersion; }
			set { m_sInfoVersion = value; }
		}

		/// <summary>
		/// Instrument the file was made for.
		/// </summary>
		public string Instrument
		{
			get { return m_sInstrument; }
			set { m_sInstrument = value; }
		}
	}
}
