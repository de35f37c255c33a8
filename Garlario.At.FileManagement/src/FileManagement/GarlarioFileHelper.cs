using System;
using System.Collections;
using Garlario.At.DocumentManagement;

namespace Garlario.At.FileManagement
{
	/// <summary>
	/// Searches in the item tree of a document.
	/// </summary>
	public static class GarlarioFileHelper
	{
		/// <summary>
		/// Counts the items of exactly the given type in the whole tree below the list (through the
		/// Actions of every IItemList) and appends them to found, in document order.
		/// </summary>
		public static int CountType(Type type, IList actions, ref ArrayList found)
		{
			int nCount = 0;
			foreach (object oItem in actions)
			{
				if (oItem.GetType() == type)
				{
					found.Add(oItem);
					nCount++;
				}
				IItemList oList = oItem as IItemList;
				if (oList != null)
				{
					nCount += CountType(type, oList.Actions, ref found);
				}
			}
			return nCount;
		}
	}
}
