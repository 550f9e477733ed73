/*
 * Lists the closed positions of the current script runtime in a table, filled in full from the
 * runtime and then extended as new positions close. Assigning CurrentPerformItems moves the
 * ClosedPositionEvent handler to the new runtime and starts PopulateAsync. The handler adds a row
 * only while backtesting is visualized and only for events from the runtime currently held.
 * UpdateTotal drives ShowEmptyText, which shows a translated placeholder only in demo mode with an
 * empty table. The clear menu item empties the table without touching the runtime's record, so a
 * later populate brings the rows back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BuilderPanels;

[Controls2.ScreenName("BuilderPositionsHistoryPanel")]
public partial class
BuilderPositionsHistoryPanel : App.Panels.ApplicationPanelBase
,RssManagement.IPanel
{
    public Indicators.IScriptRuntime CurrentPerformItems
    {
        get { return performItems; }
        set
        {
            try
            {
                //events
                if (performItems != null)
                {
                    performItems.ClosedPositionEvent -= new Indicators.ClosedPositionEventHandler(OnClosedPosition);
                }

                // The value is stored without a cast and the handler is attached whenever it is
                // non-null; the VisualizeBacktesting check happens inside OnClosedPosition
                // instead.
                performItems = value;
                PopulateAsync();
                if (performItems != null)
                {
                    performItems.ClosedPositionEvent += new Indicators.ClosedPositionEventHandler(OnClosedPosition);
                }
            }
            catch
            {
            }
        }
    }
    public bool ShowEmptyText
    {
        get { return showEmptyText; }
        set
        {
            // Returning on an unchanged value avoids a re-translation and a repaint on every
            // UpdateTotal call.
            if (value == showEmptyText)
            {
                return;
            }

            showEmptyText = value;
            if (PositionStore != null)
            {
                // A null EmptyText removes the placeholder.
                PositionStore.EmptyText = showEmptyText ? Charting.Localization2.Translate("panels.builder.BuilderPositionsHistoryPanel.emptyText") : null;
                PositionStore.RequestRepaint();
            }
        }
    }
    public BuilderPositionsHistoryPanel(
                    Charting.AppContext app)
        : base(app)
    {
        jbInit();

        Localize();
        IsColumnManagerAvailable = false;
        CanDelete = false;
        CanError = false;
        ThemeChanged();
    }

    public override void populate()
    {
        base.populate();
        PositionStore.ResetRows();
        // The block runs only when TradeMessages is non-null, though the rows themselves come from
        // ClosedPositions.
        if (performItems != null && performItems.TradeMessages != null)
        {
            List<Accounts.ClosedPositionModel> benm = new List<Accounts.ClosedPositionModel>();
            BacktestResult result = this.performItems as BacktestResult;
            bool npmi = false;
            // For a BacktestResult that is not fully loaded, IsFullyLoaded is set true only while
            // ClosedPositions is read and is restored to false afterwards; a result already
            // loaded, or a runtime of another type, is left as it was.
            if (result != null && !result.IsFullyLoaded)
            {
                ((BacktestResult)this.performItems).IsFullyLoaded = true;
                npmi = true;
            }
            for (int i = 0; i < performItems.ClosedPositions.Count; i++)
            {
                benm.Add(new Accounts.ClosedPositionModel(Charting.AppContext.Instance.GetSettings(), performItems.ClosedPositions[i]));
            }

            if (npmi)
            {
                ((BacktestResult)this.performItems).IsFullyLoaded = false;
            }

            // Models are built first and then inserted between IsLiveUpdating true and false, with
            // one repaint requested at the end.
            PositionStore.IsLiveUpdating = true;
            for (int i = 0; i < benm.Count; i++)
            {
                PositionStore.GetOrCreateRow(benm[i]);
            }
            PositionStore.IsLiveUpdating = false;
            PositionStore.RequestRepaint();
        }
    }

    public override void UpdateTotal()
    {
        base.UpdateTotal();
        if (PositionStore != null)
        {
            if (Charting.AppContext.Instance != null) // (the other rendering asked its active connection's settings)
            {
                // For example, demo mode with zero rows shows the placeholder, while one row, or
                // demo mode off, clears it.
                ShowEmptyText = com.TalnoNor.Trading.util.Utils.IsDemoMode && PositionStore.Rows.Count == 0; // a demo connection: the program's demo mode
            }
        }
    }

    public override string ToString()
    {
        if (!isTslMode)
        {
            return "BUILDERPOSITIONHISTORYPANEL";
        }
        else
        {
            return "TSL_POSITIONHISTORYPANEL";
        }
    }

    public override void Localize()
    {
        base.Localize();
        if (clearMenuItem != null)
        {
            clearMenuItem.Text = Charting.Localization2.Translate("builder.positionHistoryPanel.menu.clear");
        }
    }
    public override void jbInit()
    {
        PositionStore = new QuickTableControls.QuickTable();
        // The model with a null closed position is only passed to BindTable; the columns exist
        // once it returns, since column 11 is reordered just below.
        PositionStore.BindTable(new Accounts.ClosedPositionModel(Charting.AppContext.Instance.GetSettings(), null), this);
        PositionStore.Dock = System.Windows.Forms.DockStyle.Fill;
        PositionStore.AmountText = new QuickTableControls.QuickTable.AmountTextHandler(SetAmountText);
        PositionStore.PopupMenu = PopupMenu;
        PositionStore.FullRowSelect = true;
        PositionStore.ShowFilterRow = false;
        this.Controls.Add(PositionStore);

        PositionStore.tableColumns[11].DisplayIndex = 8;

        // The clear item is added to PopupMenu before BuildPopupMenu runs.
        clearMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("builder.positionHistoryPanel.menu.clear"));
        clearMenuItem.Click += new EventHandler(OnClearClick);
        PopupMenu.Items.Add(clearMenuItem);
        BuildPopupMenu(false);
        PanelIcon = Localization.Localizer.GetIcon("resources.Builder.Panels.outputPanel.ico");
        InactiveImage = Localization.Localizer.GetImage("resources.Builder.Panels.outputPanel.ico");
        ActiveImage = Localization.Localizer.GetImage("resources.Builder.Panels.Inverse.outputPanel.png");
        HelpTopic = "builder.outputPanel.helpIndex";
        IsUndockable = false;

        ProcessHotkeysMenu();

        InitializeSearchControl(null, null);
    }

    public override string PanelHeader
    {
        get { return Charting.Localization2.Translate("builder.positionHistoryPanel"); }
    }

    public override void destroy()
    {
        if (performItems != null)
        {
            performItems.ClosedPositionEvent -= new Indicators.ClosedPositionEventHandler(OnClosedPosition);
        }
        base.destroy();
    }

    public override void RecalculateTotal()
    {
        base.RecalculateTotal();

    }



    public override void preparePopup()
    {
        base.preparePopup();
        // Clear is enabled only when the table holds at least one row.
        if (PositionStore != null && PositionStore.Rows.Count > 0)
        {
            clearMenuItem.Enabled = true;
            return;
        }
        clearMenuItem.Enabled = false;
    }

    public override void UpdateSettings(bool showLots)
    {
        if (PositionStore != null)
        {
            PositionStore.UpdateAllItems(false);
        }
        base.UpdateSettings(showLots);
    }

    private void OnClosedPosition(Indicators.IScriptRuntime sender, com.TalnoNor.Trading.cache.ClosedPosition closedPosition)
    {
        // The reference comparison drops events from any runtime other than the one held, such as
        // one replaced since.
        if (performItems == null || !performItems.VisualizeBacktesting || PositionStore == null || this.performItems != sender)
        {
            return;
        }
        PositionStore.GetOrCreateRow(new Accounts.ClosedPositionModel(Charting.AppContext.Instance.GetSettings(), closedPosition));
    }

    private void OnClearClick(object sender, System.EventArgs e)
    {
        if (PositionStore != null)
        {
            // Only the table is cleared; the runtime's ClosedPositions list keeps its entries.
            PositionStore.ResetRows();
        }
    }
}
