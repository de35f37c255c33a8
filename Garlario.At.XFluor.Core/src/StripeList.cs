/*
 * Holds an ordered flat list of StripeData that encodes a tree through each item's Indent. A
 * stripe's parent is the nearest earlier stripe with a smaller Indent, and its subtree is the run
 * of following stripes with a larger Indent. Each item's StripeIndex caches its list position:
 * InsertStripe, RemoveStripe and MoveStripe renumber the items afterwards, and most lookups index
 * the list through StripeIndex, so they depend on that numbering. HandleObjectChange broadcasts
 * change notifications to every item, and PrepareGenerateXML resets the counter that GetNextNodeID
 * numbers nodes from.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.XFluor.Core
{
	public class StripeList
	{
		bool m_bInUpdate;
		List<StripeData> m_objNodesList = new List<StripeData>();
		int m_nNodeID;
		bool m_bNotifications = true;

		public StripeList()
		{
		}

		public List<StripeData> Items
		{
			set { m_objNodesList = value; }
			get { return m_objNodesList; }
		}
		public int SelStripesCount
		{
			get
			{
				int iCount = 0;
				foreach (StripeData o in m_objNodesList)
				{
					if (o.Stripe != null)
					{
						if (o.Stripe.Selected == true)
							iCount++;
					}
				}

				return iCount;
			}
		}
		public int Count
		{
			get
			{
				return m_objNodesList.Count;
			}
		}

		/// <summary>
		/// Returns the first selected stripe in list order, or null; items with a null Stripe are
		/// skipped.
		/// </summary>
		public StripesBar SelectedStripe
		{
			get
			{
				StripesBar oRetVal = null;
				foreach (StripeData o in m_objNodesList)
				{
					if (o.Stripe != null)
					{
						if (o.Stripe.Selected == true)
						{
							oRetVal = o.Stripe;
							break;
						}
					}
				}

				return oRetVal;
			}
		}
		public System.Collections.ObjectModel.Collection<StripesBar> SelectedStripes
		{
			get
			{
				System.Collections.ObjectModel.Collection<StripesBar> myStripes = new System.Collections.ObjectModel.Collection<StripesBar>();
				foreach (StripeData o in m_objNodesList)
				{
					if (o.Stripe != null)
					{
						if (o.Stripe.Selected == true)
						{
							myStripes.Add(o.Stripe);
						}
					}
				}

				return myStripes;
			}
		}

		public bool NotificationsEnabled
		{
			set { m_bNotifications = value; }
			get { return m_bNotifications; }
		}

		public void PrepareGenerateXML()
		{
			m_nNodeID = 0;
		}
		/// <summary>
		/// Pre-increments, so the first ID after PrepareGenerateXML is 1.
		/// </summary>
		public int GetNextNodeID()
		{
			return ++m_nNodeID;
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
			// m_bInUpdate blocks re-entry: an ObjectAdded, ObjectDeleted, ObjectChanged or
			// ObjectMoved call made while an item handles a notification is dropped, not queued.
			// With NotificationsEnabled false, nothing is broadcast. Every item, including objData
			// itself, receives the notification.
			if (m_bNotifications == true && m_bInUpdate == false)
			{
				m_bInUpdate = true;
				foreach (StripeData o in m_objNodesList)
				{
					o.StripeHandleNotification(eAction, objData);
				}
				m_bInUpdate = false;
			}
		}

        public void ScriptDone()
        {
            foreach (StripeData o in m_objNodesList)
            {
                o.ScriptDone();
            }
        }

        /// <summary>
        /// Keeps StripeIndex equal to the list position. The Items setter does not call this, so a
        /// list assigned there keeps whatever indexes its items already carry.
        /// </summary>
        private void UpdateIndex()
        {
            int nIndex = 0;
            foreach (StripeData o in m_objNodesList)
            {
                o.StripeIndex = nIndex++;
            }
        }
        public void InsertStripe(int nIndex, StripeData objData)
        {
            m_objNodesList.Insert(nIndex, objData);
            // Gives the item a back-reference to this list.
            objData.List = this;
            UpdateIndex();
        }

        public void RemoveStripe(int nItem)
        {
            m_objNodesList.RemoveAt(nItem);
            UpdateIndex();
        }
        public void RemoveStripe(StripeData objData)
        {
            // Removes by the item's cached StripeIndex, so that index must be current.
            if (objData != null)
                RemoveStripe(objData.StripeIndex);
        }

        public void MoveStripe(StripeData objData, int nNewPos)
        {
            // The stripe now at nNewPos is remembered before removal, and objData is reinserted in
            // front of it, so the removal cannot shift the target. Example: moving A to 2 in
            // [A,B,C,D] remembers C; removal gives [B,C,D] with C at index 1, and the result is
            // [B,A,C,D]. A position at or past the end appends.
            StripeData objNext = (nNewPos < m_objNodesList.Count) ? m_objNodesList[nNewPos] : null;
            m_objNodesList.Remove(objData);
            UpdateIndex();
            if (objNext != null)
                m_objNodesList.Insert(objNext.StripeIndex, objData);
            else
                m_objNodesList.Add(objData);
            UpdateIndex();
        }
        
        public bool HasStripe(string strKey)
        {
            if (GetStripePos(strKey) >= 0)
                return true;

            return false;
        }
        /// <summary>
        /// Returns the index of the first stripe with this key, or -1.
        /// </summary>
        public int GetStripePos(string strKey)
        {
            foreach (StripeData o in m_objNodesList)
            {
                if (o.StripeKey == strKey)
                    return o.StripeIndex;
            }

            return -1;
        }
        public int GetStripePos(string strKey, int nStart)
        {
            foreach (StripeData o in m_objNodesList)
            {
                // Only stripes after nStart match; nStart itself is excluded.
                if (o.StripeIndex > nStart && o.StripeKey == strKey)
                    return o.StripeIndex;
            }

            return -1;
        }

        public StripeData GetIndexItem(int nIndex)
        {
            StripeData objData = null;
            if (nIndex < m_objNodesList.Count)
                objData = m_objNodesList[nIndex];

            return objData;
        }
        /// <summary>
        /// nAppearance counts from 1, so 1 returns the first stripe with this key; 0 or a value
        /// beyond the number of matches returns null.
        /// </summary>
        public StripeData GetStripe(string strKey, int nAppearance)
        {
            int nCount = 1;
            foreach (StripeData o in m_objNodesList)
            {
                if (o.StripeKey == strKey)
                {
                    if (nCount == nAppearance)
                        return o;

                    nCount++;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts stripes at objData's indent that share its StripeGroup, from just after the
        /// parent up to and including objData, so the first such stripe gives 1. The result is 0
        /// when the scan reaches a stripe shallower than the parent or when objData has no parent.
        /// </summary>
        public int GroupAppearanceInParent(StripeData objData)
        {
            StripeData objParent = FindParentStripe(objData);
            if (objParent != null)
            {
                int nCount = 0;
                int nParentIdent = objParent.Indent;
                for (int i = objParent.StripeIndex + 1; i < m_objNodesList.Count; i++)
                {
                    if (m_objNodesList[i].Indent < nParentIdent)
                        return 0;    //child not found
                    if (m_objNodesList[i].Indent == objData.Indent && m_objNodesList[i].StripeGroup == objData.StripeGroup)
                        nCount++;
                    if (m_objNodesList[i] == objData)
                        return nCount;

                }
            }

            return 0;
        }
        /// <summary>
        /// Same scan as GroupAppearanceInParent, but it matches StripeKey instead of StripeGroup.
        /// </summary>
        public int StripeAppearanceInParent(StripeData objData)
        {
            StripeData objParent = FindParentStripe(objData);
            if (objParent != null)
            {
                int nCount = 0;
                int nParentIdent = objParent.Indent;
                for (int i = objParent.StripeIndex + 1; i < m_objNodesList.Count; i++)
                {
                    if (m_objNodesList[i].Indent < nParentIdent)
                        return 0;    //child not found
                    if (m_objNodesList[i].Indent == objData.Indent && m_objNodesList[i].StripeKey == objData.StripeKey)
                        nCount++;
                    if (m_objNodesList[i] == objData)
                        return nCount;

                }
            }

            return 0;
        }
        /// <summary>
        /// Sums NumberOfLabels over stripes at objData's indent up to and including objData, which
        /// gives the label count through objData. For example, siblings with 2, 1 and 3 labels give
        /// 6 for the third.
        /// </summary>
        public int LabelNumberInParent(StripeData objData)
        {
            StripeData objParent = FindParentStripe(objData);
            if (objParent != null)
            {
                int nCount = 0;
                int nParentIdent = objParent.Indent;
                for (int i = objParent.StripeIndex + 1; i < m_objNodesList.Count; i++)
                {
                    if (m_objNodesList[i].Indent < nParentIdent)
                        return 0;    //child not found
                    if (m_objNodesList[i].Indent == objData.Indent)
                        nCount += m_objNodesList[i].NumberOfLabels;
                    if (m_objNodesList[i] == objData)
                        return nCount;

                }
            }

            return 0;
        }
        /// <summary>
        /// Returns the first stripe after the parent with objData's indent and key, which may be
        /// objData itself.
        /// </summary>
        public StripeData FirstAppearanceInParent(StripeData objData)
        {
            StripeData objParent = FindParentStripe(objData);
            if (objParent != null)
            {
                int nParentIdent = objParent.Indent;
                for (int i = objParent.StripeIndex + 1; i < m_objNodesList.Count; i++)
                {
                    if (m_objNodesList[i].Indent < nParentIdent)
                        return null;    //child not found
                    if (m_objNodesList[i].Indent == objData.Indent && m_objNodesList[i].StripeKey == objData.StripeKey)
                        return m_objNodesList[i];
                }
            }

            return null;
        }

        public StripeData FindNextStripe(StripeData objStart, string strKey)
        {
            // A null start searches from the beginning; otherwise the start stripe itself is
            // skipped.
            int nIndex = 0;
            if (objStart != null)
                nIndex = objStart.StripeIndex + 1;

            for (; nIndex < m_objNodesList.Count; nIndex++)
            {
                if (m_objNodesList[nIndex].StripeKey == strKey)
                    return m_objNodesList[nIndex];
            }

            return null;
        }
        public StripeData FindNextStripe(StripeData objStart, string strKey1, string strKey2)
        {
            int nIndex = 0;
            if (objStart != null)
                nIndex = objStart.StripeIndex + 1;

            for (; nIndex < m_objNodesList.Count; nIndex++)
            {
                if (m_objNodesList[nIndex].StripeKey == strKey1 || m_objNodesList[nIndex].StripeKey == strKey2)
                    return m_objNodesList[nIndex];
            }

            return null;
        }
        public StripeData FindNextStripe(StripeData objStart, string strKey1, string strKey2, string strKey3)
        {
            int nIndex = 0;
            if (objStart != null)
                nIndex = objStart.StripeIndex + 1;

            for (; nIndex < m_objNodesList.Count; nIndex++)
            {
                if (m_objNodesList[nIndex].StripeKey == strKey1 ||
                    m_objNodesList[nIndex].StripeKey == strKey2 ||
                    m_objNodesList[nIndex].StripeKey == strKey3)
                    return m_objNodesList[nIndex];
            }

            return null;
        }

        public StripeData FindPrevStripe(StripeData objStart, string strKey)
        {
            // A null start searches backwards from the last stripe.
            int nIndex = m_objNodesList.Count - 1;
            if (objStart != null)
                nIndex = objStart.StripeIndex - 1;   //skip start stripe

            for (; nIndex >= 0; nIndex--)
            {
                if (m_objNodesList[nIndex].StripeKey == strKey)
                    return m_objNodesList[nIndex];
            }

            return null;
        }
        public StripeData FindPrevStripe(StripeData objStart, string strKey1, string strKey2)
        {
            // Unlike the one-key overload, objStart must not be null here, because its StripeIndex
            // is read directly.
            for (int nIndex = objStart.StripeIndex - 1; nIndex >= 0; nIndex--)
            {
                if (m_objNodesList[nIndex].StripeKey == strKey1 || m_objNodesList[nIndex].StripeKey == strKey2)
                    return m_objNodesList[nIndex];
            }

            return null;
        }

        public StripeData GetNextStripe(StripeData objStripe)
        {
            StripeData objData = null;
            int nIndex = objStripe.StripeIndex + 1;
            if (nIndex < m_objNodesList.Count)
                objData = m_objNodesList[nIndex];

            return objData;
        }
        public StripeData GetNextStripeInParent(StripeData objStart)
        {
            int nIndex = objStart.StripeIndex + 1;
            if (nIndex < m_objNodesList.Count)
            {
                // Only the directly adjacent stripe is checked, so null is returned when that
                // stripe sits at another indent, even if a later stripe shares objStart's indent.
                if (m_objNodesList[nIndex].Indent == objStart.Indent)
                    return m_objNodesList[nIndex];
            }

            return null;
        }
        public StripeData GetPrevStripeInParent(StripeData objStart)
        {
            int nIndex = objStart.StripeIndex - 1;
            if (nIndex >= 0)
            {
                if (m_objNodesList[nIndex].Indent == objStart.Indent)
                    return m_objNodesList[nIndex];
            }

            return null;
        }
        public StripeData GetNextStripeInParent(StripeData objStart, string strKey)
        {
            StripeData objData = GetNextStripeInParent(objStart);
            if (objData != null)
            {
                if (objData.StripeKey == strKey)
                    return objData;
            }

            return null;
        }
        public StripeData GetPrevStripeInParent(StripeData objStart, string strKey)
        {
            StripeData objData = GetPrevStripeInParent(objStart);
            if (objData != null)
            {
                if (objData.StripeKey == strKey)
                    return objData;
            }

            return null;
        }

        /// <summary>
        /// Walks backwards to the nearest earlier stripe with a smaller Indent. The start's indent
        /// is read from the list slot at its StripeIndex, so that index must be current. A stripe
        /// with no shallower predecessor, such as a first stripe at indent 0, yields null.
        /// </summary>
        public StripeData FindParentStripe(StripeData objWork)
        {

            int nIndex = objWork.StripeIndex;
            int nIndent = m_objNodesList[nIndex].Indent;
            for (nIndex--; nIndex >= 0; nIndex--)
            {
                if (m_objNodesList[nIndex].Indent < nIndent)
                    return m_objNodesList[nIndex];
            }

            return null;
        }
        public StripeData FindParentStripe(StripeData objWork, string strKey)
        {
            // Climbs one ancestor at a time and returns the nearest one whose key matches; objWork
            // itself is never tested.
            while (objWork != null)
            {
                objWork = FindParentStripe(objWork);
                if (objWork != null && objWork.StripeKey == strKey)
                    return objWork;
            }

            return null;
        }
        public StripeData FindRootStripe(StripeData objWork)
        {
            StripeData objData = null;

            // Returns the topmost ancestor, or objWork itself if it has no parent; null input
            // gives null.
            while (objWork != null)
            {
                objData = objWork;
                objWork = FindParentStripe(objWork);
            }

            return objData;
        }

        public StripeData FindPrevStripeInParentTree(StripeData objStart, string strType)
        {
            if (objStart != null)
            {
                int nIndent = objStart.Indent;
                // Searches only earlier stripes at objStart's depth or deeper and stops at the
                // first shallower stripe, which is its parent. It finds earlier siblings and their
                // descendants, never ancestors.
                for (int nIndex = objStart.StripeIndex - 1; nIndex >= 0; nIndex--)
                {
                    if (m_objNodesList[nIndex].Indent < nIndent)
                        break;	// done nothing found until now
                    else if (m_objNodesList[nIndex].StripeKey == strType)
                        return m_objNodesList[nIndex];
                }
            }

            return null;
        }
        public StripeData FindStripInParentTree(StripeData objParent, string strType)
        {
            // Starting at the parent itself searches the parent's whole subtree from its first
            // child.
            return FindNextStripeInParentTree(objParent, objParent, strType);
        }
        public StripeData FindNextStripeInParentTree(StripeData objParent, StripeData objStart, string strType)
        {

            if (objParent != null && objStart != null)
            {
                // Stripes deeper than objParent form its subtree, and the first stripe at or above
                // objParent's indent ends the search.
                int nIndent = objParent.Indent + 1;
                for (int nIndex = objStart.StripeIndex + 1; nIndex < m_objNodesList.Count; nIndex++)
                {
                    if (m_objNodesList[nIndex].Indent < nIndent)
                        break;	// done nothing found until now
                    else if (m_objNodesList[nIndex].StripeKey == strType)
                        return m_objNodesList[nIndex];
                }
            }

            return null;
        }
        public bool StripeHasAction(StripeData objParent)
        {
            if (objParent != null)
            {
                for (int nIndex = objParent.StripeIndex + 1; nIndex < m_objNodesList.Count; nIndex++)
                {
                    // This method and the next three scan objParent's subtree, which is the
                    // consecutive following stripes deeper than it, and stop at the first stripe
                    // at or above its indent.
                    if (m_objNodesList[nIndex].Indent <= objParent.Indent)
                        return false;	// done nothing found until now
                    else if (m_objNodesList[nIndex].IsActionStripe)
                        return true;
                }
            }

            return false;
        }
        public StripeData StripeHasChild(StripeData objParent, string strKey)
        {
            if (objParent != null)
            {
                for (int nIndex = objParent.StripeIndex + 1; nIndex < m_objNodesList.Count; nIndex++)
                {
                    if (m_objNodesList[nIndex].Indent <= objParent.Indent)
                        return null;	// done nothing found until now
                    else if (m_objNodesList[nIndex].StripeKey == strKey)
                        return m_objNodesList[nIndex];
                }
            }

            return null;
        }
        public StripeData StripeHasDirectChild(StripeData objParent, string strKey)
        {
            if (objParent != null)
            {
                for (int nIndex = objParent.StripeIndex + 1; nIndex < m_objNodesList.Count; nIndex++)
                {
                    // Only children exactly one level deeper qualify; deeper descendants are
                    // passed over but do not end the scan.
                    if (m_objNodesList[nIndex].Indent <= objParent.Indent)
                        return null;	// done nothing found until now
                    else if (m_objNodesList[nIndex].Indent == objParent.Indent + 1 && m_objNodesList[nIndex].StripeKey == strKey)
                        return m_objNodesList[nIndex];
                }
            }

            return null;
        }
        public StripeData FindRatioStripe(StripeData objParent)
        {
            if (objParent != null)
            {
                for (int nIndex = objParent.StripeIndex + 1; nIndex < m_objNodesList.Count; nIndex++)
                {
                    if (m_objNodesList[nIndex].Indent <= objParent.Indent)
                        return null;	// done nothing found until now
                    else if (m_objNodesList[nIndex].IsRatioStripe)
                        return m_objNodesList[nIndex];
                }
            }

            return null;
        }

        public bool ParentHasOtherRatioStripe(StripeData objStart, string strKey)
        {
            // The nearest ancestor with key strKey bounds the scan. The scan covers the stripes
            // strictly between that ancestor and objStart and looks for a ratio stripe whose key
            // differs from objStart's.
            StripeData objParent = FindParentStripe(objStart, strKey);
            if (objParent != null)
            {
                for (int nIndex = objParent.StripeIndex + 1; nIndex < objStart.StripeIndex; nIndex++)
                {
                    if (m_objNodesList[nIndex].IsRatioStripe == true && m_objNodesList[nIndex].StripeKey != objStart.StripeKey)
                        return true;  
                }
            }

            return false;
        }

        public bool StripeHasRatio(StripeData objParent)
        {
            if (FindRatioStripe(objParent) == null)
                return false;

            return true;
        }

        public int CountMeasurements(StripeData objParent)
        {
            int nMeasureCount = 0;

            if (objParent != null)
            {
                for (int nIndex = objParent.StripeIndex + 1; nIndex < m_objNodesList.Count; nIndex++)
                {
                    if (m_objNodesList[nIndex].Indent <= objParent.Indent)
                        break;	// done nothing found until now

                    // Any descendant with a non-empty StripeClass counts as a measurement, at
                    // every depth.
                    if (!String.IsNullOrEmpty(m_objNodesList[nIndex].StripeClass))
                        nMeasureCount++;
                }
            }

            return nMeasureCount;
        }

        public void RefreshStripeDefs()
        {
            foreach (StripeData o in m_objNodesList)
                o.ReloadDefinitions();
        }
        /// <summary>
        /// Numbers objStripe among the stripes with its key that follow its root, counting from 1;
        /// if it is the second such stripe, 2 is returned. The root is not counted, because
        /// FindNextStripe starts after it.
        /// </summary>
        public int InstanceOfStripeInScript(StripeData objStripe)
        {
            int nIndex = 0;
            StripeData objRoot = FindRootStripe(objStripe);
            StripeData objWork = FindNextStripe(objRoot, objStripe.StripeKey);
            while (objWork != null)
            {
                if (objWork.StripeIndex == objStripe.StripeIndex)
                    return ++nIndex;

                nIndex++;
                objWork = FindNextStripe(objWork, objStripe.StripeKey);
            }

            return nIndex;
        }
    }
}
