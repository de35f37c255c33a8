using System;

namespace Garlario.At.Common.Arrays.Generic {
    /// <summary>
    /// Provides methods comparing arrays of any type using CompareTo.
    /// </summary>
    public class Utils {
        /// <summary>
        /// Fills the given array with the specified value.
        /// </summary>
        /// <typeparam name="T">The type of every element inside the array which will be filled..</typeparam>
        /// <param name="arr">Reference to the array which will be filled.</param>
        /// <param name="value">The value to be copied and be set inside the array.</param>
        /// <returns>Number of elements which were filled with the specified value.</returns>
        public static int Fill<T>(T[] arr, T value) {
            // Check each expression of the array fill it with the specified value.
            for (var i = arr.GetUpperBound(0) + 1; i-- != 0;) {
                // For a reference type every element gets the same reference, not a copy of the
                // object.
                arr[i] = value;
            }
            return arr.Length;
        }

        /// <summary>
        /// Fills the given two dimensional array with the specified value.
        /// </summary>
        /// <typeparam name="T">The type of every element inside the array which will be filled..</typeparam>
        /// <param name="arr">Reference to the array which will be filled.</param>
        /// <param name="value">The value to be copied and be set inside the array.</param>
        /// <returns>Number of elements which were filled with the specified value.</returns>
        public static int Fill<T>(T[,] arr, T value) {
            // Check each expression of the array fill it with the specified value.
            for (var major = arr.GetUpperBound(0) + 1; major-- != 0;) {
                // The upper bound is read again for every row, which is harmless because
                // rectangular arrays have equal row lengths.
                for (var minor = arr.GetUpperBound(1) + 1; minor-- != 0;) {
                    arr[major, minor] = value;
                }
            }
            // Length of a rectangular array is the product of both dimensions, e.g. 3 by 4 gives
            // 12.
            return arr.Length;
        }

        /// <summary>
        /// Compares two arrays.
        /// </summary>
        /// <param name="arr1">First array to compare.</param>
        /// <param name="arr2">Second array to compare.</param>
        /// <returns>An integer that indicates the relative order of the values being compared. 
        /// For more details, see <see cref="IComparable{T}.CompareTo"/>.</returns>
        /// <remarks>The single elements of the arrays are compared by IComparable{T}.CompareTo(). If
        /// an element index is undefined the current one is used.</remarks>
        public static int Compare<T>(T[] arr1, T[] arr2) where T : IComparable<T> {
            // First issue could be handled by Array.CompareTo(Array), but for consistency issues it is implemented by ourselves.
            if(arr1.Length != arr2.Length) {
                // The length ordering comes before any element comparison, so {9} orders before
                // {1, 1}.
                return arr1.Length.CompareTo(arr2.Length);
            }
            // Get size.
            int size = arr1.GetUpperBound(0) + 1;
            // Compare single elements.
            for(int i = 0; i < size; i++) {
                // A null element in arr1 throws NullReferenceException here; a null in arr2 is
                // passed on to that element's CompareTo.
                int n = arr1[i].CompareTo(arr2[i]);
                if(n != 0) {
                    return n;
                }
            }
            return 0;
        }

        /// <summary>
        /// Calculation of minimum and maximum values found in a given array. In addtion to the minimum and maximum values, their appropriate index
        /// is returned.
        /// </summary>
        /// <typeparam name="T">The type of the array.</typeparam>
        /// <param name="arr1">The array to search for minimum and maximum values.</param>
        /// <param name="minValue">The minimum value found in the array.</param>
        /// <param name="minIndex">The index of the previously calculated minimum value.</param>
        /// <param name="maxValue">The maximum value found in the array.</param>
        /// <param name="maxIndex">The index of the previously calculated maximum value.</param>
        /// <returns>True if calculation of minimum indices is successful, false otherwise.</returns>
        /// <exception cref="ArgumentNullException"/>
        public static bool MinMax<T>(T[] arr1, ref T minValue, ref int minIndex, ref T maxValue, ref int maxIndex) where T : IComparable<T>{
            if(arr1==null) {
                // The parameter name reported is "arr", even though the parameter itself is named
                // arr1.
                throw new ArgumentNullException("arr","Null not allowed to specifiy the array.");
            }
            // Retrieve array size. If size is zero there is no maximum value to determine and false is return.
            int size = arr1.Length;
            if(size>0) {
                minValue = arr1[0];
                minIndex = 0;
                maxValue = arr1[0];
                maxIndex = 0;
                for(int i = 1;i<size;i++) {
                    // A strictly smaller value replaces the minimum, so ties keep the earliest
                    // index; for {3, 1, 1} minIndex is 1.
                    if(arr1[i].CompareTo(minValue)<0) {
                        minValue = arr1[i];
                        minIndex = i;
                    } else if(arr1[i].CompareTo(maxValue)>0) {
                        maxValue = arr1[i];
                        maxIndex = i;
                    }
                }
                return true;
            }
            // The ref outputs are left untouched on this path, so callers must test the return
            // value before using them.
            return false;
        }

        /// <summary>
        /// Calculates the minimum value found in the given array.
        /// </summary>
        /// <typeparam name="T">The type of the array.</typeparam>
        /// <param name="arr">The array to search for the minimum value.</param>
        /// <returns>The minimum value.</returns>
        public static T Min<T>(T[] arr) where T : IComparable<T> {
            // Seeding from arr[0] means an empty array fails here with IndexOutOfRangeException,
            // before MinMax can return false.
            T minValue = arr[0];
            T maxValue = arr[0];
            int minIndex = -1;
            int maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return minValue;
        }

        /// <summary>
        /// Calculates the maximum value found in a given array.
        /// </summary>
        /// <typeparam name="T">The type of the array.</typeparam>
        /// <param name="arr">The array to search for the maximum value.</param>
        /// <returns>The maximum value.</returns>
        public static T Max<T>(T[] arr) where T : IComparable<T> {
            T minValue = arr[0];
            T maxValue = arr[0];
            int minIndex = -1;
            int maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return maxValue;
        }

        /// <summary>
        /// Caculation of the minimum value of a given array.
        /// </summary>
        /// <typeparam name="T">The type of the array.</typeparam>
        /// <param name="arr">The array to search for the minimum value.</param>
        /// <param name="minValue">The minimum value found in the array.</param>
        /// <returns>The index of the minimum value.</returns>
        /// <remarks>If multiple minimum values are found, the first found index is returned.</remarks>
        public static int MinIndex<T>(T[] arr, ref T minValue) where T : IComparable<T> {
            // The caller's minValue is replaced by MinMax whenever the array has elements.
            T maxValue = arr[0];
            int minIndex = -1;
            int maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return minIndex;
        }

        /// <summary>
        /// Caculation of the maximum value of a given array.
        /// </summary>
        /// <typeparam name="T">The type of the array.</typeparam>
        /// <param name="arr">The array to search for the maximum value.</param>
        /// <param name="maxValue">The maximum value found in the array.</param>
        /// <returns>The index of the maximum value.</returns>
        /// <remarks>If multiple maximum values are found, the first found index is returned.</remarks>
        public static int MaxIndex<T>(T[] arr, ref T maxValue) where T : IComparable<T> {
            // The index is -1 only if MinMax returned false, and that cannot happen after arr[0]
            // has been read successfully.
            T minValue = arr[0];
            int minIndex = -1;
            int maxIndex = -1;
            MinMax(arr, ref minValue, ref minIndex, ref maxValue, ref maxIndex);
            return maxIndex;
        }
    }
}
