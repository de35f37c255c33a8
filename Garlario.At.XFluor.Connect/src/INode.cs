namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    /// A node of a node tree, as carried by NodeTreeNodeEventArgs.
    /// </summary>
    internal interface INode
    {
    }
}
