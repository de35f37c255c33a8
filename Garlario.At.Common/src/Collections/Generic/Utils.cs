/*
 * Finds the smallest and largest element of a collection in one pass, using the given comparer or
 * the default one. Min and Max seed both ref outputs, call MinMax and throw when it reports no
 * result. Only inputs that implement ICollection<T> are scanned, and any other enumerable yields
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Garlario.At.Common.Collections.Generic
{
	public class Utils<T>
	{
		public static bool MinMax(IEnumerable<T> collection, IComparer<T> comparer, ref T minValue, ref T maxValue)
		{
			if (collection == null) {
				throw new ArgumentNullException("collection", "Null parameter not allowed.");
			}
			ICollection <T> tType = collection as ICollection<T>;
			// Only an ICollection<T> is scanned. Other enumerables, such as iterator results, fall
			// through to return false, which makes Min and Max throw.
			if (tType != null) {
				IComparer<T> comp = comparer;
				if (comparer == null) {
					comp = Comparer<T>.Default;
				}
				int count = tType.Count;
				bool found = false;
				// The first item seeds both outputs. For {5, 2, 9}, 5 sets min and max, 2 lowers
				// min and 9 raises max. An item below min cannot also exceed max, so the max test
				// is skipped in that case.
				foreach (T item in tType) {
					if (found) {
						if (comp.Compare(item, minValue) < 0) {
							minValue = item;
						} else if (comp.Compare(item, maxValue) > 0) {
							maxValue = item;
						}
					} else {
						minValue = item;
						maxValue = item;
						found = true;
					}
				}

				// False here means the collection was empty, and the ref arguments keep the
				// caller's values.
				return found;
			}
			return false;
		}

		public static T Min(IEnumerable<T> collection, IComparer<T> comparer)
		{
			// Without a public parameterless constructor, GetConstructor returns null and
			// the default value of T is used.
			Type ctor = typeof(T);
			Type[] parameterTypes = new Type[] { };
			ConstructorInfo objectCtor = ctor.GetConstructor(parameterTypes);
			T minValue = objectCtor != null ? (T)objectCtor.Invoke(null) : default(T);
			T maxValue = objectCtor != null ? (T)objectCtor.Invoke(null) : default(T);	/// I only need this to fullfill the interface requirements.
			// Throws for an empty collection and for an input that is not an ICollection<T>, since
			// MinMax returns false in both cases.
			if (MinMax(collection, comparer, ref minValue, ref maxValue) == false) {
				throw new System.ArrayTypeMismatchException("Min couldn't calculate the minimum for the used array type.");
			}
			return minValue;
		}

		public static T Max(IEnumerable<T> collection, IComparer<T> comparer)
		{
			Type ctor = typeof(T);
			Type[] parameterTypes = new Type[] { };
			ConstructorInfo objectCtor = ctor.GetConstructor(parameterTypes);
			T minValue = objectCtor != null ? (T)objectCtor.Invoke(null) : default(T);
			T maxValue = objectCtor != null ? (T)objectCtor.Invoke(null) : default(T);
			if (MinMax(collection, comparer, ref minValue, ref maxValue) == false) {
				throw new System.ArrayTypeMismatchException("Max couldn't calculate the maximum for the used array type.");
			}
			return maxValue;
		}
	}
}
