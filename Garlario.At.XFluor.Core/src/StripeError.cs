using System;
using System.ComponentModel;
using Garlario.At.XFluor.Core.Properties;

namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// StripeError represents a state and an error description which are shown in the cell title of Stripes controls.
	/// </summary>
	public class StripeError
	{
		// ***************
		// MEMBER VARIABLES
		// ***************

		private StripesState m_eState;
		private string m_strText;

		// ***************
		// CONSTRUCTION
		// ***************

		/// <summary>
		/// ctor
		/// </summary>
		public StripeError()
		{
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="eState">state</param>
		/// <param name="strText">error description</param>
		public StripeError(StripesState eState, string strText)
		{
			// The text is stored as given. A null text is shown as empty by ToString.
			m_eState = eState;
			m_strText = strText;
		}

		// ***************
		// ACCESSORS
		// ***************

		/// <summary>
		/// Stripe error state.
		/// </summary>
		public StripesState State
		{
			get { return m_eState; }
			set	{ m_eState = value;}
		}

		/// <summary>
		/// Error description.
		/// </summary>
		public string Text
		{
			get	{ return m_strText;	}
			set	{ m_strText = value;}
		}

		/// <summary>
		/// Build a string representation of the object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string strState = null; 
			// Only the four states listed here have a display text. Any other value throws, so a
			// new StripesState member needs a case here before it is shown.
			switch (m_eState)
			{
				case StripesState.Valid:
					strState = Resources.idsStateValid;
					break;
				case StripesState.Warning:
					strState = Resources.idsStateWarning;
					break;
				case StripesState.Error:
					strState = Resources.idsStateError;
					break;
				case StripesState.Action:
					strState = Resources.idsAction;
					break;
				default:
					throw new InvalidEnumArgumentException();
			}

			// Gives "<state text>: <description>", for example "Warning: low signal" if the
			// warning resource reads "Warning".
			return String.Format("{0}: {1}", strState, m_strText);
		}
	}
}
