using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Xunit;

namespace Tests.Panels015
{
    public class LineStyleEditorTests
    {
        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in AllControls(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// A line setting (type 187) in the settings form gets the line row with its style list, width list and colour
        /// button; a width picked in the row is written into the setting's line style and reported as a change.
        /// </summary>
        [Fact]
        public void LineRowWritesThePickedWidthIntoTheSetting()
        {
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            ChartStyles.LineStyle line = new ChartStyles.LineStyle(Color.Red, 0, 1);
            AppPaths.ConnectionField field = new AppPaths.ConnectionField("property.line", line, 187, "property.appearance");
            List<AppPaths.ConnectionField> changed = new List<AppPaths.ConnectionField>();
            using (Form form = new Form())
            {
                AdvancedControls.AdvancedScrollablePanel panel = new AdvancedControls.AdvancedScrollablePanel { Width = 500, Height = 300 };
                form.Controls.Add(panel);
                App.Binding.PropertiesForm.BuildPropertyControls(panel, new ArrayList { field }, null, changed.Add, false, true, false);

                ChartControls.AdvancedVerticalScrollbar row = AllControls(panel).OfType<ChartControls.AdvancedVerticalScrollbar>().Single();
                Assert.Equal(3, AllControls(row).Count(c => c is AdvancedComboBox || c is OrderEntry2.ColorButton));
                row.WidthComboBox.SelectedItem = 3;

                Assert.Equal(3, ((ChartStyles.LineStyle)field.Value).width);
                Assert.Contains(field, changed);
            }
        }
    }
}
