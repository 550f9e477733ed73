using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Connection;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using SecurityUtils;

namespace Screens
{
    partial class ChangePasswordForm
    {
        private AdvancedLabel oldPasswordLabel;
        private AdvancedPasswordBox oldPasswordTextBox;
        private AdvancedLabel newPasswordLabel;
        private AdvancedLabel confirmPasswordLabel;
        private AdvancedPasswordBox newPasswordTextBox;
        private AdvancedPasswordBox confirmPasswordTextBox;
        private AdvancedButton okButton;
        private AdvancedButton cancelButton;
    }
}
