namespace Commanding
{
    /// <summary>A command of kind T handed to a command executor.</summary>
    public interface ICommand<T>
    {
        T Type { get; }
    }
}
