using ITableItem2;

namespace AccountSelection
{
    /// <summary>
    /// IItemListener.updateItem as a delegate: a table item posts its update to a listener that is a control
    /// on another thread through the control's BeginInvoke.
    /// </summary>
    public delegate void ItemUpdateCallback(ITableItem item);
}
