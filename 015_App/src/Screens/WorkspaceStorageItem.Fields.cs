using System.Windows.Forms;
using Core2;
using ITableItem2;
using Accounts;
using System;

namespace Screens
{
    partial class WorkspaceStorageItem
    {
        private string itemId;
        private string workspaceName;
    }
}
