namespace App.ConnectionSetup
{
    partial class SetupScreen
    {
        /// <summary>
        /// The tree's rename (F2 or a double click on a connection): the connection takes the typed
        /// name and its node shows it; the field grid, which the rename turned off, comes back with
        /// the connection's fields (its name field among them). An empty name keeps the old one; a
        /// name another connection has is refused when the dialog is accepted (ValidateConnection).
        /// </summary>
        private void _conntable_select(App.Trees.FunctionNode node, string text)
        {
            global::Connections.VendorConnection connection = node != null ? node.Tag as global::Connections.VendorConnection : null;
            if (connection != null && !string.IsNullOrEmpty(text) && text.Trim().Length > 0)
            {
                connection.Name = text.Trim();
                node.Text = connection.Name;
            }
            _validateValuePropertyGrid.Enabled = true;
            if (connection != null && ReferenceEquals(connection, _cmp))
            {
                showProps();
            }
        }
    }
}
