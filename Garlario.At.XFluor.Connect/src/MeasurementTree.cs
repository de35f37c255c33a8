using System;
using System.Collections;
using System.Collections.Generic;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    /// The action tree of a measurement script, flattened in the order the items run (each item
    /// before its children). The result output asks it which script items belong to an action the
    /// measurement server reports (by the item's ID); every item handed out is marked as processed,
    /// so that the items before a measurement are reported once and DetermineUnprocessedActions
    /// returns only what was never reported.
    /// </summary>
    public class MeasurementTree
    {
        /// <summary>
        /// One script item of the tree.
        /// </summary>
        public class TreeItem
        {
            private object m_oData;
            private int m_nLevel;
            private bool m_bHasMoreLabels;
            private bool m_bProcessed;
            private bool m_bCuvette;
            private int m_nLast;

            internal TreeItem(object oData, int nLevel, bool bCuvette)
            {
                m_oData = oData;
                m_nLevel = nLevel;
                m_bCuvette = bCuvette;
            }

            /// <summary>
            /// The document object of the item (Well, Shaking, MeasurementAbsorbance, ReadingLabel, ...).
            /// </summary>
            public object Data
            {
                get { return m_oData; }
            }

            /// <summary>
            /// Nesting depth, 0 for the items directly in the measurement.
            /// </summary>
            public int Level
            {
                get { return m_nLevel; }
            }

            /// <summary>
            /// True on a range measurement whose reading labels follow it in the tree.
            /// </summary>
            public bool HasMoreLabels
            {
                get { return m_bHasMoreLabels; }
                internal set { m_bHasMoreLabels = value; }
            }

            internal bool Processed
            {
                get { return m_bProcessed; }
                set { m_bProcessed = value; }
            }

            /// <summary>
            /// True when the item lies within a cuvette cycle.
            /// </summary>
            internal bool Cuvette
            {
                get { return m_bCuvette; }
            }

            /// <summary>
            /// Index of the last item of the subtree of this item.
            /// </summary>
            internal int Last
            {
                get { return m_nLast; }
                set { m_nLast = value; }
            }

            internal int ID
            {
                get
                {
                    Base oBase = m_oData as Base;
                    return (oBase != null) ? oBase.ID : -1;
                }
            }
        }

        private List<TreeItem> m_oItems = new List<TreeItem>();

        public MeasurementTree(GarlarioMeasurement measurement)
        {
            AddItems(measurement.Actions, 0, false);
        }

        private void AddItems(IList oActions, int nLevel, bool bCuvette)
        {
            if (oActions == null)
            {
                return;
            }
            foreach (object oAction in oActions)
            {
                if (oAction == null)
                {
                    continue;
                }
                bool bCuvetteItem = bCuvette || oAction is MeasurementCuvetteManualCycle;
                TreeItem oItem = new TreeItem(oAction, nLevel, bCuvetteItem);
                int nIndex = m_oItems.Count;
                m_oItems.Add(oItem);
                IItemList oList = oAction as IItemList;
                if (oList != null)
                {
                    AddItems(oList.Actions, nLevel + 1, bCuvetteItem);
                }
                oItem.Last = m_oItems.Count - 1;

                if (oAction is RangeMeasurement)
                {
                    for (int i = nIndex + 1; i <= oItem.Last; i++)
                    {
                        if (m_oItems[i].Data is ReadingLabel)
                        {
                            oItem.HasMoreLabels = true;
                            break;
                        }
                    }
                }
            }
        }

        private int IndexOfID(int nID, bool bCuvette)
        {
            for (int i = 0; i < m_oItems.Count; i++)
            {
                if (m_oItems[i].ID == nID && (bCuvette || !m_oItems[i].Cuvette))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The items not yet processed that come before the item with the ID nID, its enclosing items
        /// included (outside cuvette cycles unless bCuvette). The item itself and its subtree are
        /// marked processed, as their parameters are those of the measurement section.
        /// </summary>
        public List<TreeItem> DeterminePreActionsForID(int nID, bool bCuvette)
        {
            List<TreeItem> oResult = new List<TreeItem>();
            int nIndex = IndexOfID(nID, bCuvette);
            if (nIndex < 0)
            {
                return oResult;
            }
            for (int i = 0; i < nIndex; i++)
            {
                TreeItem oItem = m_oItems[i];
                if (!oItem.Processed && (bCuvette || !oItem.Cuvette))
                {
                    oItem.Processed = true;
                    oResult.Add(oItem);
                }
            }
            for (int i = nIndex; i <= m_oItems[nIndex].Last; i++)
            {
                m_oItems[i].Processed = true;
            }
            return oResult;
        }

        /// <summary>
        /// The item with the ID nID and its subtree (outside cuvette cycles unless bCuvette), also
        /// when they were reported before (an action inside a kinetic runs once per cycle).
        /// </summary>
        public List<TreeItem> DetermineActionsForID(int nID, bool bCuvette)
        {
            List<TreeItem> oResult = new List<TreeItem>();
            int nIndex = IndexOfID(nID, bCuvette);
            if (nIndex >= 0)
            {
                for (int i = nIndex; i <= m_oItems[nIndex].Last; i++)
                {
                    m_oItems[i].Processed = true;
                    oResult.Add(m_oItems[i]);
                }
            }
            return oResult;
        }

        /// <summary>
        /// Every item never reported so far (the actions after the last measurement), in run order.
        /// </summary>
        public List<TreeItem> DetermineUnprocessedActions()
        {
            List<TreeItem> oResult = new List<TreeItem>();
            foreach (TreeItem oItem in m_oItems)
            {
                if (!oItem.Processed)
                {
                    oItem.Processed = true;
                    oResult.Add(oItem);
                }
            }
            return oResult;
        }
    }
}
