namespace Controls2
{
    /// <summary>What a validation hint reports (the lookups show it when the typed text matches no entry).</summary>
    public enum HintKind
    {
        Error
    }
}
