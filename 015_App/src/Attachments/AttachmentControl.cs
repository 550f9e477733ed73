/*
 * A Windows Forms cell that shows an attachment as a title label, a picture button and an
 * extension label, laid out left to right. Setting AttachmentPath fills in the extension text and
 * enables or disables all three parts together. LayoutControls sets their sizes. Hovering the
 * picture or the extension swaps the extension colour and the button image between the pairs
 * stored by SetForeColors and SetImages, and a click on any part reaches ButtonActivated
 * subscribers.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.IO;
using Controls2;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Attachments {
	[ScreenName("AttachmentControl")]
	public partial class AttachmentControl : UserControl, CellBase {
		public string Guid {
			get {
				return guid;
			}
		}

		public AttachmentControl() {
			// The identifier is set at construction, so each instance keeps one value for its
			// lifetime.
			guid = GuidFactory.NewGuid();
			InitializeComponent();
		}

		/// <summary>
		/// Subscriptions go to all three child Click events, so a handler runs for a click on any
		/// part, and removing it needs the same delegate instance.
		/// </summary>
		public event EventHandler ButtonActivated {
			add {
				titleLabel.Click += value;
				pictureButton.Click += value;
				extensionLabel.Click += value;
			}

			remove {
				titleLabel.Click -= value;
				pictureButton.Click -= value;
				extensionLabel.Click -= value;
			}
		}

		public override string Text {
			get {
				return titleLabel.Text;
			}
			set {
				titleLabel.Text = value;
			}
		}

		public Color TitleForeColor {
			get {
				return titleLabel.CustomForeColor;
			}
			set {
				titleLabel.CustomForeColor = value;
			}
		}

		/// <summary>
		/// This only stores the colours. They take effect at the next mouse enter or leave, not at
		/// once.
		/// </summary>
		public void SetForeColors(Color def, Color hovered) {
			defaultColor = def;
			hoveredColor = hovered;
		}

		/// <summary>
		/// This handler is wired only to the picture button and the extension label, so hovering
		/// the title changes nothing. The same image is passed for every button state, so the look
		/// stays fixed until the mouse leaves.
		/// </summary>
		private void HandleMouseEnter(object sender, EventArgs e) {
			extensionLabel.CustomForeColor = hoveredColor;
			if (hoveredImage != null) {
				pictureButton.ApplyImages(hoveredImage, hoveredImage, hoveredImage, hoveredImage, hoveredImage, null, false);
			}
		}

		private void HandleMouseLeave(object sender, EventArgs e) {
			extensionLabel.CustomForeColor = defaultColor;
			if (defaultImage != null) {
				pictureButton.ApplyImages(defaultImage, defaultImage, defaultImage, defaultImage, defaultImage, null, false);
			}
		}

		public Color ExtensionForeColor {
			get {
				return extensionLabel.CustomForeColor;
			}
			set {
				extensionLabel.CustomForeColor = value;
			}
		}

		public override Color BackColor {
			get {
				return base.BackColor;
			}
			set {
				base.BackColor = value;
				titleLabel.BackColor = value;
				pictureButton.BackColor = value;
				extensionLabel.BackColor = value;
			}
		}

		public override Font Font {
			get {
				return titleLabel.Font;
			}
			set {
				base.Font = value;
				titleLabel.Font = value;
				extensionLabel.Font = value;
			}
		}

		public string AttachmentPath {
			get {
				return attachmentPath;
			}
			set {
				attachmentPath = value;
				// For example, Report.PDF gives ".pdf". A path without an extension gives empty
				// text but stays enabled, while a null or empty path disables all three parts.
				extensionLabel.Text = (Path.GetExtension(AttachmentPath) ?? string.Empty).ToLower();
				AdvancedButton advancedButton = pictureButton;
				bool enabled;
				titleLabel.Enabled = (enabled = extensionLabel.Enabled = !string.IsNullOrEmpty(AttachmentPath));
				advancedButton.Enabled = enabled;
			}
		}

		public void LayoutControls(int titleWidth, int pictureWidth, int width, int height) {
			Size size = new Size(width, height);
			ClientSize = size;
			MaximumSize = size;
			titleLabel.Size = new Size(titleWidth, height);
			size = new Size(pictureWidth, height);
			pictureButton.ClientSize = size;
			pictureButton.MaximumSize = size;
			pictureButton.Location = new Point(titleLabel.Right, 0);
			// The extension label takes the remaining width: a width of 200 with title 120 and
			// picture 24 leaves it 56 pixels, placed at the picture's right edge.
			size = new Size(width - titleWidth - pictureWidth, height);
			extensionLabel.ClientSize = size;
			extensionLabel.MaximumSize = size;
			extensionLabel.Location = new Point(pictureButton.Right, 0);
		}

		public void SetImages(Image def, Image hovered) {
			defaultImage = def;
			hoveredImage = hovered;
			// The default image shows at once, and the hovered one waits for the first mouse
			// enter.
			pictureButton.ApplyImages(def, def, def, def, def, null, false);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			components = new global::System.ComponentModel.Container();
			base.AutoScaleMode = AutoScaleMode.Font;
			titleLabel = new AdvancedLabel();
			pictureButton = new AdvancedButton();
			extensionLabel = new AdvancedLabel();
			pictureButton.MouseEnter += HandleMouseEnter;
			extensionLabel.MouseEnter += HandleMouseEnter;
			pictureButton.MouseLeave += HandleMouseLeave;
			extensionLabel.MouseLeave += HandleMouseLeave;
			Controls.Add(titleLabel);
			Controls.Add(pictureButton);
			Controls.Add(extensionLabel);
		}
	}
}
