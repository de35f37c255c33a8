using System;

namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// XML serializable error description.
	/// </summary>
	public class FinalCheckError
	{
		/// <summary>
		/// Null until ErrorText is set, since the constructor leaves both fields at their defaults.
		/// </summary>
		private string m_StrErrorText;
		private int m_nStripeIndex;

		/// <summary>
		/// Empty standard constructor
		/// </summary>
		public FinalCheckError()
		{
		}

		/// <summary>
		/// Index of the stripe with the error.
		/// </summary>
		public int StripeIndex
		{
			// Defaults to 0 when never set, which is indistinguishable from the first stripe.
			get
			{
				return m_nStripeIndex;
			}
			set
			{
				m_nStripeIndex = value;
			}
		}

		/// <summary>
		/// Description of the final check error.
		/// </summary>
		public string ErrorText
		{
			get
			{
				return m_StrErrorText;
			}
			set
			{
				m_StrErrorText = value;
			}
		}
	}
}
