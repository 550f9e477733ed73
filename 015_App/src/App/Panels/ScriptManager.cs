using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ProjectModel;
using Runtime.Shared;
using TradeHistory;

namespace App.Panels
{
    /// <summary>
    /// The user's script projects as the script lookup and the chart panel reach them: the session's module store
    /// (IndicatorManager, which loads the script folders and watches them). Projects are found by file name (without
    /// extension) within a kind; the listeners hear of changed, removed and reloaded scripts with the kind turned into
    /// the lookup's ScriptLookupMode.
    /// </summary>
    public class ScriptManager
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IndicatorManager, ScriptManager> managers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<IndicatorManager, ScriptManager>();

        private readonly IndicatorManager store;
        private readonly Dictionary<Delegate, ModeHandler> changed = new Dictionary<Delegate, ModeHandler>();
        private readonly Dictionary<Delegate, ModeHandler> removed = new Dictionary<Delegate, ModeHandler>();

        private ScriptManager(IndicatorManager store)
        {
            this.store = store;
        }

        /// <summary>The manager over a module store (one per store); null without a store.</summary>
        public static ScriptManager For(IndicatorManager store)
        {
            return store == null ? null : managers.GetValue(store, s => new ScriptManager(s));
        }

        public ProjectEntry FindProject(string fileName, ProjectType type)
        {
            return store.FindByFileName(fileName, type) ?? store.FindByKey(fileName, type);
        }

        /// <summary>The module of a running script (its module name is the project's file name without extension), or null.</summary>
        public App.Scripting.ScriptModuleInfo FindModule(string moduleName, ProjectType type)
        {
            ProjectEntry entry = FindProject(moduleName, type);
            return entry != null ? new App.Scripting.ScriptModuleInfo(entry) : null;
        }

        /// <summary>The file names (without extension) of the projects of a kind.</summary>
        public string[] GetProjectFiles(ProjectType type)
        {
            var files = new List<string>();
            foreach (string key in store.GetItemNames(type))
            {
                ProjectEntry entry = store.FindByKey(key, type);
                if (entry != null && !string.IsNullOrEmpty(entry.FileName))
                {
                    files.Add(Path.GetFileNameWithoutExtension(entry.FileName));
                }
            }
            return files.ToArray();
        }

        private static Resources.ScriptLookupMode ToLookupMode(global::Charting.ModuleMode mode)
        {
            switch (mode)
            {
                case global::Charting.ModuleMode.Strategy: return Resources.ScriptLookupMode.Strategy;
                case global::Charting.ModuleMode.Indicator: return Resources.ScriptLookupMode.Indicator;
                case global::Charting.ModuleMode.Macros: return Resources.ScriptLookupMode.Macro;
                case global::Charting.ModuleMode.CustomColumn: return Resources.ScriptLookupMode.CustomScript;
                default: return Resources.ScriptLookupMode.All;
            }
        }

        private static ModeHandler Adapt(Action<Resources.ScriptLookupMode, string, string> handler)
        {
            return (mode, fileName, moduleName) => handler(ToLookupMode(mode), fileName, moduleName);
        }

        private void Add(Dictionary<Delegate, ModeHandler> list, Delegate key, Action<Resources.ScriptLookupMode, string, string> handler, bool removal)
        {
            if (key == null || list.ContainsKey(key))
                return;
            ModeHandler adapted = Adapt(handler);
            list[key] = adapted;
            if (removal)
                store.IndicatorDeleted += adapted;
            else
                store.IndicatorChanged += adapted;
        }

        private void Remove(Dictionary<Delegate, ModeHandler> list, Delegate key, bool removal)
        {
            if (key == null || !list.TryGetValue(key, out ModeHandler adapted))
                return;
            list.Remove(key);
            if (removal)
                store.IndicatorDeleted -= adapted;
            else
                store.IndicatorChanged -= adapted;
        }

        public void AddScriptChangedListener(ScriptChangedHandler handler) => Add(changed, handler, (m, f, n) => handler(m, f, n), false);

        public void RemoveScriptChangedListener(ScriptChangedHandler handler) => Remove(changed, handler, false);

        public void AddScriptRemovedListener(ScriptChangedHandler handler) => Add(removed, handler, (m, f, n) => handler(m, f, n), true);

        public void RemoveScriptRemovedListener(ScriptChangedHandler handler) => Remove(removed, handler, true);

        /// <summary>A script the charts run was reloaded (its file changed): the chart panel reloads the charts that use it.</summary>
        public void AddFileReloadedHandler(Core2.ChartFileHandler handler) => Add(changed, handler, (m, f, n) => handler(m, f, n), false);

        public void RemoveFileChangedHandler(Core2.ChartFileHandler handler) => Remove(changed, handler, false);
    }
}
