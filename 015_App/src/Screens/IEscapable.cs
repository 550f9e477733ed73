namespace Screens
{
    /// <summary>
    /// A screen that closes with the Escape key (the modify-order screen is marked so); nothing more is asked of it.
    /// </summary>
    public interface IEscapable
    {
    }
}
