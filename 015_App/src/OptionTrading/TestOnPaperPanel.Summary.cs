using App.Panels;

namespace OptionTrading
{
    partial class TestOnPaperPanel
    {
        /// <summary>
        /// What the option trader's "Test on paper" tab sums up: the panel itself, whose amount text (the rows it
        /// counts) the tab shows after its name, as the positions and orders tabs show theirs.
        /// </summary>
        public ApplicationPanelBase Summary => this;
    }
}
