/*
 * Turns chart commands into changes on the chart: ExecuteCommandInner reads the key of an item
 * command, writes the value into the matching field of chart.eil, and then asks
 * ChartItemCommand.RequiresRepaint whether to reload the chart or only request a refresh.
 * ExecuteCommand handles the panel's instrument and account commands, sets them on the chart's
 * model and always reloads when one of them is applied. ChartItemValue only carries the key that
 * each item command is built on.
 */
using System;
using System.Windows.Forms;

namespace Charting
{
    public class ChartItemValue : ChartItems.ChartItemBase<ChartPropertyKey>
    {
        public ChartItemValue( ChartPropertyKey value )
            : base( value )
        { }
    }

    public partial class ChartCommandExecutor : ChartItems.ChartCommandExecutorBase<ChartPropertyKey>
    {
        public ChartCommandExecutor( AdvancedChartControl chart )
            : base()
        {
            this.chart = chart;
        }

        /// <summary>
        /// Выполняет определенное действие с конкретным свойством
        /// </summary>
        protected override void ExecuteCommandInner( ChartItems.ChartCommand<ChartPropertyKey> command, object value )
        {
            // The command must be an item command; this cast and the one to ChartItemCommand below
            // throw InvalidCastException for any other command type.
            ChartPropertyKey itemType = ( (ChartItems.ChartItemCommandBase<ChartPropertyKey>)command ).Item.GetKey();
            // Each case casts value to the field's type, so a value of the wrong type throws, and
            // a null value throws for the bool cases. A key with no case changes nothing here but
            // still goes through the repaint check.
            switch ( itemType )
            {
                case ChartPropertyKey.Gaib:
                    {
                        chart.eil.hxs = (Trading.Orders.IInstrument)value;
                        break;
                    }
                case ChartPropertyKey.Account:
                    {
                        chart.eil.hxt = (com.TalnoNor.Trading.cache.Account)value;
                        break;
                    }
                case ChartPropertyKey.Selection:
                    {
                        chart.eil.hxu = (Charting3.TimeFrameInfo)value;
                        break;
                    }
                case ChartPropertyKey.DrawingType:
                    {
                        chart.eil.hxv = (com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType)value;
                        break;
                    }
                case ChartPropertyKey.Scale:
                    {
                        chart.eil.hxw = (ChartStyles.ChartScale)value;
                        break;
                    }
                case ChartPropertyKey.ExtendedMode:
                    {
                        chart.eil.hya = (bool)value;
                        break;
                    }
                // Bar indices depend on whether gaps are skipped, so the main series, the info
                // item's series and the series of every overlay are recalculated right after the
                // flag changes. Series that are null or not ChartSeries2 are left alone.
                case ChartPropertyKey.SkipGaps:
                    {
                        chart.eil.hxz = (bool)value;
                        if ( chart.CurrentSeries != null )
                            chart.CurrentSeries.RecalcIndices();

                        if ( chart.InfoRenderer.InfoItem.Series != null )
                        {
                            ChartSeries2 series = chart.InfoRenderer.InfoItem.Series as ChartSeries2;
                            if ( series != null )
                                series.RecalcIndices();
                        }

                        for ( int i = 0; i < chart.Overlays.Count; i++ )
                        {
                            ChartSeries2 series = chart.Overlays[i].drawing.Series as ChartSeries2;
                            if ( series != null )
                                series.RecalcIndices();
                        }
                        break;
                    }
                case ChartPropertyKey.SeriesKind:
                    {
                        chart.eil.hxy = (ChartSeriesKind)value;
                        break;
                    }
                case ChartPropertyKey.StartDate:
                    {
                        chart.eil.hxx = (DateTime)value;
                        break;
                    }
            }
            // RequiresRepaint is false for SkipGaps and DrawingType, so setting either one neither
            // reloads nor refreshes from here. For example, a Scale command sets hxw and then
            // reloads the chart.
            if ( ( (ChartItemCommand)command ).RequiresRepaint )
            {
                // When fdg is false the chart is reloaded; when it is true only a refresh request
                // is raised.
                if ( fdg == false )
                    chart.ReloadChart( false, false, false );
                else
                    chart.RaiseRefreshIsRequired();
            }
        }

        /// <summary>
        /// The chart panel's requests for the chart's instrument and account: the chart's model
        /// takes the value and the chart loads its history (as the item commands above do).
        /// </summary>
        public void ExecuteCommand( Commanding.ICommand<ChartCommandType> command, object value )
        {
            // A disabled executor or a null command is ignored without touching the model.
            if ( !Enabled || command == null )
                return;
            switch ( command.Type )
            {
                case ChartCommandType.SetInstrument:
                    chart.ChartModel.Instrument = (Trading.Orders.IInstrument)value;
                    break;
                case ChartCommandType.SetAccount:
                    chart.ChartModel.Account = (com.TalnoNor.Trading.cache.Account)value;
                    break;
                // Only the two listed command types are handled; any other type returns before the
                // reload, so the chart is left as it was.
                default:
                    return;
            }
            chart.ReloadChart( false, false, false );
        }

        public override void Dispose()
        {
            // The chart reference is cleared before the base class is disposed, so the executor no
            // longer holds the chart.
            chart = null;
            base.Dispose();
        }

        #region Fields

        protected internal AdvancedChartControl chart;
        protected internal bool fdg;

        #endregion
    }

    public class ChartItemCommand : ChartItems.ChartItemCommandBase<ChartPropertyKey>
    {
        public ChartItemCommand( ChartPropertyKey itemType )
            : base( new ChartItemValue( itemType ) )
        { }

        /// <summary>
        /// Нужно ли инвалидировать график.
        /// </summary>
        public bool RequiresRepaint
        {
            // Returns true for the keys whose change needs the chart to be reloaded or refreshed;
            // every other key returns false.
            get
            {
                switch ( Item.GetKey() )
                {
                    case ChartPropertyKey.Selection:
                    case ChartPropertyKey.Scale:
                    case ChartPropertyKey.Gaib:
                    case ChartPropertyKey.Account:
                    case ChartPropertyKey.SeriesKind:
                    case ChartPropertyKey.ExtendedMode:
                    case ChartPropertyKey.StartDate:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
