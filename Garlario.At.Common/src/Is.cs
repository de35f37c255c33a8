using System;

namespace Garlario.At.Common
{

    public class Is
    {
        /// <summary>
        /// Determines if a character is a numeric character.
        /// </summary>
        /// <param name="value">The character to check.</param>
        /// <returns>Returns true if the character is numeric, otherwise false.</returns>
        public static bool Numeric(char value)
        {
            // Char.IsNumber also accepts Unicode number characters such as superscripts and
            // fractions, not just '0' to '9'.
            return Char.IsNumber(value);
        }

        /// <summary>
        /// Determines if a string is a numeric value.
        /// </summary>
        /// <param name="value">The string to check.</param>
        /// <returns>Returns true if all characters in the string are numeric. Returns false if the string is null, empty, or not numeric.</returns>
        public static bool Numeric(string value)
        {
            // Null and empty strings count as not numeric.
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }

            // Signs, decimal points and spaces fail the check, so "-1" and "1.5" are rejected.
            for (int i = 0; i < value.Length; i++)
            {
                if (!Char.IsNumber(value[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
