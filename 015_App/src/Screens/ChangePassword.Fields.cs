using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using OrderEntry2;
using Resources;

namespace Screens
{
    partial class ChangePasswordDialog
    {
        private bool isAccount;
        private ArrayList pTable;
    }
}
