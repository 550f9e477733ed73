namespace AccountLookup
{
    /// <summary>
    /// Marks a drop-down form of a lookup (the symbol lookup's list under its text box). No member is
    /// asked of it: the form is shown and hidden by the lookup itself.
    /// </summary>
    public interface ISmartDropDownForm
    {
    }
}
