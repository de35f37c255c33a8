using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A radio button of the method editors.
    /// </summary>
    public class GarlarioRadioButton : RadioButton
    {
    }
}
