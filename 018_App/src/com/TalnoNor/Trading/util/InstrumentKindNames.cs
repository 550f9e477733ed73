using Trading.Orders;

namespace com.TalnoNor.Trading.util
{
    /// <summary>The allocation charts' reading of an instrument: it is a CFD (a cached instrument's IsCfd).</summary>
    public static class InstrumentKindNames
    {
        extension(IInstrument instrument)
        {
            public bool CFD => instrument is CachedInstrument cached && cached.IsCfd;
        }
    }
}
