/*
 * Keeps one shared instance, created by the static constructor and stored in Instance2, whose
 * small methods each return a single value: a control's Bottom, a BoolValue's Checked flag, or a
 * BoolValue's Tag cast to List<int>.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
namespace Screens
{
    [Controls2.ScreenNameAttribute("TimeFramePropertiesPanel")]
    public partial class TimeFramePropertiesPanel
    {
        [Serializable]
        private sealed partial class LambdaCache
        {
            static LambdaCache()
            {
                Instance2 = new global::Screens.TimeFramePropertiesPanel.LambdaCache();
            }

            public LambdaCache()
            {
            }

            /// <summary>
            /// Returns the control's bottom edge in its parent's coordinates, which is its Top plus
            /// its Height.
            /// </summary>
            internal int GetControlBottom(Control control)
            {
                return control.Bottom;
            }

            internal bool IsChecked(Utils.BoolValue item)
            {
                return item.Checked;
            }

            /// <summary>
            /// Reads the same Checked flag as IsChecked, so the two always agree.
            /// </summary>
            internal bool IsCheckedAlternate(Utils.BoolValue item)
            {
                return item.Checked;
            }

            /// <summary>
            /// A Tag that is null gives null, while a Tag holding any other type throws
            /// InvalidCastException.
            /// </summary>
            internal List<int> GetTagAsIntList(Utils.BoolValue x)
            {
                return (List<int>)x.Tag;
            }
        }
    }
}
