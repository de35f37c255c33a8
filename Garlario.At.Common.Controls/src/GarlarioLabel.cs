using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// A label of the method editors; input controls show their range errors beside it (ErrReference).
    /// </summary>
    public class GarlarioLabel : Label
    {
    }
}
