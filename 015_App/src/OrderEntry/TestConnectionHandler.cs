namespace OrderEntry
{
    /// <summary>Asked by the connection tester (its Test button) to try the host it shows.</summary>
    public delegate void TestConnectionHandler(TestConnectionEventArgs e);
}
