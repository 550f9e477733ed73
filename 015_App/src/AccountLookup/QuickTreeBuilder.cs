namespace AccountLookup
{
    /// <summary>
    /// The builder of one header group of the symbol lookup's tree: the drop-down form makes one
    /// before it adds the group's instrument nodes and keeps nothing of it, so it holds no state.
    /// </summary>
    public class QuickTreeBuilder
    {
    }
}
