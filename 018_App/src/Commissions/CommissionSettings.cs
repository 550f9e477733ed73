/*
 * Holds the settings of one commission: its kind, operation type and revenue entries, plus numeric
 * factors. ScaleFactor, BaseRate, Adjustment and Offset start at 1, IsVisible and IsRounded start
 * true, BaseAmount is 0 and RevenueEntries is null until assigned.
 */
namespace Commissions
{
    public class CommissionSettings
    {
        public com.TalnoNor.Trading.cache.Comissions.CommissionTypes CommissionKind { get; set; }
        public com.TalnoNor.Trading.cache.Comissions.CommissionOpearationType OperationType { get; set; }
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.Comissions.ComissionItems.RevenueCommissionEntryItem> RevenueEntries { get; set; }
        public double BaseAmount { get; set; }
        public double ScaleFactor { get; set; } = 1;
        public double BaseRate { get; set; } = 1;
        public bool IsActive { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsRounded { get; set; } = true;
        public double Adjustment { get; set; } = 1;
        public double Offset { get; set; } = 1;
    }
}
