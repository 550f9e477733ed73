using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using App.Panels;
using App.Trees;
using Builder;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class ExplorerPanel
    {
        private bool isPopulating;
        private int refreshCounter;
        private static string workingDirectory;
        private bool autoRefresh;
        private QuickTree2 treeView;
        private Dictionary<string, bool> extensions;
        /// <summary>The remembered expanded folders by full path (AppContext.ExplorerExpandedFolders, shared).</summary>
        private Dictionary<string, bool> expandedStates;
        private ToolStripMenuItem cutMenuItem;
        private ToolStripMenuItem copyMenuItem;
        private ToolStripMenuItem pasteMenuItem;
        private ToolStripSeparator separator2;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem renameMenuItem;
        private ToolStripSeparator separator3;
        private ToolStripMenuItem openInExplorerMenuItem;
        private ClipboardState clipboard;
        private Dictionary<string, bool> addedBackupNames;
        private ToolStripMenuItem changeWorkingDirMenuItem;
        private ToolStripMenuItem openMenuItem;
        private ToolStripSeparator separator1;
        private ToolStripMenuItem extraMenuItem;
        private System.Threading.Thread populateThread;
        private static App.Trees.FunctionNode lastSelectedNode;
        private static string lastSelectedPath;
        private string lastToolTipText;
        private Image folderOpenImage;
        private Image folderClosedImage;
        private Image documentImage;
        private Image textImage;
        private Image settingsImage;
        private Image scriptImage;

        private partial class ClipboardState
        {
            internal object Item;
            internal bool IsCopy;
            internal FunctionNode SourceNode;
        }
    }
}
