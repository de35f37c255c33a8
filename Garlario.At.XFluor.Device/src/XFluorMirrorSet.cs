/*
 * Holds a list of mirror entries that callers change directly through Items. FindMirrorByType
 * scans the list in order and returns the first entry whose Type equals the argument exactly
 * (case-sensitive), or null when none does.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.XFluor.Device
{
    public class XFluorMirrorSet
    {
        private List<XFluorMirrorEntry> m_objList = new List<XFluorMirrorEntry>();

        public XFluorMirrorSet()
        {
        }

        public List<XFluorMirrorEntry> Items
        {
            get { return m_objList; }
        }

        public XFluorMirrorEntry FindMirrorByType(String strType)
        {
            foreach (XFluorMirrorEntry entry in m_objList)
            {
                if (entry.Type == strType) return entry;
            }
            return null;
        }

        public override string ToString()
        {
            // Shows only the entry count, for example "Count = 3".
            return string.Format("Count = {0}", m_objList.Count);
        }
    }
}
