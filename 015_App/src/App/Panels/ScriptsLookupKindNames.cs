using System;
using Runtime.Shared;

namespace App.Panels
{
    /// <summary>
    /// The script lookup's script kinds and its macro check: Lab is a kind of the builder's no module of this program is
    /// given (a local key, as the builder's further kinds are); a script counts as a macro-capable one (the lookup lists it
    /// with the macros, and leaves it out of the plain script lists) when its file lies in the user's macros folder.
    /// </summary>
    public static class ScriptsLookupKindNames
    {
        extension(ProjectType)
        {
            public static ProjectType Lab => (ProjectType)106;
        }

        extension(Performance.IAccountPerformItems)
        {
            public static bool IsScriptAllowed(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                    return false;
                string macros = global::Charting.AppConfig.GetProjectFolder(ProjectType.Macros);
                return !string.IsNullOrEmpty(macros) && fileName.StartsWith(macros, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
