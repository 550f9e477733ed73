using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cash;
using CashItem = Charting3.ChartHost;

namespace Charting
{
    /// <summary>
    /// Builds its index list directly from the underlying intervals, walking back from the newest
    /// record and capping the walk, instead of using a date range.
    /// </summary>
    public class IndexedSeries : CashSeries
    {
        public IndexedSeries( TimeUtils.DepthSeries newCashItem, DateTime from, DateTime to, IChartSettings settings )
            : base( newCashItem, from, to, settings, RangeKind.Day, true, null, false )
        {
        }
        
        /// <summary>
        /// Any exception is swallowed, and nothing is assigned unless the whole method succeeds, so
        /// a failure leaves the previous Indices, dates and IndexEntries in place.
        /// </summary>
        public override void RecalcIndices()
        {
            try
            {
                TimeUtils.DepthInterval newRecord = null;

                List<TimeUtils.DepthInterval> dataRecords = CashItem.GetIntervals();

                // Holds one entry per contiguous run of records plus one gap marker at each break,
                // built newest-first and flipped to oldest-first at the end.
                List<IndexEntry> NewIndices = new List<IndexEntry>();
                List<int> iNewIndex = new List<int>();

                int DataRecordsCount = CashItem.Count;

                // pp counts visited records only to enforce the cap; p is the position counted
                // from the newest record.
                int pp = 0;
                IndexEntry entry = null;
                int p = 0;
                double cLast = 0d;
                double oFirst = 0d;

                // Iterates from the newest record backwards; cLast therefore ends holding the date
                // of the oldest record visited.
                for ( int i = DataRecordsCount - 1; i >= 0; i-- )
                {
                    TimeUtils.DepthInterval DataRecord = dataRecords[ i ];
                    double date = CashItem[ i, 0 ];
                    // oFirst keeps column 7 of the first visited record where that value is
                    // nonzero; zero values are skipped over.
                    if ( oFirst == 0d )
                    {
                        oFirst = CashItem[ i, 7 ];
                    }

                    cLast = date;

                    if ( newRecord != null )
                    {
                        // The newer record starts after this older one ends, so there is a hole in
                        // time; a gap marker is added at the current position, and entry is reset
                        // so a fresh entry follows.
                        if ( newRecord.StartTime > DataRecord.EndTime &&
                            Period != 0 )
                        {
                            entry = new IndexEntry( p, DataRecord.EndTime );
                            entry.IsGap = true;
                            NewIndices.Add( entry );
                            entry = null;


                        }
                    }

                    // Within a run the same entry is overwritten each step, so it ends pointing at
                    // the run's oldest record.
                    if ( entry == null )
                    {
                        entry = new IndexEntry( p, (long)date );
                        NewIndices.Add( entry );
                    }
                    else
                    {
                        entry.Index = p;
                        entry.Date = (long)date;
                    }

                    iNewIndex.Add( i );
                    p++;
                    pp++;

                    newRecord = DataRecord;

                    // The check follows the increment, so at most 2001 records are indexed.
                    if ( pp > 2000 )
                    {
                        break;
                    }
                }

                // Turns newest-first positions into oldest-first ones: with 3 records, position 2
                // becomes 3 - 2 - 1 = 0.
                for ( int i = 0; i < NewIndices.Count; i++ )
                {
                    NewIndices[ i ].Index = iNewIndex.Count - NewIndices[ i ].Index - 1;
                }

                // Reversed so the raw record indices rise with position, matching the flipped
                // entry positions.
                iNewIndex.Reverse();

                Indices = iNewIndex;
                LastDate = (long)cLast;
                FirstDate = (long)oFirst;

                NewIndices.Reverse();
                IndexEntries = NewIndices;
            }
            catch
            {
            }
        }

        public override void RecalcIndicesSmart()
        {
            RecalcIndices();
        }
    }

