using System;
using Trading.Orders;

namespace AccountLookup
{
    /// <summary>InstrumentFilter (the symbol lookup's model made for a listing and a filter) under its hashed name.</summary>
    public static class aza
    {
    }
}
