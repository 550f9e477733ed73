namespace Screens
{
    /// <summary>
    /// The mark of the screens that modify an order (ModifyOrderScreen); nothing more is asked of them.
    /// </summary>
    public interface IModifyOrderInterface
    {
    }
}
