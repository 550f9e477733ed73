/*
 * Members a drop-down host exposes: its item and autocomplete lists, the selected index,
 * item-count and width limits, item height, parent, bounds, location and font, plus the
 * dropped-down flag, a custom-drawing switch and hook, item-text lookup, and calls to set or
 * scroll the selection.
 */
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
    public interface IDropDownHost
    {
        ArrayListCustom ItemsProperty { get; }

        ArrayListCustom AutocompleteItemsProperty { get; }

        int SelectedIndex { get; }

        int MaxDisplayedItems { get; }
        
        int MaxDropDownWidth { get; }
        
        int MinDropDownWidth { get; }
        
        int DropDownItemHeight { get; }
        
        Control Parent { get; }
        
        Rectangle Bounds { get; }
        
        Point Location { get; }
        
        /// <summary>
        /// The only settable property of the interface; the others are read-only.
        /// </summary>
        bool DroppedDown { get; set; }

        bool IsCustomDrawing { get; }
        
        Control GetControl { get; }
        
        Font Font { get; }
        
        bool ForbideHideDropDown { get; }

        int GetMaxDropDownWidth();

        string GetItemText( object item, bool lower );
        
        void RiseCustomDrawing( object sender, CustomDrawEventArgs e );

        void SetSelection( object selectedItem );

        void ScrollSelection( int scrollOffset );
    }
}
