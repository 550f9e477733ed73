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
    }
}