    public partial class OverrideSeries : CashSeries
    {
        /// <summary>
        /// overrideValues maps a raw series index to an interval whose values replace the stored
        /// bar's values.
        /// </summary>
        public OverrideSeries( TimeUtils.DepthSeries newCashItem, DateTime from, DateTime to, IChartSettings settings, RangeKind customRange )
            : base( newCashItem, from, to, settings, customRange, true, null, false )
        {
            overrideValues = new Dictionary<int, TimeUtils.DepthInterval>();
        }

        /// <summary>
        /// Level 0 is never overridden, so dates always come from the base series.
        /// </summary>
        public override double GetValue( int index, int level )
        {
            if ( level == 0 )
            {
                return base.GetValue( index, level );
            }

            // Only an exact match can hit an override; the position is mapped to the raw series
            // index used as the dictionary key.
            int tseries = GetSeriesIndex( index, SearchMode.Exact );

            if ( overrideValues.ContainsKey( tseries ) )
            {
                if ( overrideValues[ tseries ].IsEmpty )
                {
                    return 0;
                }

                double rslt = 0;

                // Override values are stored in level order 1, 3, 4, 2, so Values[3] answers level
                // 2; any other level falls through with 0.
                switch ( level )
                {
                    case 1:
                        rslt = overrideValues[ tseries ].Values[ 0 ];
                        break;
                    case 3:
                        rslt = overrideValues[ tseries ].Values[ 1 ];
                        break;
                    case 4:
                        rslt = overrideValues[ tseries ].Values[ 2 ];
                        break;
                    case 2:
                        rslt = overrideValues[ tseries ].Values[ 3 ];
                        break;
                }

                // The override is converted per display mode; in any other mode the raw value is
                // returned unconverted.
                switch ( Settings.DisplayMode )
                {
                    case PriceDisplayMode.Primary:
                        rslt = Settings.PrimaryConverter.TickToDecimal( rslt );
                        break;
                    case PriceDisplayMode.Secondary:
                        rslt = Settings.SecondaryConverter.TickToDecimal( rslt );
                        break;
                }

                return rslt;
            }

            return base.GetValue( index, level );
        }

