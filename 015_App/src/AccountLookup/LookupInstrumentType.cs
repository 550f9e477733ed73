namespace AccountLookup
{
    /// <summary>
    /// What a symbol search offers: every instrument the cache finds (Default), only the instruments of the
    /// lookup's own list (InstrumentListOnly), or the combined list of both (COMBO).
    /// </summary>
    public enum LookupInstrumentType
    {
        Default,
        InstrumentListOnly,
        COMBO
    }
}
