/*
 * Separator menu item that passes only fixed values to the base constructor.
 */
namespace Menus
{
    public class SeparatorItem : MenuItemBase
    {
        public SeparatorItem() : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP")
        {
        }
    }
}
