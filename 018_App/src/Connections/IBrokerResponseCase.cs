namespace Connections
{
    /// <summary>A request sent and answered synchronously: whether its answer came (the reply sequence completed).</summary>
    public interface IBrokerResponseCase
    {
        bool responseOkay();
    }
}
