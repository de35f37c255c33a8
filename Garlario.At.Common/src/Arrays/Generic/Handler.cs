using System;

namespace Garlario.At.Common.Arrays.Generic {
    /// <summary>
    /// This class collects functions to handle arrays and return information about these arrays.
    /// </summary>
    public class Handler {
        /// <summary>
        /// Creates an array receiving the desired values.
        /// </summary>
        /// <param name="arrValues">Storage for the values.</param>
        /// <param name="iMin">Minimum value the array should store. Note that if iMin > iMax an exception is thrown.</param>
        /// <param name="iMax">Maximum value the array should store. Note that if iMax < iMin an exception is thrown.</param>
        /// <param name="iSteps">The step value which should be used while calculating the desired array. Note that if
        /// iStep < 0 an exception is thrown.</param>
        /// <returns>The size of the generated array, except if an exception is thrown. In this case, the return value is undefined.</returns>
        /// <example>If called  <c>Handler.ArrayFactory( out int[] arrMakeInts, 1, 5, 1 )</c> the array is filled with
        /// the values 1,2,3,4,5.
        /// Additionally, if called <c>Handler.ArrayFactory( out int[] arrMakeOdds, 1, 9, 2 )</c>  the array is filled with
        /// the values 1,3,5,7,9.</example>
        static public int ArrayFactory( out int[] arrValues, int iMin, int iMax, int iSteps ) {
            // Check the specified step size.
            if ( ( iSteps < 0 ) || ( ( iSteps == 0 ) && ( iMin != iMax ) ) ) {
                // A zero step is only accepted for a single-value range, because otherwise the
                // size calculation would divide by zero.
                throw new ArgumentOutOfRangeException( "step" );
            }
            // Checked after the step so that a negative step is reported as a step error even when
            // min and max are also reversed.
            if ( iMin > iMax ) {
                throw new ArgumentOutOfRangeException( "min/max" );
            }
            // Calculate the size. If min an max are equal (Step also has to be zero) 1 array field is generated. Otherwise
            // the calculated size is build.
            int iSize = ( iSteps == 0 ) ? 1 : ( iMax - iMin ) / iSteps + 1;
            // Generate array and fill it.
            arrValues = new int[ iSize ];
            // The array always has room for every step, so Fill writes all iSize values; with 1,
            // 9, 2 that is (9-1)/2+1 = 5 values.
            return Fill( ref arrValues, iMin, iMax, iSteps );
        }

        /// <summary>
        /// Fills an existing array of any size with the values from the specified range and step size.
        /// </summary>
        /// <param name="arrValues">The array to be filled with values.</param>
        /// <param name="iMin">The minimum value the array should store. If iMin is higher than iMax an exception is thrown.</param>
        /// <param name="iMax">The maximum value the array should store. If iMax is lower than iMin an exception is thrown.</param>
        /// <param name="iSteps">The step size which should be used.</param>
        /// <returns>The size of the generated array. If parameter isn't observed an exception is raised.</returns>
        public static int Fill(ref int[] arrValues, int iMin, int iMax, int iSteps) {
            if ((iSteps < 0) || ((iSteps == 0) && (iMin != iMax))) {
                throw new ArgumentOutOfRangeException("step");
            }
            if (iMin > iMax) {
                throw new ArgumentOutOfRangeException("min/max");
            }
            // Calculate the size. If min an max are equal (Step also has to be zero) 1 array field is generated. Otherwise
            // the calculated size is build.
            int iSize = (iSteps == 0) ? 1 : (iMax - iMin) / iSteps + 1;

            // Ensure that no more elements are filled than the array can hold.
            if (arrValues.Length < iSize) {
                // A shorter array is filled only as far as its length, so the values beyond that
                // length are dropped without an error.
                iSize = arrValues.Length;
            }

            // Fill the array in the following for-loop.
            for (int i = 0, value = iMin; i < iSize; i++) {
                arrValues[i] = value;
                value += iSteps;
            }

            // This is the array length, not the number of values written, so any trailing fields
            // of a longer array keep their old contents.
            return arrValues.Length;
        }
    }
}
