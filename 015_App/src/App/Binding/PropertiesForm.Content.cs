using System.Collections;
using AppPaths;

namespace App.Binding
{
    /// <summary>
    /// The form's right side: the editors of the category shown (currentScheme), built in the content area with
    /// BuildPropertyControls. A change of a field that others depend on re-checks the rows (ReloadProperties) and
    /// builds them again when a row shows or hides. PropertiesForm.5.cs names the area propertiesPanel and the
    /// rebuild RepopulateProperties.
    /// </summary>
    partial class PropertiesForm
    {
        private Forms2.ScrollablePanel propertiesPanel
        {
            get { return contentPanel; }
        }

        private void RepopulateProperties()
        {
            UpdateContent();
        }

        /// <summary>A settings page reports a change of its own settings: the form has changes to apply.</summary>
        private void OnSettingsPageChanged(object sender, System.EventArgs e)
        {
            HasChanges = true;
        }

        /// <summary>
        /// Builds the editors of the fields whose category or section is the category shown; with no category
        /// chosen the area is emptied.
        /// </summary>
        private void UpdateContent()
        {
            ArrayList shown = new ArrayList();
            if (currentScheme != null && properties != null)
            {
                foreach (object item in properties)
                {
                    ConnectionField field = item as ConnectionField;
                    if (field != null && (field.GetCategory() == currentScheme.Category || field.GetSection() == currentScheme.Category))
                    {
                        shown.Add(field);
                    }
                }
            }
            BuildPropertyControls(contentPanel, shown, ReloadProperties, OnPropertyChanged, false, false, true, -1, labelSettings);
        }
    }
}
