using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace TradingIdeas2
{
	/// <summary>
	/// A control with an attach button and a remove button for a named attachment.
	/// </summary>
	[Controls2.ScreenName("AnalystAttachmentControl")]
	public partial class AnalystAttachmentControl : UserControl, CellBase
	{
		public string Guid => instanceGuid;

		/// <summary>
		/// Constructor
		/// </summary>
		public AnalystAttachmentControl(int width, int height, int attachmentButtonWidth)
		{
			// Each instance gets its own id, which Guid exposes.
			instanceGuid = GuidFactory.NewGuid();

			InitializeComponent(height, width, attachmentButtonWidth);
		}

		/// <summary>
		/// OVERRIDE: Sets the back color of our inner components
		/// </summary>
		public override System.Drawing.Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				// The inner buttons exist only after the constructor runs, so setting BackColor
				// before that would fail.
				attachButton.BackColor = value;
				removeButton.BackColor = value;
			}
		}

		/// <summary>
		/// Sets the tooltip of the attachment button.
		/// </summary>
		public string AttachTooltip
		{
			set
			{
				attachButton.Tooltip = value;
			}
		}

		/// <summary>
		/// Sets the tooltip of the remove button.
		/// </summary>
		public string RemoveTooltip
		{
			set
			{
				removeButton.Tooltip = value;
			}
		}

		/// <summary>
		/// Sets the images of the attachment buttons
		/// </summary>
		public void SetAttachImages(Image attachDefaultImage, Image attachHoverImage, Image attachDisabledImage)
		{
			this.attachDefaultImage = attachDefaultImage;
			this.attachHoverImage = attachHoverImage;
			this.attachDisabledImage = attachDisabledImage;
			UpdateImages();
		}

		/// <summary>
		/// Sets the images of the remove button
		/// </summary>
		public void SetRemoveImages(Image removeDefaultImage, Image removeHoverImage, Image removeDisabledImage)
		{
			removeButton.ApplyImages(removeDefaultImage, removeHoverImage, removeDisabledImage, removeHoverImage, removeDefaultImage, null, false);
			UpdateImages();
		}

		private void UpdateImages()
		{
			// An empty or null name shows the disabled image as the attach button's normal image
			// and turns the remove button off.
			if(!string.IsNullOrEmpty(AttachmentName))
			{
				// The hover image is also passed as the pressed image and the default image as the
				// focus image; the remove button is set up the same way.
				attachButton.ApplyImages(attachDefaultImage, attachHoverImage, attachDisabledImage, attachHoverImage, attachDefaultImage, null, false);
				removeButton.Enabled = true;
			}
			else
			{
				attachButton.ApplyImages(attachDisabledImage, attachHoverImage, attachDisabledImage, attachHoverImage, attachDefaultImage, null, false);
				removeButton.Enabled = false;
			}
		}

		/// <summary>
		/// Gets/Sets the attachment name
		/// </summary>
		public string AttachmentName
		{
			set
			{
				attachmentName = value;
				UpdateImages();
			}
			get
			{
				return attachmentName;
			}
		}

		/// <summary>
		/// Triggers an event when the attach button has been clicked
		/// </summary>
		public event System.EventHandler AttachClicked
		{
			add
			{
				// Handlers go straight onto the inner button, so sender is that button, not this
				// control.
				attachButton.Click += value;
			}
			remove
			{
				attachButton.Click -= value;
			}
		}

		private void RemoveButton_Click(object sender, System.EventArgs e)
		{
			// Clearing the name goes through the setter, which shows the disabled image again.
			AttachmentName = null;
		}

		/// <summary>Releases unmanaged and - optionally - managed resources.</summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent(int height, int width, int attachmentButtonWidth)
		{
			components = new Container();
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = MaximumSize = new Size(width, height);

			attachButton = new AdvancedButton()
			{
				Bounds = new Rectangle(0, 0, attachmentButtonWidth, height),
			};
			Controls.Add(attachButton);

			removeButton = new AdvancedButton()
			{
				Bounds = new Rectangle(attachButton.Right + 1, 0, width - attachmentButtonWidth - 1, height),
			};
			removeButton.Click += RemoveButton_Click;

			Controls.Add(removeButton);
		}
	}
}
