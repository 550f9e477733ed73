namespace AccountLookup
{
    partial class AdvancedToolStrip
    {
        /// <summary>RebuildItems under the name the main window calls after a reconnect.</summary>
        public void Rebuild()
        {
            RebuildItems();
        }
    }
}
