using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A combo box of the method editors.
    /// </summary>
    public class GarlarioComboBox : ComboBox
    {
    }
}
