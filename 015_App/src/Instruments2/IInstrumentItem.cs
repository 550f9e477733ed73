namespace Instruments2
{
    /// <summary>
    /// An entry the lookup combo boxes list and pick (AccountLookup.AdvancedLookup&lt;T&gt;): accounts,
    /// users, MAM groups and user groups. The lookups show an entry by its ToString() and hand the
    /// picked one back as it is, so it asks for no member.
    /// </summary>
    public interface IInstrumentItem
    {
    }
}
