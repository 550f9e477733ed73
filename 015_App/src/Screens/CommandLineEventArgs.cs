namespace Screens
{
    /// <summary>A command line a connection's data cache sends (the request's line, as the server echoes it).</summary>
    public class CommandLineEventArgs : System.EventArgs
    {
        public CommandLineEventArgs(string commandLine)
        {
            CommandLine = commandLine;
        }

        public string CommandLine { get; }
    }
}
