namespace App.PortfolioManagement
{
    /// <summary>
    /// The groups panel's rebalance / generate-orders editor. The program's source holds no editor for a
    /// group's orders (the panel's report button says "Not Implemented" the same way), so opening it tells
    /// the user so instead of doing nothing.
    /// </summary>
    internal static class GroupEditor
    {
        /// <summary>Opens the editor of the selected groups' orders for the session the toggles belong to.</summary>
        public static void OpenEditor(global::FeatureToggles featureToggles)
        {
            AdvancedMessageBox.ShowErrorDialog("Not Implemented", null);
        }
    }
}
