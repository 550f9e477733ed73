using System.Drawing;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Positions
{
    /// <summary>The names the statement panel calls on its table, its refresh button's style and the button enums.</summary>
    internal static class StatementPanelNames
    {
        private static readonly ConditionalWeakTable<QuickTableControls.QuickTable, object> bulkInsert = new ConditionalWeakTable<QuickTableControls.QuickTable, object>();

        extension(QuickTableControls.QuickTable table)
        {
            /// <summary>Rows are being inserted one batch at a time (set around each insert; held with the table).</summary>
            public bool BulkInsertMode
            {
                get { return bulkInsert.TryGetValue(table, out var value) && (bool)value; }
                set
                {
                    bulkInsert.Remove(table);
                    bulkInsert.Add(table, value);
                }
            }

            /// <summary>The panel's tool strip shown with the table (LinkedToolBar).</summary>
            public System.Windows.Forms.ToolStrip HostToolStrip
            {
                get { return table.LinkedToolBar; }
                set { table.LinkedToolBar = value; }
            }
        }

        extension(AdvancedButtonGroupLocation)
        {
            /// <summary>The right end of the button group (Right).</summary>
            public static AdvancedButtonGroupLocation RightSide => AdvancedButtonGroupLocation.Right;
        }

        extension(AdvancedButtonStyle)
        {
            /// <summary>A button showing only its image: the toolbar look (as the panels' image buttons use).</summary>
            public static AdvancedButtonStyle Image => AdvancedButtonStyle.ToolBar;
        }

        extension(AdvancedControls.ButtonStyleMap style)
        {
            /// <summary>The button's images for the normal, hover, pressed and disabled states (SetBaseImages).</summary>
            public void AddStyleSetting(Image normal, Image hover, Image pressed, Image disabled)
            {
                style.SetBaseImages(normal, hover, pressed, disabled);
            }
        }
    }
}
