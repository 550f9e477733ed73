/*
 * A colour selector built around one AdvancedColorButton, whose BackColor is the colour shown. A
 * colour comes in by clicking, which opens the shared colour picker with ApplyColor as its
 * callback, by dragging a Color onto the panel, or through SelectedColor. The click and drag paths
 * raise ColorChanged. The chosen colour is kept in selectedBackColor, separately from the panel,
 * so a disabled control can show the theme's disabled colour and restore the choice when
 * re-enabled.
 */
using Localization;
using AppSettings;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace OrderEntry
{
	public partial class ScrollSelector : UserControl, IThemeable
	{
		public bool UseDefaultBackground
		{
			get
			{
				return keepBackground;
			}
			set
			{
				keepBackground = value;
			}
		}

		/// <summary>
		/// The getter reads the field, not the panel, so it still returns the chosen colour while
		/// the panel shows the disabled colour.
		/// </summary>
		private Color CurrentColor
		{
			get
			{
				return selectedBackColor;
			}
			set
			{
				colorPanel.BackColor = value;
				selectedBackColor = value;
			}
		}

		public bool ShowNoColorImage
		{
			get
			{
				return showNoColor;
			}
			set
			{
				showNoColor = value;
				// A true value clears the background image; a false value shows the first image
				// from the image list.
				if (showNoColor)
				{
					colorPanel.BackgroundImage = null;
					return;
				}
				colorPanel.BackgroundImage = imageList.Images[0];
			}
		}

		/// <summary>
		/// Write-only; OnPaint draws this text only over a real colour.
		/// </summary>
		public string ButtonText
		{
			set
			{
				colorPanel.buttonText = value;
			}
		}

		public Color SelectedColor
		{
			get
			{
				return CurrentColor;
			}
			set
			{
				// Transparent and zero-ARGB colours do not compare equal to Color.Empty, so both
				// are mapped to Empty explicitly.
				if (value == Color.Transparent || value == Color.FromArgb(0, 0, 0, 0))
				{
					value = Color.Empty;
				}
				CurrentColor = value;
				// An empty colour sets ShowNoColorImage to false, which puts the image list's
				// first image on the panel.
				if (value == Color.Empty)
				{
					ShowNoColorImage = false;
					return;
				}
				ShowNoColorImage = true;
			}
		}

		public string Caption
		{
			get
			{
				// The caption lives in the shared tooltip service rather than in a field.
				return ToolTipHelper.ToolTipService().GetToolTip(colorPanel);
			}
			set
			{
				ToolTipHelper.ToolTipService().SetToolTip(colorPanel, value, false, false);
			}
		}

		public event EventHandler ColorChanged;

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			if (Enabled)
			{
				// Writes the stored colour back into the panel that disabling had overwritten.
				CurrentColor = SelectedColor;
			}
			else
			{
				colorPanel.BackColor = ThemeManager.Current2().ThemePalette.ColorAdvancedSelector_DisabledColor;
			}
		}

		public ScrollSelector()
		{
			keepBackground = true;
			showNoColor = true;
			InitializeComponent();
			// Must follow InitializeComponent because it uses colorPanel.
			ThemeChanged();
			base.BackColor = Color.Transparent;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Drops this panel's registration from the shared tooltip service before the
				// control goes away.
				ToolTipHelper.ToolTipService().RemoveToolTip(colorPanel);
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		public void ThemeChanged()
		{
			colorPanel.ThemeChanged();
			Refresh();
		}

		/// <summary>
		/// The picker opens at the screen position of the panel's bottom-right corner, computed
		/// through Parent, and calls ApplyColor with the choice.
		/// </summary>
		public void ShowColorPicker()
		{
			((IColorPickerForm)ColorSchemeManager.Instance()).ShowForm(base.Parent.PointToScreen(new Point(base.Location.X + colorPanel.Width, base.Location.Y + colorPanel.Height)), new ColorPickerArgs
			{
				InitialColor = CurrentColor,
				ColorSelected = ApplyColor
			});
		}

		private void ColorPanel_Click(object sender, EventArgs e)
		{
			ShowColorPicker();
		}

		public void ApplyColor(Color newValue)
		{
			// A colour delivered after the control is disposed is ignored.
			if (!IsDisposed)
			{
				CurrentColor = newValue;
				Refresh();
				if (this.ColorChanged != null)
				{
					// Handlers receive this control as sender and null event args.
					this.ColorChanged(this, null);
				}
				if (newValue == Color.Empty)
				{
					ShowNoColorImage = false;
					return;
				}
				ShowNoColorImage = true;
			}
		}

		private void ColorPanel_DragDrop(object sender, DragEventArgs e)
		{
			// The dropped colour is used as it is, without the Transparent-to-Empty mapping that
			// SelectedColor applies.
			Color color = (Color)e.Data.GetData(typeof(Color));
			CurrentColor = color;
			if (this.ColorChanged != null)
			{
				this.ColorChanged(this, null);
			}
			if (color == Color.Empty)
			{
				ShowNoColorImage = false;
				return;
			}
			ShowNoColorImage = true;
		}

		private void ColorPanel_DragEnter(object sender, DragEventArgs e)
		{
			// Only Color payloads get the Copy effect; other data keeps the default effect, so no
			// drop is raised.
			if (e.Data.GetDataPresent(typeof(Color)))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		private void ColorPanel_MouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts once the left button moves 3 px from the press point: a press at
			// (10,10) and a move to (13,10) start it.
			if (e.Button == MouseButtons.Left && (Math.Abs(e.X - mouseDownPoint.X) >= 3 || Math.Abs(e.Y - mouseDownPoint.Y) >= 3))
			{
				colorPanel.DoDragDrop(colorPanel.BackColor, DragDropEffects.Copy | DragDropEffects.Move);
			}
		}

		private void ColorPanel_MouseDown(object sender, MouseEventArgs e)
		{
			mouseDownPoint = e.Location;
		}

		/// <summary>
		/// Builds a 53x25 panel with click, drag and mouse handlers and loads the image list from
		/// resources. The control grows and shrinks to fit the panel.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ScrollSelector));
			colorPanel = new AdvancedColorButton();
			imageList = new ImageList(components);
			SuspendLayout();
			colorPanel.AllowDrop = true;
			colorPanel.BackgroundImageLayout = ImageLayout.Zoom;
			colorPanel.Cursor = Cursors.Default;
			colorPanel.Location = new Point(0, 0);
			colorPanel.Name = "colorPanel";
			colorPanel.Size = new Size(53, 25);
			colorPanel.MinimumSize = new Size(0, 25);
			colorPanel.TabIndex = 33;
			colorPanel.Click += ColorPanel_Click;
			colorPanel.DragDrop += ColorPanel_DragDrop;
			colorPanel.DragEnter += ColorPanel_DragEnter;
			colorPanel.MouseDown += ColorPanel_MouseDown;
			colorPanel.MouseMove += ColorPanel_MouseMove;
			imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
			imageList.TransparentColor = Color.Transparent;
			imageList.Images.SetKeyName(0, "color_no.png");
			base.AutoSize = true;
			base.AutoScaleMode = AutoScaleMode.None;
			base.MinimumSize = new Size(0, 25);
			base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			base.Controls.Add(colorPanel);
			base.Name = "ColorAdvancedSelector";
			base.Size = new Size(53, 25);
			ResumeLayout(performLayout: false);
		}
	}
}
