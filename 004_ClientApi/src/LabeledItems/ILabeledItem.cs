namespace LabeledItems
{
    /// <summary>
    /// A list item known by a name (a combo box item chosen by that name).
    /// </summary>
    internal interface ILabeledItem
    {
        string GetName();
    }
}
