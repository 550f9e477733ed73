/*
 * A label above a button. Clicking the button raises ChangeParamsRequested with this control as
 * sender, and SetLabelText replaces the label text. Each instance gets its own id from the guid
 * factory at construction.
 */
using System;
using System.ComponentModel;
using AppSettings;
using Theming;
using com.TalnoNor.Trading.controls.AdvancedStyle;

// The id source of the content controls (GuidFactory.CreateGuid).
using Tools = Infrastructure.GuidFactory;

namespace OrderEntry
{

	[ScreenNameAttribute("TextPlusButtonBox")]
	public class TextPlusButtonBoxControl:System.Windows.Forms.UserControl,
		App.Shared.IIdentifiedItem
	{
		public string Guid {
			get {return _guid;}
		}
		public TextPlusButtonBoxControl()
		{
            _guid = Tools.NewGuid();
            InitializeComponent();
		}
		public event EventHandler ChangeParamsRequested;
		/// <summary>
		/// Null or empty text is ignored, so the label keeps its previous text, which starts as "No
		/// Information".
		/// </summary>
		public void SetLabelText(string Text)
		{
			if (string.IsNullOrEmpty(Text))
				return;
			InfoLabel.Text = Text; 
		}
		/// <summary>
		/// Nothing is raised when no handler is attached.
		/// </summary>
		private void InfoButton_Click(object sender, EventArgs e)
		{
			if (ChangeParamsRequested != null)
				ChangeParamsRequested(this, e);
		}

		private void InfoLabel_Click(object sender, EventArgs e)
		{

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.InfoButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.InfoLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.SuspendLayout();
			// 
			// InfoButton
			// 
			this.InfoButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.InfoButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.InfoButton.Location = new System.Drawing.Point(4, 43);
			this.InfoButton.Name = "InfoButton";
			this.InfoButton.Size = new System.Drawing.Size(205, 21);
			this.InfoButton.SubItemsExpandWidth = 14;
			this.InfoButton.TabIndex = 0;
			this.InfoButton.Text = "<NONE>";
			this.InfoButton.Click += new System.EventHandler(this.InfoButton_Click);
			// 
			// InfoLabel
			// 
			this.InfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.InfoLabel.Location = new System.Drawing.Point(4, 0);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(205, 39);
			this.InfoLabel.TabIndex = 1;
			this.InfoLabel.Text = "No Information";
			this.InfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.InfoLabel.Click += new System.EventHandler(this.InfoLabel_Click);
			// 
			// TextPlusButtonBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.InfoButton);
			this.Name = "TextPlusButtonBox";
			this.Size = new System.Drawing.Size(212, 67);
			this.ResumeLayout(false);
		}

		private string _guid;
		private System.ComponentModel.IContainer components = null;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton InfoButton;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel InfoLabel;
	}
}
