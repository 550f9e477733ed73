using System;

namespace QuickTableControls
{
    /// <summary>What a formula column's script computes (the script's column type).</summary>
    public enum ColumnScriptKind
    {
        None,
        Value,
        Button,
        DoubleColumn,
        Int64Column,
        CheckBox,
        FromCSV
    }

    /// <summary>
    /// The script project a formula column runs (ColumnScript): its name and file, what kind of
    /// values it gives and how they sort, and its parameters (a ColumnScriptParameters).
    /// </summary>
    public interface IColumnScript
    {
        string GetName();

        string GetFullPath();

        string GetFileName();

        ColumnScriptKind GetColumnType();

        com.TalnoNor.Trading.util.QuickTableComparingType GetComparingType();

        /// <summary>Starts the script anew (the table's columns changed).</summary>
        void Reinitialize();

        object GetParameters();

        void SetParameters(object parameters);
    }

    /// <summary>A running instance of a column script; the column disposes it when the script changes.</summary>
    public interface IColumnScriptInstance : IDisposable
    {
        void Init(IColumnScript project);
    }

    /// <summary>The parameters a column script gets: the English names of the table's columns.</summary>
    public class ColumnScriptParameters
    {
        public string[] ColumnNames;
    }

    /// <summary>
    /// Where the table finds column scripts: the script layer sets Finder (a project by its
    /// name) and Factory (a running instance of a project). Without them a table has no formula
    /// columns, and a saved column script is dropped on load.
    /// </summary>
    public static class ColumnScripts
    {
        public static Func<string, IColumnScript> Finder;

        public static Func<IColumnScript, IColumnScriptInstance> Factory;

        public static IColumnScript FindProject(string name)
        {
            Func<string, IColumnScript> finder = Finder;
            return finder != null && !string.IsNullOrEmpty(name) ? finder(name) : null;
        }

        public static IColumnScriptInstance Create(IColumnScript project)
        {
            Func<IColumnScript, IColumnScriptInstance> factory = Factory;
            return factory != null && project != null ? factory(project) : null;
        }
    }

    /// <summary>A formula column's value provider failed for a row; the column drops its script.</summary>
    public class PropertyValueGettingException : Exception
    {
        public PropertyValueGettingException(string message) : base(message)
        {
        }

        public PropertyValueGettingException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
