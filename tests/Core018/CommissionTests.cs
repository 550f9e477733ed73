using System.Collections.Generic;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.cache.Comissions.ComissionItems;
using Xunit;

namespace Tests.Core018
{
    public class CommissionTests
    {
        private static RevenueCommissionValueItem Row(CommissionOpearationType operation, int fromLots, int toLots, double value)
        {
            return new RevenueCommissionValueItem { OperationType = operation, FromAmount = fromLots, ToAmount = toLots, Value = value };
        }

        /// <summary>
        /// The fee a plan charges a transaction, as the instrument details show it: the row of the
        /// operation whose lot band holds the amount (upper bound excluded, -1 open) plus the row
        /// for all operations; an open-buy is the open part plus the buy part, with the
        /// all-operations row counted once.
        /// </summary>
        [Fact]
        public void FeeIsTheOperationsBandRowPlusTheRowForAllOperations()
        {
            RevenueCommissionEntryItem entry = new RevenueCommissionEntryItem();
            RevenueCommissionItem perTransaction = RevenueCommissionItem.GetItemByType(CommissionTypes.PerTrancaction, entry);
            perTransaction.CommissionValueItems.Add(Row(CommissionOpearationType.OPEN, 0, 10, 5));
            perTransaction.CommissionValueItems.Add(Row(CommissionOpearationType.OPEN, 10, -1, 3));
            perTransaction.CommissionValueItems.Add(Row(CommissionOpearationType.CLOSE, 0, -1, 4));
            perTransaction.CommissionValueItems.Add(Row(CommissionOpearationType.ALL, 0, -1, 1));
            entry.CommissionItems.Add(perTransaction);
            CommissionItem plan = new CommissionItem(entry);
            List<RevenueCommissionEntryItem> entries = plan.Entry;

            Assert.Equal("6 USD", plan.GetCommisionStringFormat("USD", CommissionTypes.PerTrancaction, CommissionOpearationType.OPEN, 5, entries));
            Assert.Equal("4 USD", plan.GetCommisionStringFormat("USD", CommissionTypes.PerTrancaction, CommissionOpearationType.OPEN, 10, entries));
            Assert.Equal("5 USD", plan.GetCommisionStringFormat("USD", CommissionTypes.PerTrancaction, CommissionOpearationType.CLOSE, 50, entries));
            Assert.Equal("6 USD", plan.GetCommisionStringFormat("USD", CommissionTypes.PerTrancaction, CommissionOpearationType.OPENBUY, 5, entries));
        }

        /// <summary>
        /// A volume fee with a minimum, set apart for open and for short: the open-short row shows
        /// the open part plus the short part.
        /// </summary>
        [Fact]
        public void OpenShortVolumeFeeWithMinimumIsTheOpenPartPlusTheShortPart()
        {
            RevenueCommissionEntryItem entry = new RevenueCommissionEntryItem();
            RevenueCommissionItem volume = RevenueCommissionItem.GetItemByType(CommissionTypes.VolumeWithMinPd, entry);
            volume.CommissionValueItems.Add(Row(CommissionOpearationType.OPEN, 0, -1, 1));
            volume.CommissionValueItems.Add(Row(CommissionOpearationType.SHORT, 0, -1, 2));
            entry.CommissionItems.Add(volume);
            CommissionItem plan = new CommissionItem(entry);

            Assert.Equal("3 %", plan.GetCommisionStringFormat("USD", CommissionTypes.VolumeWithMinPd, CommissionOpearationType.OPENSHORT, 0, plan.Entry));
        }
    }
}
