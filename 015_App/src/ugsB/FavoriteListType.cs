namespace ugsB
{
    /// <summary>
    /// The kind of a favourites list (declared nowhere else; hashed names as the basket and symbol
    /// list controls call them): a plain list, the two kinds the symbol list control selects among
    /// (crxsB is preferred), and the lists made by the waves search and the issues selection, which
    /// the basket list sorts before the others; and the list made of a synthetic equation's constituents.
    /// </summary>
    public enum FavoriteListType
    {
        None,
        crxsB,
        crwsB,
        brk80WavesSearchResult,
        brk81IssuesSelection,
        EQUATION_CONSTITUENTS
    }
}
