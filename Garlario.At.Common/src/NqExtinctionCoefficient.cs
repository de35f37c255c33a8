namespace Garlario.At.Common
{
	/// <summary>
	/// Nanoquant calculations. Structure for extinction coefficient.
	/// </summary>
	public struct NqExtinctionCoefficient
	{
		/// <summary>
		/// Plain struct with no checks; the default instance has wavelength 0 and absorbtion 0.
		/// </summary>
		int m_iWavelength;
		float m_fAbsorbtion;

		/// <summary>
		/// Wavelength
		/// </summary>
		public int Wavelength
		{
			get { return m_iWavelength; }
			set { m_iWavelength = value; }
		}

		/// <summary>
		/// Absorbtion for Wavelength
		/// </summary>
		public float Absorbtion
		{
			get { return m_fAbsorbtion; }
			set { m_fAbsorbtion = value; }
		}

		/// <summary>
		/// construction
		/// </summary>
		/// <param name="iWavelength"></param>
		/// <param name="fAbsorbtion"></param>
		public NqExtinctionCoefficient ( int iWavelength, float fAbsorbtion )
		{
			// Both fields must be set in a struct constructor before it returns.
			m_iWavelength = iWavelength;
			m_fAbsorbtion = fAbsorbtion;
		}
	}
}
