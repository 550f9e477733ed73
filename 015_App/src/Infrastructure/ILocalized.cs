namespace Infrastructure
{
    /// <summary>Something that takes its texts again in the current language.</summary>
    public interface ILocalized
    {
        void Localize();
    }
}