        /// <summary>
        /// Writes overrides into the underlying intervals so later reads no longer need GetValue's
        /// lookup; an exception stops the copy midway and is swallowed, leaving earlier writes in
        /// place.
        /// </summary>
        internal void ApplyOverrides()
        {
            try
            {
                if ( overrideValues.Count > 0 )
                {
                    foreach ( int i in overrideValues.Keys )
                    {
                        // Key 0 is skipped, so an override for the first interval is never written
                        // through.
                        if ( i > 0 )
                        {
                            if ( CashItem.GetIntervals()[ i ].Values.Length == 2 )
                            {
                                CashItem.GetIntervals()[ i ].Values[ 0 ] = overrideValues[ i ].Values[ 0 ];
                                CashItem.GetIntervals()[ i ].Values[ 1 ] = overrideValues[ i ].Values[ 1 ];
                            }
                            else
                            {
                                // Override slots 0, 1, 2, 3 land in interval slots 0, 2, 3, 1, so
                                // interval slot k holds level k + 1 as read by GetValue.
                                CashItem.GetIntervals()[ i ].Values[ 0 ] = overrideValues[ i ].Values[ 0 ];
                                CashItem.GetIntervals()[ i ].Values[ 2 ] = overrideValues[ i ].Values[ 1 ];
                                CashItem.GetIntervals()[ i ].Values[ 3 ] = overrideValues[ i ].Values[ 2 ];
                                CashItem.GetIntervals()[ i ].Values[ 1 ] = overrideValues[ i ].Values[ 3 ];
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }

    public partial class ChildSeries : CashSeries
    {
        /// <summary>
        /// Aligns this series bar for bar to ParentSeries; Indices gets one slot per parent
        /// position.
        /// </summary>
        public ChildSeries( TimeUtils.DepthSeries newCashItem, DateTime from, DateTime to, IChartSettings settings, CashSeries ParentSeries )
            : base( newCashItem, from, to, settings, RangeKind.Default, true, null, false )
        {
            parentSeries = ParentSeries;

            // Runs after parentSeries is set; while it is null RecalcIndices does nothing.
            RecalcIndices();
        }

        public override void RecalcIndices()
        {
            if ( parentSeries == null )
            {
                return;
            }

            List<int> iSeriesIndices = new List<int>();
            List<long> lSeriesDates = new List<long>();

            // Slot 0 is a placeholder so that a missing code of -k points at MissingDates[k].
            lSeriesDates.Add( 0 );

            // Continuous non-tick parents are matched by position from the end, not by date: with
            // 5 parent slots and 3 child bars the result is -1, -1, 0, 1, 2.
            if ( parentSeries.IsContinuous && CashItem.DataType != ChartDataType.Tick )
            {
                iSeriesIndices = new List<int>( parentSeries.Indices.ToArray() );
                int c = CashItem.Count - 1;

                for ( int i = iSeriesIndices.Count - 1; i >= 0; i-- )
                {
                    iSeriesIndices[ i ] = c;
                    c--;

                    if ( iSeriesIndices[ i ] < 0 )
                    {
                        iSeriesIndices[ i ] = -1;
                    }
                }
            }
            else
            {
                iSeriesIndices = new List<int>( parentSeries.Indices.ToArray() );
                // Matching starts from the child bar found for the parent's LastDate, or from bar
                // 0 if none is found.
                int c = CashItem.FindIndex( parentSeries.LastDate );

                if ( c < 0 )
                {
                    c = 0;
                }

                long lSeriesDelta = 864000000000L;
                int missingCount = 1;

                for ( int i = 0; i < iSeriesIndices.Count; i++ )
                {

                    parentSeries.GetSeriesIndex( i, SearchMode.Exact );
                    // The parent date at position i is what every child bar is compared against.
                    long dParent = (long)parentSeries.GetValue( i, 0 );

                    // Past the last child bar there is nothing left to match, so the parent date is recorded as missing.
                    long dCurrent = c < CashItem.Count ? (long)CashItem[ c, 0 ] : -1L;

                    // Both dates are moved to the middle of their bar and floored to a multiple of
                    // lSeriesDelta; with a delta of 100, a date of 190 and a Period of 40: (380 +
                    // 40) / 2 = 210, floored to 200.
                    if ( AlignToDays )
                    {
                        long dl = ( dParent + dParent + Period ) / 2;
                        dParent = dl - dl % lSeriesDelta;

                        long dc = ( dCurrent + dCurrent + Period ) / 2;
                        dCurrent = dc - dc % lSeriesDelta;
                    }

                    if ( dCurrent < dParent )
                    {
                        // Advances c until the child bar reaches the parent date; CashItem[c, 0]
                        // is read after the increment, so c stops at the last child bar.
                        while ( c < CashItem.Count - 1 )
                        {
                            c++;
                            dCurrent = (long)CashItem[ c, 0 ];

                            if ( AlignToDays )
                            {
                                long dc = ( dCurrent + dCurrent + Period ) / 2;
                                dCurrent = dc - dc % lSeriesDelta;
                            }


                            if ( dCurrent >= dParent )
                            {
                                break;
                            }
                        }
                    }

                    // On a match the child bar is consumed by advancing c, so no child bar is used
                    // for two parent positions.
                    if ( dCurrent == dParent )
                    {
                        iSeriesIndices[ i ] = c;
                        c++;
                    }
                    else
                    {
                        // Unmatched positions get -1, -2, ... in order, and the parent's unaligned
                        // date is stored at the matching MissingDates slot.
                        iSeriesIndices[ i ] = -missingCount;
                        lSeriesDates.Add( (long)parentSeries.GetValue( i, 0 ) );
                        missingCount++;
                    }
                }
            }

            Indices = iSeriesIndices;
            MissingDates = lSeriesDates;
        }

        /// <summary>
        /// Always does a full recompute, with no incremental path.
        /// </summary>
        public override void RecalcIndicesSmart()
        {
            RecalcIndices();
        }
    }
}
