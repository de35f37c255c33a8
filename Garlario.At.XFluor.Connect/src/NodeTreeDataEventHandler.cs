/*
 * Declares the handler signature for node tree data events.
 */
namespace Garlario.At.XFluor.Connect
{
    internal delegate void NodeTreeDataEventHandler(object sender, NodeTreeDataEventArgs e);
}
