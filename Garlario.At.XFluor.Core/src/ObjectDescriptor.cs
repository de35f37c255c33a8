/*
 * Pairs a root object with an optional separate list object, where List falls back to Root
 * whenever no list is set.
 */
using System.Collections.Generic;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// Class which help to create a container (arrayList) which was filled with item
    /// descriptions e.g. for a grid
    /// </summary>
    public class ObjectDescriptor
    {
        private object m_objRoot;
        private object m_objList;

        public object Root
        {
            get { return m_objRoot; }
            set { m_objRoot = value; }
        }

        public object List
        {
            get
            {
                // Example: new ObjectDescriptor(x) gives List == x; after List = y it gives y, and
                // setting List back to null returns x again.
                if (m_objList == null)
                {
                    return m_objRoot;
                }
                else
                {
                    return (object)m_objList;
                }
            }
            set { m_objList = value; }
        }

        public ObjectDescriptor()
        {
            m_objRoot = null;
            m_objList = null;
        }

        public ObjectDescriptor(object objRoot)
        {
            m_objRoot = objRoot;
            m_objList = null;
        }

        public ObjectDescriptor(object objRoot, object objList)
        {
            m_objRoot = objRoot;
            m_objList = objList;
        }

    }
}
