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

        public void callBack(ArrayList properties)
        {
            Screens.MainForm.Instance.callBack(properties);
        }

        public event Action CallerChanged
        {
            add { Screens.MainForm.Instance.SettingsChanged += value; }
            remove { Screens.MainForm.Instance.SettingsChanged -= value; }
        }
    }
}
