// The trade selectors' namespace, which the dividends tables import, declared by a file that always compiles
// (its two controls, ColumnVisibilityContextMenu and UserSelectorControl, do not compile yet).
namespace TradeSelectors { }
