namespace App.ConnectionSetup
{
    partial class CopyRightsForm
    {
        /// <summary>
        /// The scrolling area the copyright text is laid out in (InitializeComponent makes it).
        /// </summary>
        private AdvancedControls.AdvancedScrollablePanel separatorScreen;
    }
}
