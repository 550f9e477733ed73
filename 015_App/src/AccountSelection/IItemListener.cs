using ITableItem2;

namespace AccountSelection
{
    /// <summary>Told by a table item that its values changed.</summary>
    public interface IItemListener
    {
        void updateItem(ITableItem item);
    }
}
