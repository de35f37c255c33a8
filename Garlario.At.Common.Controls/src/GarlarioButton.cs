using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A push button of the method editors.
    /// </summary>
    public class GarlarioButton : Button
    {
    }
}
