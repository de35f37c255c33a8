/*
 * Holds the application's shared colors as public static fields. Any code can read or reassign
 * them at run time, and every later reader sees the change. The constructor does nothing.
 */
using System.Drawing;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// Helperclass which holds all defined XFluor Colors. 
    /// </summary>
    public class XFluorColors
    {

        public XFluorColors()
        {
        }

        public static Color PaneBackgroundA = Color.LightGray;
        public static Color PaneBackgroundB = Color.White;

        public static Color StripesBackgroundA = Color.White;
        public static Color StripesBackgroundB = Color.White;


        public static Color SelectionA = Color.DarkOrange;
        public static Color SelectionB = Color.Gold;

        public static Color StateNormal = Color.Gainsboro;
        public static Color StateWarning = Color.Gold;
        public static Color StateError = Color.Tomato;
        /// <summary>
        /// Three components give an opaque color, since FromArgb with red, green and blue sets
        /// alpha to 255.
        /// </summary>
        public static Color StateAction = Color.FromArgb(149, 221, 223);

        /// <summary>
        /// Measurement should be in progress, but wasn't.
        /// </summary>
        public static Color EditModeUnknown = SystemColors.Control;
        /// <summary>
        /// Same value as EditModeUnknown; SystemColors.Control follows the current Windows color
        /// scheme.
        /// </summary>
        public static Color EditModeMeasurement = SystemColors.Control;
        public static Color EditModeCalibrate = Color.LimeGreen;
        public static Color Rollover = Color.Gold;
    }
}
