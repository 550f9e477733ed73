using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using AccountSelection;
using App.Panels;
using Bindings2;
using Builder.Panels;
using BuilderPanels;
using Charting;
using Controls2;
using Debugging;
using ITableItem2;
using Instruments2;
using Optimization;
using OrderEntry2;
using Parties;
using ProjectWizard;
using Projects;
using QuickTableControls;
using Resources;
using RssManagement;
using Screens;
using ScriptApi;
using TableItems;
using Runtime.Script;
using Runtime.Shared;
using TableRow = QuickTableControls.TableRow;

namespace Builder
{
    using PropertyHelper = Indicators.ScriptIndicator;
    using ScriptSolution = App.Scripting.Solution;
    using IScriptModule = App.Scripting.ScriptModule2;
    using ModuleBase = App.Scripting.ProjectModule;
    partial class BuilderManager
    {
        private bool searchRestarted;
        private ScriptRunner runner;
        private static BuilderManager instance;
        private static Screens.MainForm mainForm;
        private int editorIndex;
        private int selectionStart;
        private int selectionEnd;
        private EditorsPanel lastPanel;
        private string lastWhat;
        private bool lastSearchUp;
        private FindPlace lastFindPlace;
        private Action<IAccountPerformItems> strategyLoaded;
        private Action<PropertyHelper> indicatorLoaded;
        private List<EditorsPanel> openEditors;
        private BuilderSettings settings;
        private ScriptSolution solution;
    }
}
