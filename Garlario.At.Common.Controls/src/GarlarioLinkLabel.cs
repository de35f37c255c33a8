using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A link label of the method editors.
    /// </summary>
    public class GarlarioLinkLabel : LinkLabel
    {
    }
}
