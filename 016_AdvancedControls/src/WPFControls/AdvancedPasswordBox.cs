using System.Windows.Controls;

namespace WPFControls
{
    /// <summary>
    /// The password box of the program's WPF screens: a control around a PasswordBox, whose password is
    /// set through SetPassword (it has no Text).
    /// </summary>
    public class AdvancedPasswordBox : UserControl
    {
        private readonly PasswordBox passwordBox = new PasswordBox();

        public AdvancedPasswordBox()
        {
            Content = passwordBox;
        }

        public void SetPassword(string password)
        {
            passwordBox.Password = password;
        }
    }
}
