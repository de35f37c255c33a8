/*
 * Pairs a string key with a ChangedNotificationType callback; Notify passes a stripe action and
 * its sender to that callback and does nothing when no callback is set.
 */
namespace Garlario.At.XFluor.Core
{
	class NotificationEntry
	{
		private string m_strKey;
		private ChangedNotificationType m_fctnNotify;

		public NotificationEntry()
		{}
		public NotificationEntry(string strKey, ChangedNotificationType fctnNotify)
		{
			m_strKey = strKey;
			m_fctnNotify = fctnNotify;
		}

		public string Key
		{
			set { m_strKey = value; }
			get { return m_strKey; }
		}
		public ChangedNotificationType NotifyFunction
		{
			set { m_fctnNotify = value; }
			get { return m_fctnNotify; }
		}

		public void Notify(StripeAction eAction, StripeData objSender)
		{
			if (m_fctnNotify != null)
			{
				m_fctnNotify(eAction, objSender);
			}
		}
	}
}
