/*
 * Keeps a list of key and callback entries and passes stripe data events to the entries whose key
 * matches. The four public event methods each pick a StripeAction and go through
 * HandleObjectChange. When enabled, that method calls every entry whose key equals the stripe key,
 * the stripe group, or "*". Unregister removes only the first entry that matches both key and
 * callback.
 */
using Garlario.At.Common;
using System.Collections.ObjectModel;
	
namespace Garlario.At.XFluor.Core
{	
	/// <summary>
	/// Class <c>NotificationServer</c> can be used to be notified about operations on 
	/// stripe data. Registered entries are notified when stripe data are added, 
	/// deleted, changed or moved.
	/// </summary>
	public class NotificationServer
	{
		private Collection<NotificationEntry> m_objList = new Collection<NotificationEntry>();
		/// <summary>
		/// When false, HandleObjectChange drops events outright; they are not queued and are not
		/// replayed after re-enabling.
		/// </summary>
		private bool m_bEnabled = true;
		
		public NotificationServer()
		{
		}
		
		public bool Enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		/// <summary>
		/// Duplicates are not checked, so registering the same key and callback twice makes it fire
		/// twice per event, and each Unregister call removes only one copy.
		/// </summary>
		public void Register(string strKey, ChangedNotificationType fctnNotify)
		{
			NotificationEntry objNotify = new NotificationEntry(strKey, fctnNotify);
			m_objList.Add(objNotify);
		}
				
		public void Unregister(string strKey, ChangedNotificationType fctnNotify)
		{
			NotificationEntry objNotify = FindNotificationEntry(strKey, fctnNotify);
			if(objNotify != null)
			{
				m_objList.Remove(objNotify);
			}
		}

		public void ObjectAdded(StripeData objData)
		{
			HandleObjectChange(StripeAction.Added, objData);
		}
		
		public void ObjectDeleted(StripeData objData)
		{
			HandleObjectChange(StripeAction.Deleted, objData);
		}
		
		public void ObjectChanged(StripeData objData)
		{
			HandleObjectChange(StripeAction.Modified, objData);
		}

		public void ObjectMoved(StripeData objData)
		{
			HandleObjectChange(StripeAction.Moved, objData);
		}

		private void HandleObjectChange(StripeAction eAction, StripeData objData)
		{
			if(m_bEnabled)
			{
				// Callbacks must not register or unregister while this loop runs, because changing
				// a Collection during enumeration throws InvalidOperationException.
				foreach(NotificationEntry objNotification in m_objList)
				{
					// The tests are or-ed, so an entry fires once even if several match; for
					// example, key "A" on a stripe with key "A" and group "A" gets one call.
					if(	objNotification.Key == objData.StripeKey	|| 
						objNotification.Key == objData.StripeGroup	||
						objNotification.Key == "*" )
					{
						objNotification.Notify(eAction, objData);
					}
				}
			}
		}
			
		private NotificationEntry FindNotificationEntry(string strKey, ChangedNotificationType fctnNotify)
		{
			foreach(NotificationEntry objNotification in m_objList)
			{
				// Both key and callback must match, so the same callback registered under another
				// key stays in the list.
				if(objNotification.Key == strKey &&
					objNotification.NotifyFunction == fctnNotify )
				{
					return objNotification;
				}
			}
			return null;
		}
	}
}
