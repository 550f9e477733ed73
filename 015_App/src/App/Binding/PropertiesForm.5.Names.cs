using System.Collections.Generic;

namespace App.Binding
{
    partial class PropertiesForm
    {
        // The pages and the settings group PropertiesForm.5.cs names so; PropertiesForm.cs keeps them as pages and settingsSource.
        private List<ISettingsPage> settingsPages
        {
            get { return pages; }
        }

        private AppPaths.ISettingsGroup propertiesOwner
        {
            get { return settingsSource; }
            set { settingsSource = value; }
        }

        /// <summary>BuildPropertyControls and RefreshIfChanged under the names the panel settings screen calls (its pages of
        /// settings are built in its own scrolling areas the same way).</summary>
        public static void BuildProperties(AdvancedControls.AdvancedScrollablePanel scrollablePanel, System.Collections.ArrayList properties,
            RefreshHandler UpdatePropertyRelation, System.Action<AppPaths.ConnectionField> valueChangedFunc, bool advancedMode,
            bool transparentBackColor, bool useGroupsSeparator, int fixedWidth = -1, ControlLayout.LabelLayoutSettings settings = null,
            int highDistanceBetweenControls = 8, int leftOffset = 15)
        {
            BuildPropertyControls(scrollablePanel, properties, UpdatePropertyRelation, valueChangedFunc, advancedMode, transparentBackColor,
                useGroupsSeparator, fixedWidth, settings, highDistanceBetweenControls, leftOffset);
        }

        public static void Relayout(AdvancedControls.AdvancedScrollablePanel settingsTable, RefreshHandler repopulatePropertiesHandler)
        {
            RefreshIfChanged(settingsTable, repopulatePropertiesHandler);
        }
    }
}
