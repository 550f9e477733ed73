/*
 * Sort order, ascending or descending; Ascending is the zero default.
 */
namespace Rendering
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
