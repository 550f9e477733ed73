using System.Collections;

namespace AppPaths
{
    /// <summary>
    /// A group of settings the settings form edits: it hands out its properties (Properties) and
    /// takes the edited ones back (callBack).
    /// </summary>
    public interface ISettingsGroup : Resources.IPropertyProvider
    {
        ArrayList Properties { get; }
    }
}
