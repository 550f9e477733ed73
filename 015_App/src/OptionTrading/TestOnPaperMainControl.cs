using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Panels;
using QuickTableControls;
using Resources;
using OptionPaperBook = Trading.Orders.OptionPaperBook;
using PaperOrder = Trading.Orders.PaperOrder;

namespace OptionTrading
{
    using OptionTrader = PricingLibrary.OptionTrader;

    /// <summary>
    /// The option trader's "Test on paper" tab: the papers of the trader's paper book (the option legs
    /// planned or opened on paper for the underlying) in a table, one row a paper, kept in step with the
    /// book's additions, removals and quote updates, and under it the totals of the papers: how many,
    /// the net amount (bought less sold) and the position's delta, gamma, vega and theta (each leg's
    /// Greek times its signed amount). In the panel's net view the amounts show signed.
    /// </summary>
    public class TestOnPaperMainControl : UserControl
    {
        private const int BuyOperation = 10000;

        /// <summary>The table of the papers (the panel makes it its own table).</summary>
        public QuickTable optionTable;

        private readonly ApplicationPanelBase owner;

        private readonly OptionTrader optionTrader;

        private readonly OptionPaperBook book;

        private readonly Label totalLabel;

        private bool netAmounts;

        public TestOnPaperMainControl(ApplicationPanelBase owner, OptionTrader optionTrader)
        {
            this.owner = owner;
            this.optionTrader = optionTrader;
            optionTable = new QuickTable();
            optionTable.BindTable(new PaperRowItem(), owner);
            optionTable.Dock = DockStyle.Fill;
            totalLabel = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 22,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(4, 0, 0, 0)
            };
            Controls.Add(optionTable);
            Controls.Add(totalLabel);
            book = optionTrader?.PaperPositionCache;
            if (book != null)
            {
                book.PaperAdded += OnPaperAdded;
                book.PaperRemoved += OnPaperRemoved;
                book.PaperChanged += OnPaperChanged;
                book.PaperUpdated += OnPaperUpdated;
            }
            ReInitialize();
        }

        /// <summary>The rows again from the book's active papers.</summary>
        public void ReInitialize()
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)ReInitialize);
                return;
            }
            optionTable.ResetRows();
            if (book != null)
            {
                foreach (PaperOrder paper in book.ActivePapers)
                {
                    optionTable.GetOrCreateRow(CreateItem(paper));
                }
            }
            UpdateTotalButton();
        }

        public void Localize()
        {
            optionTable.Localize();
            UpdateTotalButton();
        }

        public void ThemeChanged()
        {
            optionTable.ThemeChanged();
            var colors = AppContext2.Instance.ThemeColors.Colors;
            totalLabel.BackColor = colors.Window_BackgroundColor;
            totalLabel.ForeColor = colors.AdvancedTabStrip_ForeColor;
            totalLabel.Font = App.Runtime.ThemeManager.Instance.ThemeState.DefaultFont;
        }

        /// <summary>The amounts are shown in lots or units as the settings say: the rows are drawn again.</summary>
        public void UpdateSettings(bool showLots)
        {
            UpdateGraphics();
            UpdateTotalButton();
        }

        /// <summary>The panel's net view: amounts signed (sold ones negative).</summary>
        public void SetOptionTableStyleByNetColumn()
        {
            netAmounts = true;
            UpdateGraphics();
            UpdateTotalButton();
        }

        /// <summary>The totals line under the table.</summary>
        public void UpdateTotalButton()
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)UpdateTotalButton);
                return;
            }
            List<PaperOrder> papers = book?.ActivePapers ?? new List<PaperOrder>();
            double net = papers.Sum(p => Signed(p, p.Amount));
            totalLabel.Text = string.Format("{0}: {1}   {2}: {3:0.####}   Delta: {4}   Gamma: {5}   Vega: {6}   Theta: {7}",
                Charting.Localization2.Translate("panel.TestOnPaper.Papers"), papers.Count,
                Charting.Localization2.Translate("panel.TestOnPaper.NetAmount"), net,
                Sum(papers, p => p.Delta), Sum(papers, p => p.Gamma), Sum(papers, p => p.Vega), Sum(papers, p => p.Theta));
        }

        public void UpdateGraphics()
        {
            optionTable.Invalidate();
        }

        /// <summary>The strike column as the row item defines it.</summary>
        public void ResetToDefaultsStrikePrice()
        {
            optionTable.ResetColumnToDefault(PaperRowItem.StrikeColumn);
        }

        /// <summary>The amounts unsigned again and the amount column as the row item defines it.</summary>
        public void ResetToDefaultNetCap()
        {
            netAmounts = false;
            optionTable.ResetColumnToDefault(PaperRowItem.AmountColumn);
            UpdateTotalButton();
        }

        /// <summary>The implied volatility column as the row item defines it.</summary>
        public void ResetToDefaultVol()
        {
            optionTable.ResetColumnToDefault(PaperRowItem.VolatilityColumn);
        }

        private PaperRowItem CreateItem(PaperOrder paper)
        {
            return new PaperRowItem(paper, Charting.AppContext.Instance.GetSettings(), () => netAmounts);
        }

        private static double Signed(PaperOrder paper, double value)
        {
            return paper.BuySell == BuyOperation ? value : -value;
        }

        private static string Sum(List<PaperOrder> papers, Func<PaperOrder, double> greek)
        {
            double total = 0;
            foreach (PaperOrder paper in papers)
            {
                double value = greek(paper);
                if (!double.IsNaN(value))
                {
                    total += Signed(paper, value * paper.Amount);
                }
            }
            return total.ToString("0.####");
        }

        private void OnPaperAdded(PaperOrder paper)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<PaperOrder>)OnPaperAdded, paper);
                return;
            }
            optionTable.GetOrCreateRow(CreateItem(paper));
            UpdateTotalButton();
        }

        private void OnPaperRemoved(PaperOrder paper)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<PaperOrder>)OnPaperRemoved, paper);
                return;
            }
            if (paper != null)
            {
                optionTable.RemoveRow(paper.tradeId);
            }
            UpdateTotalButton();
        }

        private void OnPaperChanged(PaperOrder paper)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<PaperOrder>)OnPaperChanged, paper);
                return;
            }
            if (paper != null)
            {
                optionTable.UpdateRowAllColumns(paper.tradeId);
            }
            UpdateTotalButton();
        }

        private void OnPaperUpdated(PaperOrder paper, bool byQuote)
        {
            OnPaperChanged(paper);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && book != null)
            {
                book.PaperAdded -= OnPaperAdded;
                book.PaperRemoved -= OnPaperRemoved;
                book.PaperChanged -= OnPaperChanged;
                book.PaperUpdated -= OnPaperUpdated;
            }
            base.Dispose(disposing);
        }
    }
}
