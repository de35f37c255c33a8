using System;
using System.Collections.Generic;
using log4net;

namespace Garlario.At.Common
{
    public class SortedList<T> : List<T>
    {
        #region MethodsWithBug
        /// <summary>
        /// Adds the elements of the specified collection to the end of the List.
        /// </summary>
        /// <param name="collection">
        /// The collection whose elements should be added to the end of the System.Collections.Generic.List4&lt;T&gt;. The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.
        /// </param>
        public void AddSortedRange(IEnumerable<T> collection)
        {
            // Each element is inserted on its own with a binary search, so the result stays sorted
            // whatever the order of the input.
            foreach (T item in collection)
            {
                AddSorted(item);
            }
        }
        /// <summary>
        ///  Adds an element to the List, so that it is included in the sorted order.
        /// </summary>
        /// <param name="item">The item to be added.</param>
        public void AddSorted(T item)
        {
            // BinarySearch is only meaningful while the list is already sorted by the default
            // comparer of T, so every insertion into this list must keep that order.
            int index = base.BinarySearch(item);

            if (index < 0)
            {
                // A negative result is the bitwise complement of the first larger element's index;
                // for example, -3 becomes 2. An equal item is inserted at the found index, in
                // front of the match.
                index = ~index;
            }

            base.Insert(index, item);
        }

        /// <summary>
        /// Sets corresponding at the specified index and modifies the List, so that it is included in the sorted order.
        /// </summary>
        /// <param name="item">The item with which to modify.</param>
        /// <param name="index">The position where the item is located in the List</param>
        public void ModifySorted(T item, int index)
        {
            // The old entry is removed before the search, so the search never finds the entry
            // being replaced.
            RemoveAt(index);

            index = base.BinarySearch(item);

            if (index < 0)
            {
                index = ~index;
            }

            base.Insert(index, item);
        } 
        #endregion
    }
}
