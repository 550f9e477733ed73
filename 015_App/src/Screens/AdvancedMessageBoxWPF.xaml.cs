using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Controls2;
using Core2;
using Resources;
using Themes;
// The theme's colours and pictures for the WPF windows.
using ThemeResources = WpfThemes.ThemeResources;

namespace Screens
{
	/// <summary>
	/// Interaction logic for AdvancedMessageBoxWPF.xaml
	/// </summary>
	[ScreenName("AdvancedMessageBoxWPF")]
	public partial class AdvancedMessageBoxWpf : Window, ILocalizable, IThemeable, CellBase
	{
		#region Fields

		private static AdvancedMessageBoxWpf instance;
		private bool isDragging;
		private Point lastMousePosition;

		#endregion

		#region Properties

		public string Guid { get; private set; }
		public string Text { get; private set; }

		#endregion

		#region Constructor, Desctructor, Initialization

		public AdvancedMessageBoxWpf(string caption, string text)
		{
			Guid = GuidFactory.NewGuid();

			InitializeComponent();

			// Theme and localization run after InitializeComponent because they write to named
			// elements that exist only after it.
			ThemeChanged();
			Localize();

			// set fields
			this.Text = captionBlock.Text = caption;
			messageLabel.Text = text;
		}

		/// <summary>
		/// Displays the message box, or focuses the one that is already open.  This call will block.
		/// </summary>
		/// <param name="caption">The caption to display.</param>
		/// <param name="text">The message to display.</param>
		public static void Show(string caption, string text)
		{
			// A second call while the dialog is open does not block and does not show its own
			// caption or text; it only focuses the open dialog.
			if (instance == null)
			{
				// prepare and display the actual message box
				instance = new AdvancedMessageBoxWpf(caption, text);
				// ShowDialog blocks until the dialog closes, and OnClosed has cleared instance by
				// the time this returns.
				instance.ShowDialog();
				return;
			}

			instance.Focus();
		}

		public void ThemeChanged()
		{
			var theme = AppContext2.Instance.ThemeColors;

			// register a re-skinnable set of resources with this window
			this.Resources.MergedDictionaries.Add(ThemeResources.GetCollectionColorFromTheme(theme));

			// apply the themed warning icon
			iconImage.Source = ThemeResources.GetBitmapSource(theme.GetBitmap("i_messagebox.32x32_icon_warning.png", false));
		}

		/// <summary>
		/// Translate resources into other languages
		/// </summary>
		public void Localize()
		{
			// update buttons
			okButton.Content = Charting.Localization2.Translate("OkButton.Text");
		}

		#endregion

		#region Drag based positioning

		/// <summary>
		/// Set variables which will later be used to allow dragging of this control around the screen.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Screen coordinates are stored because the window itself moves while dragging, which
			// would shift any window-relative point.
			lastMousePosition = PointToScreen(e.GetPosition(this));
			isDragging = true;

			// capture subsequent mouse movement
			CaptureMouse();

			e.Handled = true;
		}

		/// <summary>
		/// Conditionally update the position of this control on the screen as it is being dragged.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// is the user dragging?
			if (isDragging)
			{
				// compute the position of the new control
				Point newScreenLoc = PointToScreen(e.GetPosition(this));
				// Moving by the screen-space delta keeps the window under the cursor, e.g. a
				// pointer moving from (100,50) to (110,45) shifts the window 10 right and 5 up.
				Left += (newScreenLoc.X - lastMousePosition.X);
				Top += (newScreenLoc.Y - lastMousePosition.Y);
				lastMousePosition = newScreenLoc;
			}
		}

		/// <summary>
		/// Release mouse capture and clear dragging state.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// The up-event is only handled when this window started the drag, so other clicks pass
			// through.
			if (isDragging)
			{
				// release mouse
				ReleaseMouseCapture();

				// disable drag
				isDragging = false;
				e.Handled = true;
			}
		}

		#endregion

		#region Special System Event Handlers

		/// <summary>
		/// Handle window closed event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected override void OnClosed(EventArgs e)
		{
			// Clearing the static reference lets the next Show call create a new dialog; without
			// it every later call would only focus a closed window.
			base.OnClosed(e);

			// cleanup
			instance = null;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Handle the OK button.
		/// </summary>
		/// <param name="sender">The component that triggered this event.</param>
		/// <param name="e">The event arguments.</param>
		private void OkButtonClicked(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window shown with ShowDialog, so the close button and
			// OK both end the dialog.
			DialogResult = true;
		}

		/// <summary>
		/// Handle the actual setting of focus when the window is loaded.
		/// </summary>
		/// <param name="sender">The component that triggered this event.</param>
		/// <param name="e">The event arguments.</param>
		private void MessageLoaded(object sender, RoutedEventArgs e)
		{
			// handles the focus on the button when the window is loaded
			okButton.Focus();
		}

		#endregion
	}
}
