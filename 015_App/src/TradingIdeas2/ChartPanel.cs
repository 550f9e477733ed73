using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;

namespace TradingIdeas2
{
    /// <summary>
    /// Embedded read-only chart with no header, toolbar, legend, status bar or navigator, used
    /// inside the trading idea control.
    /// </summary>
    internal class ChartPanel : App.Panels.AdvancedChartPanel2
    {
        /// <summary>The panel's chart control (the panel's Chart) under the name the idea card uses.</summary>
        internal Charting.AdvancedChartControl ChartView => this.Chart;

        /// <summary>The panel may be undocked (the panel base's IsUndockable); the card's chart stays in the card.</summary>
        private bool AllowUndock
        {
            get { return IsUndockable; }
            set { IsUndockable = value; }
        }

        /// <summary>The chart's legend (the plate toolbars of its windows) is shown.</summary>
        private bool ShowLegend
        {
            get { return ChartView != null && ChartView.IsLegendVisible(); }
            set
            {
                if (ChartView?.WindowsContainer != null)
                {
                    ChartView.SetLegendVisible(value);
                }
            }
        }

        /// <summary>The chart's navigator (the scroll strip under the bars) is shown.</summary>
        private bool ShowNavigator
        {
            get { return ChartView?.Navigator?.Visible ?? false; }
            set
            {
                if (ChartView?.Navigator != null)
                {
                    ChartView.Navigator.Visible = value;
                }
            }
        }

        /// <summary>The card's chart only shows: the chart's view-only interaction (as the back tester's replay chart).</summary>
        private bool ReadOnlyMode
        {
            get { return ChartView != null && ChartView.InteractionMode == ChartInput.InteractionMode.ViewOnly; }
            set
            {
                if (ChartView != null)
                {
                    ChartView.InteractionMode = value ? ChartInput.InteractionMode.ViewOnly : ChartInput.InteractionMode.Normal;
                }
            }
        }

        /// <summary>The panel shows its chart.</summary>
        private bool Display
        {
            get { return ChartView != null && ChartView.Visible; }
            set
            {
                if (ChartView != null)
                {
                    ChartView.Visible = value;
                }
            }
        }

        public ChartPanel()
            : base(Charting.AppContext.Instance, false, App.Panels.PanelKind.stocks)
        {
            this.HasHeader = false;
            this.ShowToolBar = false;
            this.ReadOnlyMode = true;
            this.ShowLegend = false;
            this.ShowStatusBar = false;

            // TopLevel is false so the form can be hosted as a child control inside the container.
            this.TopLevel = false;
            this.AllowMaximize = this.AllowMinimize = false;
            this.ShowStatusBar = false;
            this.ShowToolBar = false;
            this.ShowLegend = false;
            this.IsInitialized = false;
            this.AllowUndock = false;

            this.Visible = true;
            this.Display = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.IsEmbedded = true;
            this.SaveDeafaultSettings(true);
            this.ShowNavigator = false;

            this.SetPanelPadding(new Padding(0));
            // Every chart action is switched off (a null entry in the chart's action overrides hides
            // every variant of the action), so the card's chart offers no menus or tools.
            foreach (Charting.ChartActionType aux in Enum.GetValues(typeof(Charting.ChartActionType)))
            {
                this.ChartView.DisabledActions[aux] = null;
            }

            this.ChartView.priceIndicatorParams.Visible = false;
            this.ChartView.VolumeRenderer.Visible = false;
            this.ChartView.SessionBreaksWindow.Visible = false;
            this.ChartView.ChartSession.Visible = false;

            // Hides the high/low, range and bar count readouts while leaving other calculations
            // visible: on this chart they are rows of its data box.
            Charting.DataBoxWindow calcsPanel = this.ChartView.ChartSession;
            calcsPanel?.SetItemVisible(Charting.InfoWindowItemType.High, false);
            calcsPanel?.SetItemVisible(Charting.InfoWindowItemType.Low, false);
            calcsPanel?.SetItemVisible(Charting.InfoWindowItemType.HighLow, false);
            calcsPanel?.SetItemVisible(Charting.InfoWindowItemType.Bars, false);

            this.ChartView.GridRenderer.Visible = false;
        }

        public void SetTimeFrame(Parties.TimeFrame tfInfo)
        {
            // The time frame is sent as a chart command rather than set directly, so it goes
            // through the chart's command processing.
            this.ChartView.CommandExecutor.ExecuteCommand(new Charting.ChartItemCommand(Charting.ChartPropertyKey.Selection), tfInfo);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
        }

        /// <summary>
        /// Account changes from this chart are not sent to linked panels; the account is chosen
        /// only in the control's own picker.
        /// </summary>
        public override void AccountLinking_Out(List<Account> accounts)
        {
            // ignore this, do nothing
        }
    }
}
