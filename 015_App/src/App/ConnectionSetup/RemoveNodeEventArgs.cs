namespace App.ConnectionSetup
{
    /// <summary>
    /// A request to remove a connection's node from the connection manager's tree: the node, and
    /// whether the user is still to confirm it (the node's own remove button) or has confirmed the
    /// removal of the whole selection already.
    /// </summary>
    internal class RemoveNodeEventArgs
    {
        public RemoveNodeEventArgs(App.Trees.FunctionNode node, bool confirm)
        {
            Node = node;
            Confirm = confirm;
        }

        public App.Trees.FunctionNode Node { get; private set; }

        public bool Confirm { get; private set; }
    }
}
