using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ck;
using AppContext2;
using AppSettings;
using Localization;
using Theming;
using NetTrader;
using Panels;

namespace RssManagement
{
    partial class WorkspaceForm
    {
        private bool isDimmed;
        private bool isFloating;
        private bool isPinned;
        private bool isLocked;
        private bool needsRedraw;
        private AdvancedButton wrkNameLabel;
        private AppSettings.AdvancedPanel wrkOperationsPanel;
        private AdvancedButton wrkLockBI;
        private AdvancedButton wrkAttachBI;
        private DockManager wrkDockManager;
        private AppSettings.AdvancedPanel panelEx2;
        private AdvancedButton wrkCloneBI;
        private AdvancedTextBox wrkNameTextBox;
    }
}
