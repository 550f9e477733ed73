namespace OrderEntry.Views
{
    /// <summary>
    /// An order entry view (the order entry control); named only in its class list. It sits in
    /// OrderEntry.Views because a top-level namespace IOrderEntryView exists, which files of the
    /// OrderEntry namespace (SltpPanel, MamAccountMrg) read as IOrderEntryView.OffsetMode etc.
    /// </summary>
    public interface IOrderEntryView
    {
    }
}
