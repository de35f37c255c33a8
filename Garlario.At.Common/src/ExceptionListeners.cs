using System;
using System.Collections.Generic;

namespace Garlario.At.Common
{
	/// <summary>
	/// Delegate of an listener function that is called for every exception
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void ExceptionListener(object sender, Exception e);

	/// <summary>
	/// An collection of exception listener functions
	/// </summary>
	public class ExceptionListeners
	{
		#region data
		private List<ExceptionListener> m_Listeners = new List<ExceptionListener>();
		#endregion

		#region properties
		/// <summary>
		/// How many exceptions listeners are in this registery
		/// </summary>
		public int Count
		{
			get
			{
				return m_Listeners.Count;
			}
		}
		#endregion

		#region operators
		/// <summary>
		/// Add an exception listener to the registry
		/// </summary>
		/// <param name="listener"></param>
		public void Add(ExceptionListener listener)
		{
			// Duplicates are ignored, so each listener is called at most once per NotifyAll.
			lock (m_Listeners)
			{
				if (!m_Listeners.Exists(
					delegate(ExceptionListener l)
						{
							return (l == listener);
						}))
				{
					m_Listeners.Add(listener);
				}
			}
		}

		/// <summary>
		/// Remove an exception listener from the registry
		/// </summary>
		/// <param name="listener"></param>
		public void Remove(ExceptionListener listener)
		{
			lock (m_Listeners)
			{
				if (m_Listeners.Exists(
					delegate(ExceptionListener l)
						{
							return l == listener;
						}))
				{
					// Exists checks first, so removing an unknown listener does nothing.
					m_Listeners.Remove(listener);
				}
			}
		}
		#endregion

		#region invokation
		/// <summary>
		/// Call every registered exception listener function
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ex"></param>
		public void NotifyAll(object sender, Exception ex)
		{
			// The lock is held while listeners run; a listener that calls Add or Remove from
			// another thread blocks, and a change made during the loop from the same thread breaks
			// the foreach.
			lock (m_Listeners)
			{
				foreach (ExceptionListener listener in m_Listeners)
				{
					// An exception thrown by a listener stops the loop, so later listeners are not
					// called.
					listener(sender, ex);
				}
			}
		}

		/// <summary>
		/// Remove all exception listeners from registry
		/// </summary>
		public void RemoveAll ()
		{
			lock ( m_Listeners )
			{
				m_Listeners.Clear () ;
			}
		}
		#endregion
	}
}
