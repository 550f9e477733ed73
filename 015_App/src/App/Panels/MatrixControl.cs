using System.Windows.Forms;
using com.TalnoNor.Trading.cache;

namespace App.Panels
{
    /// <summary>
    /// The matrix panel's body as its code reads it: the scalper panel's ladder (its instrument and account are the
    /// panel's), with the order entry pane the matrix hosts beside it (the ladder's Buy/Sell pane, which the ladder
    /// hands its instrument and account).
    /// </summary>
    public class MatrixControl
    {
        private readonly ScalperPanel owner;
        private Control entryPanel;

        public MatrixControl(ScalperPanel owner)
        {
            this.owner = owner;
        }

        /// <summary>The entry pane is hosted by the panel (not inside the matrix).</summary>
        public bool UseExternalEntryPanel { get; set; }

        /// <summary>The matrix's order entry pane, the ladder's own side panel, built on first use.</summary>
        public Control getMatrixEntryPanel()
        {
            if (entryPanel == null)
            {
                entryPanel = owner.scalperControl.BuildPanel();
            }
            return entryPanel;
        }

        /// <summary>The lots setting changed: the ladder shows it through the scalper panel's own settings, so nothing to rebuild here.</summary>
        public void Reincarnate(bool showLots)
        {
        }

        public global::Trading.Orders.IInstrument SelectedInstrument => owner?.getInstrument();

        public Account SelectedAccount => owner?.GetAccount();
    }
}
