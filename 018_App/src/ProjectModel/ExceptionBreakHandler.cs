namespace ProjectModel
{
    /// <summary>
    /// A script threw (ErrorReporter.ExceptionRaised): details is the message; stop = true stops
    /// the script.
    /// </summary>
    public delegate void ExceptionBreakHandler(ErrorReporter sender, CodeLocation breakPoint, string details, out bool stop);
}
