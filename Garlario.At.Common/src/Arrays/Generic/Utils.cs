using System;
using System.Collections.Generic;

namespace Garlario.At.Common.Arrays.Generic {
    /// <summary>
    /// Provides methods comparing two arrays of any type. Non generic implementations are available in
    /// <see cref="Garlario.At.Common.Arrays.Generic.Utils"/>.
    /// </summary>
    /// <typeparam name="T">The types of the arrays.</typeparam>
    public class Utils<T> {
        /// <summary>
        /// Compares two arrays.
        /// </summary>
        /// <param name="arr1">First array to compare.</param>
        /// <param name="arr2">Second array to compare.</param>
        /// <returns>An integer that indicates the relative order of the values being compared. 
        /// For more details, see <see cref="IComparer{T}.Compare"/>.</returns>
        /// <remarks>The single elements of the arrays are compared by IComparer{T}.Compare(). If
        /// an element index is undefined the current one is used.</remarks>
        public static int Compare(T[] arr1, T[] arr2) {
            // First issue could be handled by Array.CompareTo(Array), but for consistency issues it is implemented by ourselves.
            if (arr1.Length != arr2.Length) {
                // Any shorter array orders before any longer one, whatever its elements; a null
                // array throws NullReferenceException here.
                return arr1.Length.CompareTo(arr2.Length);
            }
            // Get comparer.
            IComparer<T> comparer = Comparer<T>.Default;
            int size = arr1.Length;
            // Compare single elements.
            for (var i = 0; i < size; i++) {
                // Comparer<T>.Default orders null before any non-null reference, and throws if T
                // implements neither IComparable<T> nor IComparable.
                var n = comparer.Compare(arr1[i], arr2[i]);
                if (n != 0) {
                    return n;
                }
            }
            // Only equal lengths with every pair comparing as zero reach this point, so two empty
            // arrays are equal.
            return 0;
        }

        /// <summary>
        /// Returns the index of the value if present.
        /// </summary>
        /// <param name="arr1">First array to compare.</param>
        /// <param name="value">the value to search for.</param>
        /// <param name="index">the index of the arrays value.</param>
        /// <returns>Returns true if the value is present on index position.</returns>
        public static bool TryGetIndex(T[] arr1, T value, out int index) {
            index = -1;

            // Equality here means a comparer result of zero rather than Equals, so values that
            // only sort equally also match.
            IComparer<T> comparer = Comparer<T>.Default;
            var size = arr1.Length;

            for (var i = 0; i < size; i++) {
                var n = comparer.Compare(arr1[i], value);

                // The first matching index wins, so a duplicate value always reports its lowest
                // index.
                if (n == 0) {
                    index = i;
                    return true;
                }
            }
            // index stays -1 whenever false is returned, including for an empty array.
            return false;
        }

        /// <summary>
        /// Calculation of minimum and maximum values found in a given array. In addtion to the minimum and maximum values, their appropriate index
        /// is returned.
        /// </summary>
        /// <param name="arr1">The array to search for minimum and maximum values.</param>
        /// <param name="minValue">The minimum value found in the array.</param>
        /// <param name="minIndex">The index of the previously calculated minimum value.</param>
        /// <param name="maxValue">The maximum value found in the array.</param>
        /// <param name="maxIndex">The index of the previously calculated maximum value.</param>
        /// <returns>True if calculation of minimum indices is successful, false otherwise.</returns>
        /// <exception cref="ArgumentNullException"/>
        public static bool MinMax(T[] arr1, ref T minValue, ref int minIndex, ref T maxValue, ref int maxIndex) {
            if (arr1 == null) {
                throw new ArgumentNullException("arr", "Null not allowed to specifiy the array.");
            }
            // Retrieve array size. If size is zero there is no maximum value to determine and false is return.
            var size = arr1.Length;
            // On an empty array false is returned and the ref arguments keep whatever values the
            // caller passed in.
            if (size > 0) {
                IComparer<T> comparer = Comparer<T>.Default;

                minValue = arr1[0];
                minIndex = 0;

                maxValue = arr1[0];
                maxIndex = 0;
                
                // The else branch is safe because an element below the current minimum can never
                // also be above the current maximum, since max >= min.
                for (var i = 1; i < size; i++) {
                    // The strict comparisons keep the first index of equal minimum or maximum
                    // values.
                    if (comparer.Compare(arr1[i], minValue) < 0) {
                        minValue = arr1[i];
                        minIndex = i;
                    } else if (comparer.Compare(arr1[i], maxValue) > 0) {
                        maxValue = arr1[i];
                        maxIndex = i;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates the minimum value found in the given array.
        /// </summary>
        /// <param name="arr">The array to search for the minimum value.</param>
        /// <returns>The minimum value.</returns>
        public static T Min(T[] arr) {
            // arr[0] is read before MinMax runs, so an empty array throws IndexOutOfRangeException
            // and a null array throws NullReferenceException rather than ArgumentNullException.
            var minValue = arr[0];
            var maxValue = arr[0];
            var minIndex = -1;
            var maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return minValue;
        }

        /// <summary>
        /// Calculates the maximum value found in a given array.
        /// </summary>
        /// <param name="arr">The array to search for the maximum value.</param>
        /// <returns>The maximum value.</returns>
        public static T Max(T[] arr) {
            var minValue = arr[0];
            var maxValue = arr[0];
            var minIndex = -1;
            var maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return maxValue;
        }

        /// <summary>
        /// Caculation of the minimum value of a given array.
        /// </summary>
        /// <param name="arr">The array to search for the minimum value.</param>
        /// <param name="minValue">The minimum value found in the array.</param>
        /// <returns>The index of the minimum value.</returns>
        /// <remarks>If multiple minimum values are found, the first found index is returned.</remarks>
        public static int MinIndex(T[] arr, ref T minValue) {
            // The caller's minValue is overwritten whenever the array is non-empty; only the max
            // locals are seeded here.
            var maxValue = arr[0];
            var minIndex = -1;
            var maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return minIndex;
        }

        /// <summary>
        /// Caculation of the maximum value of a given array.
        /// </summary>
        /// <param name="arr">The array to search for the maximum value.</param>
        /// <param name="maxValue">The maximum value found in the array.</param>
        /// <returns>The index of the maximum value.</returns>
        /// <remarks>If multiple maximum values are found, the first found index is returned.</remarks>
        public static int MaxIndex(T[] arr, ref T maxValue) {
            // As in MinIndex, arr[0] fails first on an empty array, so the -1 index can never be
            // returned.
            var minValue = arr[0];
            var minIndex = -1;
            var maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return maxIndex;
        }
    }
}
