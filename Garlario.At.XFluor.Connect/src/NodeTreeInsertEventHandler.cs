/*
 * Declares the handler signature for node tree insert events.
 */
namespace Garlario.At.XFluor.Connect
{
    internal delegate void NodeTreeInsertEventHandler(object sender, NodeTreeInsertEventArgs e);
}
