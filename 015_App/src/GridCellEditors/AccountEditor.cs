namespace GridCellEditors
{
    /// <summary>
    /// A control that edits a selection of accounts (TAccount: the account type it lists): the cell editors and
    /// the properties form hook its focus loss and selection changes by this type.
    /// </summary>
    public interface AccountEditor<TAccount>
    {
    }
}
