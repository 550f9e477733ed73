namespace Connection
{
    /// <summary>
    /// The kind of a message of the connection by its number (the codes program.ini's "LogMessageFilter" lists, one
    /// short each): the log leaves the messages of the listed kinds out.
    /// </summary>
    public enum MessageType : short
    {
    }
}
