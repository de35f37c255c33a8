/*
 * Groups static Windows Forms helpers for showing an exception in a configured dialog, bringing a
 * form to the front or restoring it from any thread, and percent-escaping a string for a URL. The
 * two window helpers check InvokeRequired and re-enter themselves on the form's thread through
 * Invoke, so worker threads may call them. EscapeURLCharacters works character by character and
 * keeps no state.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.XFluor.Core.Properties;

namespace Garlario.At.XFluor.Core
{
    public class Utils
    {

        #region Exception handling
        /// <summary>
        /// Show an exception as information with a stacktrace and additional information, Standard Garlario ExceptionBox
        /// </summary>
        /// <param name="ex"></param>
        /// <returns>DialogResult</returns>
        public static DialogResult ShowExceptionInfoBox(Exception ex, Form form)
        {
            ExceptionMessageBox box = new ExceptionMessageBox(ex, ExceptionMessageBoxButtons.Custom, ExceptionMessageBoxSymbol.Error, ExceptionMessageBoxDefaultButton.Button1, System.Windows.Forms.Application.ProductName);

            box.SetButtonText("Close");
            box.ShowMoreInformation = true;
            box.Caption = XFluor.Core.Properties.Resources.ApplicationTitle;
            box.Beep = true;
            box.ShowHelpButton = true;
            box.ShowSaveButton = true;
            box.ShowCopyClipboard = true;

            // Stays OK when showing the dialog throws, so callers then see OK rather than the
            // button the user chose.
            DialogResult result = DialogResult.OK;
            try
            {
                if (form != null)
                {
                    result = box.ShowDialog(form);
                }
                else
                {
                    // Without an owner, the first open form is used. If no form is open, indexing
                    // OpenForms throws and the fallback below runs.
                    result = box.ShowDialog(System.Windows.Forms.Application.OpenForms[0]);
                }
            }
            catch (Exception exI)
            {
                // Fallback: shows the message of the display failure first, then the original
                // exception's message, each in a plain message box.
                MessageBox.Show(exI.Message);
                MessageBox.Show(ex.Message);
            }

            return result;
        }
        #endregion Exception handling

        #region Procedural BringToFront Code Support
        /// <summary>
        /// Matches the signature of both window helpers, so each can pass itself to Invoke.
        /// </summary>
        private delegate void BringToFrontAppForm(Form oForm);
        /// <summary>
        /// Bring Window to front post AutoEvent initiation by data acq or another app
        /// to notify user of auto event 
        /// uses a topmost trick to force window to front
        /// </summary>
        /// <param name="oAppWindow"></param>
        public static void BringToFrontAppWindow(Form oAppWindow)
        {
            if (oAppWindow != null)
            {
                // True on a thread other than the one that created the form. Invoke blocks until
                // the UI thread has run the same method with the same form, and there this check
                // is false.
                if (oAppWindow.InvokeRequired)
                {
                    oAppWindow.Invoke(
                        new BringToFrontAppForm(BringToFrontAppWindow),
                        new object[] { oAppWindow });
                }
                else
                {
                    // Restoring first lets a minimized window come forward before the TopMost
                    // toggle.
                    oAppWindow.WindowState = FormWindowState.Normal;
                    //Tried to just set oAppWindow.TopMost = true; but Xfluor window would occasionaly
                    //show obscured behind GARLARIO_OnSite.
                    oAppWindow.TopMost = true;      // if window is not active this forces it to front
                    oAppWindow.BringToFront();      // bring to front incase it is currently active
                    oAppWindow.TopMost = false;     // restore Z-state
                }
            }
        }
        /// <summary>
        /// Normalize window by setting its windows state to WindowState.Normal
        /// </summary>
        /// <param name="oForm"></param>
        public static void NormalizeAppWindow(Form oAppWindow)
        {
            if (oAppWindow != null)
            {
                if (oAppWindow.InvokeRequired)
                {
                    oAppWindow.Invoke(
                        new BringToFrontAppForm(NormalizeAppWindow),
                        new object[] { oAppWindow });
                }
                else
                {
                    oAppWindow.WindowState = FormWindowState.Normal;
                }
            }
        }
        #endregion Procedural Code Support

        #region ASCII charaters

        /// <summary>
        /// Percent-escapes a fixed set of characters one by one: "a b/c" becomes "a%20b%2Fc".
        /// Letters, digits and any character not listed below, such as '.', ':' or '=', pass
        /// through unchanged. A null input throws at urlIn.Length. The initial capacity is three
        /// times the input length, and the builder grows if the output is longer.
        /// </summary>
        static public string EscapeURLCharacters(string urlIn)
        {
            System.Text.StringBuilder sbUrlOut = new System.Text.StringBuilder(urlIn.Length * 3);
            for (int i = 0; i < urlIn.Length; i++)
            {
                char ch = urlIn[i];
                switch (ch)
                {
                    case ' ':
                        sbUrlOut.Append("%20");
                        break;
                    case '\"':
                        sbUrlOut.Append("%22");
                        break;
                    case '#':
                        sbUrlOut.Append("%23");
                        break;
                    // Percent itself is escaped, so already escaped input is escaped again: "%20"
                    // becomes "%2520".
                    case '%':
                        sbUrlOut.Append("%25");
                        break;
                    case '/':
                        sbUrlOut.Append("%2F");
                        break;
                    case '&':
                        sbUrlOut.Append("%26");
                        break;
                    case '\'':
                        sbUrlOut.Append("%27");
                        break;
                    case '<':
                        sbUrlOut.Append("%3C");
                        break;
                    case '>':
                        sbUrlOut.Append("%3E");
                        break;
                    case '?':
                        sbUrlOut.Append("%3F");
                        break;
                    case '[':
                        sbUrlOut.Append("%5B");
                        break;
                    case '\\':
                        sbUrlOut.Append("%5C");
                        break;
                    case ']':
                        sbUrlOut.Append("%5D");
                        break;
                    case '^':
                        sbUrlOut.Append("%5E");
                        break;
                    case '{':
                        sbUrlOut.Append("%7B");
                        break;
                    case '|':
                        sbUrlOut.Append("%7C");
                        break;
                    case '}':
                        sbUrlOut.Append("%7D");
                        break;
                    case '~':
                        sbUrlOut.Append("%7E");
                        break;
                    // A CR, an LF, and the pairs CR LF or LF CR each become a single %0A, skipping
                    // the second character of a pair: "a\r\nb" gives "a%0Ab".
                    case '\r':
                        sbUrlOut.Append("%0A");
                        if (i + 1 < urlIn.Length && urlIn[i + 1] == '\n') ++i;
                        break;
                    case '\n':
                        sbUrlOut.Append("%0A");
                        if (i + 1 < urlIn.Length && urlIn[i + 1] == '\r') ++i;
                        break;
                    default:
                        {
                            // Only characters 0xA1 through 0xFE are encoded as UTF-8. Each gives
                            // two bytes written as lowercase hex, so é (U+00E9) becomes "%c3%a9".
                            // Other characters outside the cases above are copied as they are,
                            // including 0xA0, 0xFF, control characters other than CR and LF, and
                            // anything above 0xFF.
                            if (ch > 0xA0 && ch < 0xFF)
                            {
                                // Convert the byte into Unicode.
                                System.Text.UTF8Encoding utfe = new System.Text.UTF8Encoding();
                                byte[] inBytes = utfe.GetBytes(new char[] { ch });

                                if (inBytes.Length == 2)
                                {
                                    string strHigh = String.Format("{0:x}", inBytes[0]);
                                    string strLow = String.Format("{0:x}", inBytes[1]);

                                    string strUnicode = String.Format("%{0}%{1}", strHigh, strLow);
                                    sbUrlOut.Append(strUnicode);
                                    // Leaves the switch here, skipping the plain copy of the
                                    // character below.
                                    break;
                                }
                            }
                        }
                        sbUrlOut.Append(urlIn[i]);
                        break;
                }
            }
            return sbUrlOut.ToString();
        }
        #endregion

    }
}
