using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using com.TalnoNor.Trading.util;
using App.PanelAccess;
using TalnoNor.Workspaces;

namespace App.Panels
{
    /// <summary>
    /// The panel factory of the main window: a type id (what a panel's ToString() returns, the part of
    /// a "PANELS_" command after the prefix) gives a new panel of that class in the active workspace,
    /// if the user's rights (PanelDescriptor) and the panel count limit (WorkspaceManager) allow it.
    /// The classes are those of the program that derive from ApplicationPanelBase; each names its own
    /// type id.
    /// </summary>
    public partial class AccessControl
    {
        private static AccessControl instance;
        private readonly object session;
        private Dictionary<string, Type> panelTypes;

        /// <summary>
        /// The main window makes the one factory in Initialize, with its session (the application
        /// context the panels are made with).
        /// </summary>
        public AccessControl(object session)
        {
            this.session = session;
            instance = this;
        }

        public static AccessControl Instance
        {
            get { return instance; }
        }

        public object Session
        {
            get { return session; }
        }

        /// <summary>
        /// A new panel of that type in the active workspace, shown; null (and a note in the log)
        /// when the user may not open it, the workspace holds as many as allowed, or the program has
        /// no panel of that type.
        /// </summary>
        public ApplicationPanelBase OpenPanel(string typeId)
        {
            if (PanelDescriptor.ResolvePanelAccess(typeId, null) == PanelMode.Denied)
            {
                Utils.Log("Panel " + typeId + " is not allowed for this user");
                return null;
            }
            if (!WorkspaceManager.IsPanelCountExceeded(typeId))
            {
                Utils.Log("Panel " + typeId + ": the limit of panels of this type is reached");
                return null;
            }
            // The builder's panels: the builder makes, fills and places them.
            ApplicationPanelBase panel = CreateBuilderPanel(typeId, true);
            if (panel != null)
            {
                return panel;
            }
            panel = CreatePanel(typeId);
            if (panel == null)
            {
                return null;
            }
            // As the panel factory shows a new panel: its mode set and its data filled before it is placed.
            panel.SetPanelMode(null);
            panel.populate();
            WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, true);
            return panel;
        }

        /// <summary>
        /// A new panel of that type, not placed anywhere yet; null when the program has none.
        /// </summary>
        public ApplicationPanelBase CreatePanel(string typeId)
        {
            ApplicationPanelBase builderPanel = CreateBuilderPanel(typeId, false);
            if (builderPanel != null)
            {
                return builderPanel;
            }
            Type type = GetPanelType(typeId);
            if (type == null)
            {
                Utils.Log("No panel of type " + typeId);
                return null;
            }
            try
            {
                ConstructorInfo ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
                object[] args = ctor.GetParameters().Select(ArgumentFor).ToArray();
                return (ApplicationPanelBase)ctor.Invoke(args);
            }
            catch (Exception e)
            {
                Utils.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, "CreatePanel " + typeId);
                return null;
            }
        }

        /// <summary>
        /// A panel of the script builder (an editor, its explorer, output, watch, back tester ...), made by the
        /// builder (BuilderManager.CreatePanel: their constructors are the builder's own); null for any other
        /// type id, or while the builder is not started.
        /// </summary>
        private static ApplicationPanelBase CreateBuilderPanel(string typeId, bool show)
        {
            Builder.BuilderManager builder = Builder.BuilderManager.Instance;
            return builder != null && builder.IsBuilderPanelName(typeId) ? builder.CreatePanel(typeId, show, show) : null;
        }

        /// <summary>
        /// The panel class whose instances report this type id, or null.
        /// </summary>
        public Type GetPanelType(string typeId)
        {
            if (panelTypes == null)
            {
                panelTypes = FindPanelTypes();
            }
            Type type;
            return typeId != null && panelTypes.TryGetValue(typeId, out type) ? type : null;
        }

        /// <summary>
        /// The session where a panel's constructor asks for the application context; a parameter
        /// with a default gets it; a flag is off; anything else is left empty.
        /// </summary>
        private object ArgumentFor(ParameterInfo parameter)
        {
            if (session != null && parameter.ParameterType.IsInstanceOfType(session))
            {
                return session;
            }
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        /// <summary>
        /// A panel's ToString() gives its type id as a constant, so it is read from an instance made
        /// without running a constructor (and never finalized).
        /// </summary>
        private static Dictionary<string, Type> FindPanelTypes()
        {
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            Type[] candidates;
            try
            {
                candidates = typeof(ApplicationPanelBase).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                candidates = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in candidates)
            {
                // Under Mono a type with a WPF field fails to load here (TypeLoadException): it is skipped.
                try
                {
                    if (type.IsAbstract || !typeof(ApplicationPanelBase).IsAssignableFrom(type) || type.GetConstructors().Length == 0)
                    {
                        continue;
                    }
                    object probe = FormatterServices.GetUninitializedObject(type);
                    GC.SuppressFinalize(probe);
                    string typeId = probe.ToString();
                    // A subclass inherits its base's type id (e.g. a chart embedded in another screen): the
                    // id stays with the base class, the panel itself.
                    Type stored;
                    if (IsTypeId(typeId) && (!types.TryGetValue(typeId, out stored) || stored.IsSubclassOf(type)))
                    {
                        types[typeId] = type;
                    }
                }
                catch (Exception)
                {
                }
            }
            return types;
        }

        /// <summary>
        /// Type ids are upper case words joined by '_' (e.g. LEVEL2PANEL, NAME_HEATMAP_PANEL); a
        /// panel without its own ToString gives the form's text instead.
        /// </summary>
        private static bool IsTypeId(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_');
        }
    }
}
