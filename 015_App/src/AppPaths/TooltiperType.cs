namespace AppPaths
{
    /// <summary>
    /// The status bar's ticket kinds under the names its ticket panels switch on, as the notice kinds the tickets
    /// carry (Resources.TooltipType): an error, a rejection from the server (an order rejected), a notification
    /// (information), a notice of no particular kind (Default), a trading idea's ticket (its send-order ticket, which
    /// the status bar queues to the ideas panel). An order report from the grids and a commissions notice have no
    /// kind of their own among the notices here: local keys, carried by no ticket of this program.
    /// </summary>
    public static class TooltiperType
    {
        public const Resources.TooltipType ERROR = Resources.TooltipType.Error;
        public const Resources.TooltipType ERROR_REMOTE = Resources.TooltipType.OrderReject;
        public const Resources.TooltipType NOTIFICATION = Resources.TooltipType.Information;
        public const Resources.TooltipType UNKNOWN = Resources.TooltipType.Default;
        public const Resources.TooltipType IDEA = Resources.TooltipType.SendOrder;
        public const Resources.TooltipType ORDER = (Resources.TooltipType)101;
        public const Resources.TooltipType COMMISSIONS = (Resources.TooltipType)102;
    }
}
