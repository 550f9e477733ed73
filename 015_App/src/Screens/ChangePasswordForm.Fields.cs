using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using SecurityUtils;

namespace Screens
{
    partial class ChangePasswordForm
    {
        private Thread changePasswordThread;
        private System.ComponentModel.IContainer components;
        private TradeHistory.DataCache2 cache;

        /// <summary>The connection's data cache the window changes the password of (the trading screen reads its connection).</summary>
        protected TradeHistory.DataCache2 Cache { get { return cache; } }
        private AdvancedLabel oldPasswordLabel;
        private AdvancedPasswordBox oldPasswordTextBox;
        private AdvancedLabel newPasswordLabel;
        private AdvancedLabel confirmPasswordLabel;
        private AdvancedPasswordBox newPasswordTextBox;
        private AdvancedPasswordBox confirmPasswordTextBox;
        private AdvancedButton okButton;
        private AdvancedButton cancelButton;

        // The derived change-password screens (ChangePassword.cs) name the same controls and thread
        // otherwise; these forward to them.
        protected AdvancedPasswordBox tbxOldpw { get { return oldPasswordTextBox; } }
        protected AdvancedPasswordBox tbxNewPw1 { get { return newPasswordTextBox; } }
        protected AdvancedPasswordBox tbxNewPw2 { get { return confirmPasswordTextBox; } }
        protected AdvancedButton btnSave { get { return okButton; } }
        protected Thread threadChangePassword
        {
            get { return changePasswordThread; }
            set { changePasswordThread = value; }
        }
    }
}
