using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Core2;
using ITableItem2;
using QuickTableControls;
using InteractiveColumn = QuickTableControls.RowActionButton;

namespace Screens
{
    partial class WorkspaceStorageForm
    {
        private System.EventHandler<string> removeCallback;
        private System.EventHandler<string> loadCallback;
        private System.Action onCloseHandler;
        private static WorkspaceStorageForm instance;
        private bool removeInProgress;
        private QuickTable table;
        private InteractiveColumn removeColumn;
    }
}
