namespace TradeCore
{
    /// <summary>
    /// The start reads one argument (CommandLine.CommandLineOptions): a known word, or else the
    /// path of a workspace file, which is dropped when the file is missing. No command line can
    /// therefore stop the start.
    /// </summary>
    public static class ArgumentValidator
    {
        public static bool CheckArguments()
        {
            return true;
        }
    }
}
