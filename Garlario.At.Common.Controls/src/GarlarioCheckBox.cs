using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A check box of the method editors.
    /// </summary>
    public class GarlarioCheckBox : CheckBox
    {
    }
}
