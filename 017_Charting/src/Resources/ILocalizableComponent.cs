namespace Resources
{
    /// <summary>
    /// A part of a panel (a toolbar drop-down, a menu) whose texts are looked up again when the language changes.
    /// </summary>
    public interface ILocalizableComponent
    {
        void Localize();
    }
}
