namespace EntitlementSubscriptions
{
    /// <summary>
    /// What a market-data product of the entitlement system is (InstrumentDetailsMessage.Kind):
    /// a single product whose restrictions give the data definitions, a package that bundles
    /// products (the active ones are the read-only packages), or a withdrawn product still shown
    /// to the users that hold it.
    /// </summary>
    public enum ProductKind : byte
    {
        Product = 0,
        Package = 1,
        Deprecated = 2
    }
}
