using System;

namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    /// Event handler for events that pass only data objects
    /// (E.g. ND lists, RangeList)
    /// </summary>
    internal class NodeTreeDataEventArgs : System.EventArgs
    {
        /// <summary>
        /// Event arguments that passes only a data object
        /// </summary>
        private object _Data;

        /// <summary>
        /// Carries any data object; receivers must cast it to the type they expect.
        /// </summary>
        public object Data
        {
            get { return _Data; }
        }

        public NodeTreeDataEventArgs(object data)
        {
            _Data = data;
        }
    }

    /// <summary>
    /// Event handler for events that pass only a node object
    /// (E.g. Expansion View Trigger Event)
    /// </summary>
    internal class NodeTreeNodeEventArgs : System.EventArgs
    {
        private INode _Node;
        /// <summary>
        /// The node as sent by the raiser; it may be null.
        /// </summary>
        public INode Node
        {
            get { return _Node; }
        }

        public NodeTreeNodeEventArgs(INode node)
        {
            _Node = node;
        }
    }

    /// <summary>
    /// Event handler for events that pass both a node and an insert operation,
    /// for insertion (E.g. Node inserted / removed/ updated handlers)
    /// </summary>
    internal class NodeTreeInsertEventArgs : System.EventArgs
    {
        /// <summary>
        /// Tells receivers which change happened, since one argument type serves insert, remove and
        /// update.
        /// </summary>
        private NodeTreeInsertOperation _Operation;
        private object _Node;

        /// <summary>
        /// Gets the modification operation.
        /// </summary>
        /// <value>The operation.</value>
        public NodeTreeInsertOperation Operation
        {
            get { return _Operation; }
        }

        /// <summary>
        /// Typed as object, unlike NodeTreeNodeEventArgs, so receivers must check the type before
        /// use.
        /// </summary>
        public object Node
        {
            get { return _Node; }
        }

        /// <summary>
        /// Both values are fixed at construction and cannot change afterwards.
        /// </summary>
        public NodeTreeInsertEventArgs(NodeTreeInsertOperation operation, object node)
        {
            _Operation = operation;
            _Node = node;
        }
    }
}
