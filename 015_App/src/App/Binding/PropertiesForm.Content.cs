using System.Collections;
using AppPaths;

namespace App.Binding
{
    /// <summary>
    /// The form's right side: the editors of the category shown (currentScheme), built in the content area with
    /// BuildPropertyControls. A change of a field that others depend on re-checks the rows (ReloadProperties) and
    /// builds them again when a row shows or hides. PropertiesForm.BuildAndApply.cs names the area propertiesPanel and the
    /// rebuild RepopulateProperties.
    /// </summary>
    partial class PropertiesForm
    {
        /// <summary>A settings page reports a change of its own settings: the form has changes to apply.</summary>
        private void OnSettingsPageChanged(object sender, System.EventArgs e)
        {
            HasChanges = true;
        }

        /// <summary>
        /// The editors shown take their values from the given fields again (after a reset to the personal or the
        /// factory values): each bound editor of the content area gets the field of its name through ApplyProperty.
        /// Fields with no editor shown, and editors of fields not in the list, are left as they are.
        /// </summary>
        private void UpdateControls(ArrayList props)
        {
            if (props == null)
            {
                return;
            }
            System.Collections.Generic.Dictionary<string, ConnectionField> byName = new System.Collections.Generic.Dictionary<string, ConnectionField>();
            foreach (object item in props)
            {
                ConnectionField field = item as ConnectionField;
                if (field != null && field.Name != null)
                {
                    byName[field.Name] = field;
                }
            }
            foreach (System.Windows.Forms.Control control in contentPanel.GetControls())
            {
                BindingRelation relation = control.Tag as BindingRelation;
                ConnectionField field;
                if (relation != null && relation.Field != null && relation.Field.Name != null
                    && byName.TryGetValue(relation.Field.Name, out field))
                {
                    ApplyProperty(field, control);
                }
            }
        }

        /// <summary>
        /// The hotkeys category shows the hotkeys page (made the first time, over the program's hotkeys): it fills the
        /// content area; OK applies its changes and Cancel takes them back (it is one of the form's pages).
        /// </summary>
        private void ShowHotkeysPage()
        {
            BuildPropertyControls(contentPanel, new ArrayList(), null, OnPropertyChanged, false, false, true, -1, labelSettings);
            if (hotkeysPanel == null)
            {
                hotkeysPanel = new AccountSelection.HotkeyManager(HotkeyTable.Instance());
                hotkeysPanel.SettingsChanged += OnSettingsPageChanged;
                pages.Add(hotkeysPanel);
            }
            hotkeysPanel.Location = new System.Drawing.Point(0, 0);
            hotkeysPanel.Size = contentPanel.ClientSize;
            hotkeysPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            contentPanel.GetControls().Add(hotkeysPanel);
        }

        /// <summary>
        /// The RSS category shows the RSS sources page over the form's "rss_sources" field (made the first time): OK
        /// writes the edited feed list into the field, which the main window then loads (one of the form's pages).
        /// </summary>
        private void ShowRssPage()
        {
            BuildPropertyControls(contentPanel, new ArrayList(), null, OnPropertyChanged, false, false, true, -1, labelSettings);
            if (rssPanel == null)
            {
                rssPanel = new RssManagement.RssManagerPanel(ChartStyles.PropertyItem.Find(properties, RssSourcesKey));
                rssPanel.SettingsChanged += OnSettingsPageChanged;
                pages.Add(rssPanel);
            }
            rssPanel.Location = new System.Drawing.Point(0, 0);
            rssPanel.Size = contentPanel.ClientSize;
            rssPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            contentPanel.GetControls().Add(rssPanel);
        }

        /// <summary>
        /// Builds the editors of the fields whose category or section is the category shown; with no category
        /// chosen the area is emptied.
        /// </summary>
        private void UpdateContent()
        {
            // The hotkeys page is kept while the form is open: it leaves the content area before the editors are
            // built again (the rebuild disposes what the area holds).
            if (hotkeysPanel != null && hotkeysPanel.Parent != null)
            {
                hotkeysPanel.Parent.Controls.Remove(hotkeysPanel);
            }
            if (rssPanel != null && rssPanel.Parent != null)
            {
                rssPanel.Parent.Controls.Remove(rssPanel);
            }
            if (currentScheme != null && currentScheme.Category == "property.Hotkeys")
            {
                ShowHotkeysPage();
                return;
            }
            if (currentScheme != null && currentScheme.Category == "property.Rss" && ChartStyles.PropertyItem.Find(properties, RssSourcesKey) != null)
            {
                ShowRssPage();
                return;
            }
            ArrayList shown = new ArrayList();
            if (currentScheme != null && properties != null)
            {
                foreach (object item in properties)
                {
                    ConnectionField field = item as ConnectionField;
                    if (field != null && (field.Group == currentScheme.Category || field.Group == currentScheme.Category))
                    {
                        shown.Add(field);
                    }
                }
            }
            BuildPropertyControls(contentPanel, shown, ReloadProperties, OnPropertyChanged, false, false, true, -1, labelSettings);
        }
    }
}
