namespace AppPaths
{
    /// <summary>A notice that carries the data it was made from (a trading idea's ticket: its TicketDataAccessor).</summary>
    public interface IDataTooltiper : Resources.ITooltipData
    {
        object TooltipDataSource { get; }
    }
}
