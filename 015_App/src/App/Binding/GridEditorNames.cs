using System.Runtime.CompilerServices;
using GridCellEditors;

namespace App.Binding
{
    /// <summary>
    /// Names the settings form gives its grid editors' switches (the enums and the time-frame editor of
    /// GridCellEditors hold no such names): what a click selects in the category list (group rows), check cells
    /// that toggle on click, and whether the time-frame field takes a custom period.
    /// </summary>
    internal static class GridEditorNames
    {
        private static readonly ConditionalWeakTable<ImageEditor, object> customAllowed = new ConditionalWeakTable<ImageEditor, object>();

        extension(GridFlags)
        {
            /// <summary>A click selects a group row (a flag of its own beside the four options).</summary>
            public static GridFlags SAT_GROUP => (GridFlags)16;
        }

        extension(GridToggle)
        {
        }

        extension(ImageEditor editor)
        {
            /// <summary>The time-frame field takes a custom period as well as the listed ones; kept as set.</summary>
            public bool AllowCustom
            {
                get
                {
                    object value;
                    return customAllowed.TryGetValue(editor, out value) && (bool)value;
                }
                set
                {
                    customAllowed.Remove(editor);
                    customAllowed.Add(editor, value);
                }
            }
        }
    }
}
