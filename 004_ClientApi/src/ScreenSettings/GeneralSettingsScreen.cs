using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ScreenSettings
{
    /// <summary>One setting of the open settings window: its name, caption, group and value as text.</summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class SettingValue
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Group { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The program's open settings window (App.Binding.PropertiesForm) and the settings it edits (its settings
    /// source's properties; the hidden ones left out), read and applied on the window's thread.
    /// </summary>
    internal static class GeneralSettingsScreen
    {
        private const string HiddenGroup = "property.hidden";

        internal static App.Binding.PropertiesForm Find()
        {
            return App.PanelGroups.WindowFinder.GetForms(true).OfType<App.Binding.PropertiesForm>().FirstOrDefault();
        }

        internal static List<ChartStyles.PropertyItem> GetItems(App.Binding.PropertiesForm screen)
        {
            List<ChartStyles.PropertyItem> items = new List<ChartStyles.PropertyItem>();
            ClientApi.Parameters.JsonHelper.tm(screen, delegate
            {
                ArrayList properties = screen.SettingsSource?.Properties;
                if (properties == null)
                    return;
                // The settings as the window shows them (its copies of the source's items, with their groups).
                foreach (AppPaths.ConnectionField field in App.Binding.PropertiesForm.GetPropertyValues(properties))
                {
                    if (field.Group != HiddenGroup)
                        items.Add(field);
                }
            });
            return items;
        }

        internal static SettingValue ToValue(ChartStyles.PropertyItem item)
        {
            AppPaths.ConnectionField field = item as AppPaths.ConnectionField;
            return new SettingValue
            {
                Name = item.Name,
                Caption = field?.LocalizedName,
                Group = field?.Group,
                Value = Convert.ToString(item.Value, System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Sets the setting to the value (read as the type of its current value) and hands the settings back to their
        /// owner (the settings source's callBack, as the window does when it applies). Null when done, else the reason.
        /// </summary>
        internal static string SetValue(App.Binding.PropertiesForm screen, string name, string text)
        {
            string result = null;
            ClientApi.Parameters.JsonHelper.tm(screen, delegate
            {
                AppPaths.ISettingsGroup source = screen.SettingsSource;
                ArrayList properties = source?.Properties;
                ChartStyles.PropertyItem item = properties?.OfType<ChartStyles.PropertyItem>().FirstOrDefault(p => p.Name == name);
                if (item == null)
                {
                    result = "Setting " + name + " not found";
                    return;
                }
                object current = item.Value;
                try
                {
                    object value;
                    if (current == null)
                        value = text;
                    else if (current.GetType().IsEnum)
                        value = Enum.Parse(current.GetType(), text, true);
                    else
                        value = Convert.ChangeType(text, current.GetType(), System.Globalization.CultureInfo.InvariantCulture);
                    item.Value = value;
                }
                catch (Exception ex)
                {
                    result = "Wrong value for " + name + ": " + ex.Message;
                    return;
                }
                source.callBack(properties);
            });
            return result;
        }
    }
}
