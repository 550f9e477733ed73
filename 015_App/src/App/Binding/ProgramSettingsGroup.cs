using System;
using System.Collections;

namespace App.Binding
{
    /// <summary>
    /// The program's general settings as the settings form edits them: the main window's properties, given back to the
    /// main window's callBack; CallerChanged is raised when the main window has applied settings (its SettingsChanged).
    /// </summary>
    public sealed class ProgramSettingsGroup : AppPaths.ISettingsGroup
    {
        public static readonly ProgramSettingsGroup Main = new ProgramSettingsGroup();

        private ProgramSettingsGroup()
        {
        }

        public ArrayList Properties
        {
            // Before the main window has read its settings it has none: the form then shows an empty list.
            get { return Screens.MainForm.Instance.Properties ?? new ArrayList(); }
        }

        /// <summary>
        /// The main window keeps the values the form hands back (its list is what the form shows next and what is
        /// saved with its settings), then applies them. The form hands copies, all of its settings on OK and only the
        /// reset ones on Reset, so the values are taken over by name.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            Hashtable values = new Hashtable();
            foreach (global::Charting.DynProperty property in properties)
            {
                values[property.Name] = property.Value;
            }
            ChartStyles.PropertyItem.ApplyValues(Screens.MainForm.Instance.Properties, values);
            Screens.MainForm.Instance.callBack(properties);
        }

        public event Action CallerChanged
        {
            add { Screens.MainForm.Instance.SettingsChanged += value; }
            remove { Screens.MainForm.Instance.SettingsChanged -= value; }
        }
    }
}
