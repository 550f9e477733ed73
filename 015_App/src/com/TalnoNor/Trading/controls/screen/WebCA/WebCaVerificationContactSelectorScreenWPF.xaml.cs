/*
 * Shows a modal window where the user picks one verification contact from a list supplied in the
 * input parameters, with a prompt chosen by the verification mode, and returns the chosen contact
 * as a string. ShowScreen first moves itself onto the UI thread through UiDispatch when needed,
 * then shows the dialog and returns the selection only if the dialog ended with a true result,
 * otherwise an empty string. The window is disposed in a finally block, and Dispose only records
 * that it ran. The mouse overrides share a drag flag and anchor point so the window can be dragged
 * with the left button.
 */
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.element;
using Controls2;
using Resources;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using WPFControls;
using UiDispatch = Dispatching.UiDispatch;

namespace com.TalnoNor.Trading.controls.screen.WebCA
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ScreenName("WebCaVerificationContactSelectorScreenWPF")]
    public partial class WebCaVerificationContactSelectorScreenWPF : Window, IThemeChanged, ILocalization, IDisposable
    {
        /// <summary>
        /// Backs the list control; filled by InitializeLabels, so it is created before that call in
        /// the constructor.
        /// </summary>
        private readonly ObservableCollection<string> items;
        private bool _processDrag;
        private Point _processDragAnchorPoint;
        private bool disposedValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebCaVerificationContactSelectorScreenWPF(VerificationContactSelectorInputParams webCaVerificationContactSelectorInputParams)
        {
            items = new ObservableCollection<string>();

            InitializeComponent();
            
            InitializeLabels(webCaVerificationContactSelectorInputParams);
            OkButton.Focus();

            VerificationContactsList.ItemsSource = items;

            ThemeChanged();

            Localize();
        }

        public static string ShowScreen(VerificationContactSelectorInputParams webCaVerificationContactSelectorInputParams)
        {

            if (UiDispatch.GetInstance() != null && UiDispatch.GetInstance().InvokeRequired())
            {
                // Re-enters ShowScreen on the UI thread and returns its result, so the window is
                // never built on a worker thread; the cast relies on Invoke returning the
                // delegate's string.
                return (string)UiDispatch.GetInstance().Invoke(new Func<VerificationContactSelectorInputParams, string>(ShowScreen), webCaVerificationContactSelectorInputParams);
            }


            WebCaVerificationContactSelectorScreenWPF screen = new WebCaVerificationContactSelectorScreenWPF(webCaVerificationContactSelectorInputParams);
            try
            {
                var result = screen.ShowDialog();
                // ShowDialog returns a nullable bool; only an explicit true returns the selection,
                // while false or null fall through to the empty string.
                if (result.HasValue && result.Value)
                {
                    return screen.GetVerificationContact();
                }
            }
            finally
            {
                // Runs both after the return above and if showing the dialog throws.
                screen?.Dispose();
            }

            // An empty result stands for cancel or close without OK, and is also what
            // GetVerificationContact gives when nothing is selected.
            return string.Empty;
        }

        /// <summary>
        /// <see cref="IThemeChanged"/>
        /// </summary>
        public void ThemeChanged()
        {
            Theme theme = Core2.AppContext2.Current2().ThemeColors;
            Resources.MergedDictionaries.Add(ThemeResources.Load(theme));
        }

        public void Localize()
        {
            // Set screen names
            Caption.Text = Localizer.GetString("screen.WebCA.VerificationContactSelectorScreen");
            ControlStyler.SetFont(OkButton, Core2.AppContext2.Current2().GetFont().getDefaultName(), 12.0, FontWeights.Bold);
            OkButton.Content = Localizer.GetString("screen.WebCA.OkButton.Text");
        }

        /// <summary>
        /// Handles button click
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A true result is what makes ShowScreen read the selection.
            DialogResult = true;
            Close();
        }

        private void InitializeLabels(VerificationContactSelectorInputParams webCaVerificationContactSelectorInputParams)
        {
            // SMS and email modes get their own prompt; any other mode leaves the prompt blank.
            switch (webCaVerificationContactSelectorInputParams.GetVerificationMode())
            {
                case util.VerificationMode.SMSVerification:
                    InfoLabel.Text = Localizer.GetString("screen.WebCA.VerificationContactSelectorScreen.InfoLabel.Sms.Text");
                    break;

                case util.VerificationMode.EmailVerification:
                    InfoLabel.Text = Localizer.GetString("screen.WebCA.VerificationContactSelectorScreen.InfoLabel.Email.Text");
                    break;

                default:
                    InfoLabel.Text = string.Empty;
                    break;
            }

            // Cleared first so repeated calls do not append duplicate contacts.
            items.Clear();
            webCaVerificationContactSelectorInputParams
                .GetVerificationContacts()
                .ForEach(items.Add);

            VerificationContactsList.ItemsSource = items;
            // Preselecting the first entry means pressing OK without touching the list returns the
            // first contact.
            VerificationContactsList.SelectedIndex = 0;
        }

        public string GetVerificationContact()
        {
            // With no selection this yields an empty string rather than null.
            return VerificationContactsList.SelectedItem?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Move screen when MouseDown
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The anchor is kept in screen coordinates and the mouse captured, so moves outside
            // the window still drag it.
            _processDragAnchorPoint = PointToScreen(e.GetPosition(this));
            _processDrag = true;
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Move screen when Mouse Moved
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_processDrag)
            {
                Point currentPoint = PointToScreen(e.GetPosition(this));
                Left = Left + (currentPoint.X - _processDragAnchorPoint.X);
                Top = Top + (currentPoint.Y - _processDragAnchorPoint.Y);
                // Moving the anchor to the current point makes the next move add only the new
                // offset.
                _processDragAnchorPoint = currentPoint;
            }
        }

        /// <summary>
        /// Stop screen to move when MouseUp
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Only a button-up that ends a drag started here is handled.
            if (_processDrag)
            {
                ReleaseMouseCapture();
                _processDrag = false;
                e.Handled = true;
            }
        }

        protected virtual void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result closes the dialog and makes ShowScreen return an empty string.
            DialogResult = false;
        }

        /// <summary>
        /// Manage the IDisposable interface
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Releases nothing; it only sets the flag, so later calls do nothing more.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Manage the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            // Tells the garbage collector not to run a finalizer for this object.
            GC.SuppressFinalize(this);
        }

    }
}
