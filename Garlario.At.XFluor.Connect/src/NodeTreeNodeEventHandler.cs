/*
 * Declares the handler signature for node tree node events.
 */
namespace Garlario.At.XFluor.Connect
{
    internal delegate void NodeTreeNodeEventHandler(object sender, NodeTreeNodeEventArgs e);
}
