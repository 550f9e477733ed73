using System.ComponentModel;
using System.Drawing;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace TradingIdeas2
{
	partial class AnalystAttachmentControl
	{
		private IContainer components;
		private string instanceGuid;

		// The attached file's path (empty: nothing attached).
		private string attachmentName;

		// The attach button's pictures, as SetAttachImages hands them over.
		private Image attachDefaultImage;
		private Image attachHoverImage;
		private Image attachDisabledImage;

		// The two buttons InitializeComponent makes: attach (or open) and remove.
		private AdvancedButton attachButton;
		private AdvancedButton removeButton;
	}
}
