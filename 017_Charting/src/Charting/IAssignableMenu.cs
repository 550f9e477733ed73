namespace Charting
{
    /// <summary>
    /// A context menu shared by several charts (the chart panel's): the chart that shows it assigns itself
    /// (the menu then acts on that chart) and unassigns itself when it lets the menu go.
    /// </summary>
    public interface IAssignableMenu
    {
        void Assign(object chart);

        void UnAssign(object chart);
    }
}
