using System;
using System.Collections;

namespace App.Panels
{
    /// <summary>
    /// The script lookup's helper names on the terminal's Utils: the terminal opens new scripts in its own builder;
    /// a script's creation date is shown in the terminal's date-time format; the scripts of a kind are sorted by their
    /// path under the kind's root folder (so a folder's scripts stand together), then by name, ignoring case.
    /// </summary>
    public static class ScriptsLookupUtilsNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static bool UseInternalBuilder => true;

            public static string FormatLongDateTime(DateTime value)
            {
                return value.ToString(com.TalnoNor.Trading.util.Utils.getDateTimeFormat());
            }

            public static void SortScripts(ArrayList scripts, string root)
            {
                if (scripts == null)
                    return;
                scripts.Sort(new ScriptPathComparer(root));
            }
        }

        private sealed class ScriptPathComparer : IComparer
        {
            private readonly string root;

            public ScriptPathComparer(string root)
            {
                this.root = root;
            }

            public int Compare(object x, object y)
            {
                var a = x as ProjectModel.ProjectEntry;
                var b = y as ProjectModel.ProjectEntry;
                if (a == null || b == null)
                    return a == null ? (b == null ? 0 : -1) : 1;
                return string.Compare(ScriptPaths.GetRelativePath(a.FileName, root), ScriptPaths.GetRelativePath(b.FileName, root), StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
