namespace Resources
{
    /// <summary>
    /// An item whose texts are taken again from the language files when the language changes.
    /// </summary>
    public interface IResourceItem
    {
        void Localize();
    }
}
