/*
 * Lists four insert operations: Previous, Next, Child and Tree.
 */
namespace Garlario.At.XFluor.Connect
{
    internal enum NodeTreeInsertOperation
    {
        Previous,
        Next,
        Child,
        Tree
    }
}
