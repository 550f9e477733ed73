/*
 * Turns an instrument description into a loaded instrument through the connection's
 * instrument-provider service and hands it to the chart. LoadSelectedInstrument uses the add
 * form's selection. OnSymbolSelected loads the symbol directly, or stores it in pendingSymbol
 * while the title label has no items. LoadPendingSymbol later loads that stored symbol, clears it,
 * and refreshes the title label.
 */
using System;
using Calendar;
using LorbeVik.Cache.Instruments;

namespace Panels
{
    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 :
        ApplicationPanel,
        Localization.IChartPanelHost,
        IChartPanelHost,
        ModelBinding.IPanelDataSource<WidgetKit.PanelWidget>
    {
        private async void LoadSelectedInstrument()
        {
            var selected = NetTrader.InstrumentAddForm.Instance.SelectedInstruments;
            // Takes only the first selected instrument; with none selected, or none loaded, the
            // chart keeps its instrument.
            if (selected.Count == 0)
                return;
            var q = await ((Localization.IInstrumentProvider) AppContext2.AppContext.CurrentUser().Connection.GetService()).LoadInstrumentAsync(selected[0]);
            if (q == null)
                return;
            Instrument = q;
            InitializeOrderParams();
            UpdatePanelName();
            TitleLabel.Text = Instrument.DisplayName;
        }

        private async void LoadPendingSymbol()
        {
            if (TitleLabel == null)
                return;

            Instrument2 q = null;

            if (pendingSymbol != null)
            {
                q = await ((Localization.IInstrumentProvider) AppContext2.AppContext.CurrentUser().Connection.GetService()).LoadInstrumentAsync(pendingSymbol);
                // The field is cleared only after the awaited load returns, so the stored symbol
                // is used once.
                pendingSymbol = null;
            }

            TitleLabel?.Redraw(ChartRendering.RedrawFlags.All);
            // With no pending symbol, q stays null and null is still passed on after the redraw.
            TitleLabel?.SetInstrument(q, false);
        }

        private async void OnSymbolSelected(InstrumentDescription symbol)
        {
            if (symbol == null)
                return;

            // Any exception in this block, including one from the awaited load, is caught and
            // discarded.
            try
            {
                // When Instrument is null, any non-null symbol goes on to load; a symbol equal to
                // the current description is ignored.
                if ((Instrument == null || !symbol.Equals(Instrument?.InstrumentDescription)) && TitleLabel != null)
                {
                    if (TitleLabel.ItemsProperty.Count == 0)
                    {
                        pendingSymbol = symbol;
                        return;
                    }

                    if (dataProvider != null && dataProvider.Connection != null)
                    {
                        // Unlike the other two loaders, this uses dataProvider's connection rather
                        // than the current user's.
                        var q = await ((Localization.IInstrumentProvider) dataProvider.Connection.GetService()).LoadInstrumentAsync(symbol);

                        if (q != null)
                            TitleLabel.ReplaceInstrument(q);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
