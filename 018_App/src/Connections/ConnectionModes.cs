namespace Connections
{
    /// <summary>
    /// What a connection serves: the terminal's trading (Normal, every connection's mode until
    /// set) or the back tester (Tester, which the back tester sets on its connection).
    /// </summary>
    public enum ConnectionModes
    {
        Normal,
        Tester
    }
}
