namespace Commanding
{
    /// <summary>What executes commands of kind T with a value (the chart's command processor).</summary>
    public interface ICommandExecutor<T>
    {
        void ExecuteCommand(ICommand<T> command, object value);
    }
}
