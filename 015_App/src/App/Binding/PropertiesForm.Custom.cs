using System;
using System.Collections;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding {
    public partial class PropertiesForm {
        /// <summary>
        /// The column header text's formatter (BuildPropertyControls gives it to the "HeaderText" field): a header kept
        /// on one line with its breaks written as "\n" shows them as line breaks again.
        /// </summary>
        private static string RestoreNewLines(object value) {
            return value?.ToString().Replace("\\n", Environment.NewLine);
        }

        /// <summary>
        /// A row whose field brings a control of its own, laid out by the field instead of by its value type. No field
        /// in the source brings one, so every row is laid out by its value type (false).
        /// </summary>
        private static bool TryAddCustomControl(AdvancedControls.AdvancedScrollablePanel scrollablePanel, AppPaths.ConnectionField field,
            ArrayList properties, RefreshHandler updatePropertyRelation, Action<AppPaths.ConnectionField> valueChangedFunc,
            bool transparentBackColor, ref int y, ControlLayout.LabelLayoutSettings settings) {
            return false;
        }
    }
}
