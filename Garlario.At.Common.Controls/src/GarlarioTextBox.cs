using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A text box of the method editors.
    /// </summary>
    public class GarlarioTextBox : TextBox
    {
    }
}
