namespace AccountLookup
{
    /// <summary>
    /// Marks a popup form that paints itself in the current theme (the symbol lookup's drop-down: its
    /// theme footer and colours follow ThemeChanged). No member is asked of it.
    /// </summary>
    public interface ISmartThemeFormable
    {
    }
}
