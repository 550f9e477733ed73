/*
 * Kind of connection: Unknown (0, the default), Demo (1) or Live (2).
 */
namespace com.TalnoNor.Trading.DataVendors
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public enum ConnectionType
    {
        Unknown,
        Demo,
        Live
    }
}
