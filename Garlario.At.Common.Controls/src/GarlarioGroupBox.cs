using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A group box of the method editors.
    /// </summary>
    public class GarlarioGroupBox : GroupBox
    {
    }
}
