/*
 * Modal dialog for editing one multiline comment. The constructor builds the controls, sets
 * translated captions, calls ThemeChanged and then loads the given text. OK copies the text box
 * into the stored comment before closing, while Cancel closes without copying. EditComment shows
 * the dialog; on OK it removes every ";" and "$" from the result, and otherwise it returns the
 * original text unchanged.
 */
using System;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Screens
{
	[Controls2.ScreenNameAttribute("InstrumentCommentScreen")]
	public class InstrumentCommentForm : AdvancedForm, ILocalizable
	{
		private string Comment
		{
			get
			{
				return this.commentValue;
			}
			set
			{
				this.commentValue = value;
			}
		}

		public InstrumentCommentForm() : this(string.Empty)
		{
		}

		public InstrumentCommentForm(string text) : base(false)
		{
			InitializeComponent();
			Localize();
			ThemeChanged();
			SetComment(text);
		}

		private void SetComment(string text)
		{
			this.Comment = text;
			this.CommentTextBox.Text = text;
			// Setting the start to the text length with zero length puts the caret after the last
			// character, so nothing is selected.
			this.CommentTextBox.SelectionStart = this.CommentTextBox.TextLength;
			this.CommentTextBox.SelectionLength = 0;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			// The text box is copied only on OK, so Cancel keeps the comment passed to SetComment.
			this.Comment = this.CommentTextBox.Text;
			base.Close();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		public static string EditComment(string currentComment)
		{
			InstrumentCommentForm form = new InstrumentCommentForm(currentComment);
			form.ShowDialog();
			if (form.DialogResult == DialogResult.OK)
			{
				string comment = form.Comment;
				string[] array = new string[]
				{
					";",
					"$"
				};
				// Each marker is removed wherever it appears; for example "a;b$c" becomes "abc".
				int i = 0;
				while (i < array.Length)
				{
					string oldValue = array[i];
					comment = comment.Replace(oldValue, string.Empty);
					i++;
				}
				return comment;
			}
			// Any result other than OK, such as closing the window, returns the input untouched.
			return currentComment;
		}

		public void Localize()
		{
			this.Text = Charting.Localization2.Translate("screen.InstrumentCommentScreen.ScreenTitle");
			this.OkButton2.Text = Charting.Localization2.Translate("screen.InstrumentCommentScreen.OkButtonText");
			this.CancelButton2.Text = Charting.Localization2.Translate("screen.InstrumentCommentScreen.CancelButtonText");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.MainPanel = new Panel();
			this.OkButton2 = new AdvancedButton();
			this.CancelButton2 = new AdvancedButton();
			this.OkButton2.BeginInit();
			this.CancelButton2.BeginInit();
			base.SuspendLayout();
			this.CommentTextBox = new AdvancedTextBox();
			this.CommentTextBox.Multiline = true;
			this.CommentTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.CommentTextBox.Dock = DockStyle.Fill;
			this.MainPanel.Location = new global::System.Drawing.Point(11, 29);
			this.MainPanel.Name = "mainPanel";
			this.MainPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.MainPanel.Size = new global::System.Drawing.Size(342, 155);
			this.MainPanel.TabIndex = 0;
			this.MainPanel.Controls.Add(this.CommentTextBox);
			this.OkButton2.AccessibleRole = AccessibleRole.PushButton;
			this.OkButton2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.OkButton2.Checked = false;
			this.OkButton2.Cursor = Cursors.Default;
			this.OkButton2.DialogResult = DialogResult.OK;
			this.OkButton2.Image = null;
			this.OkButton2.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
			this.OkButton2.Location = new global::System.Drawing.Point(150, 200);
			this.OkButton2.MinimumDropDownSize = new global::System.Drawing.Size(0, 0);
			this.OkButton2.Name = "okButton";
			this.OkButton2.Size = new global::System.Drawing.Size(98, 25);
			this.OkButton2.StandartContextMenuBehaviour = true;
			this.OkButton2.TabIndex = 1;
			this.OkButton2.TabStop = true;
			this.OkButton2.Style = AdvancedButtonStyle.Blue;
			this.OkButton2.Text = "OK";
			this.OkButton2.Click += OkButton_Click;
			this.CancelButton2.AccessibleRole = AccessibleRole.PushButton;
			this.CancelButton2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.CancelButton2.Checked = false;
			this.CancelButton2.Cursor = Cursors.Default;
			this.CancelButton2.DialogResult = DialogResult.Cancel;
			this.CancelButton2.Image = null;
			this.CancelButton2.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
			this.CancelButton2.Location = new global::System.Drawing.Point(255, 200);
			this.CancelButton2.MinimumDropDownSize = new global::System.Drawing.Size(0, 0);
			this.CancelButton2.Name = "cancel";
			this.CancelButton2.Size = new global::System.Drawing.Size(98, 25);
			this.CancelButton2.StandartContextMenuBehaviour = true;
			this.CancelButton2.TabIndex = 0;
			this.CancelButton2.TabStop = true;
			this.CancelButton2.Style = AdvancedButtonStyle.Standard;
			this.CancelButton2.Text = "Cancel";
			this.CancelButton2.Click += CancelButton_Click;
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
			base.ClientSize = new global::System.Drawing.Size(364, 235);
			base.Controls.Add(this.OkButton2);
			base.Controls.Add(this.CancelButton2);
			base.Controls.Add(this.MainPanel);
			base.MaximizeBox = false;
			this.MinimumSize = new global::System.Drawing.Size(350, 235);
			base.Name = "InstrumentCommentScreen";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Watchlist instrument comment";
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.OkButton2.EndInit();
			this.CancelButton2.EndInit();
			base.ResumeLayout(false);
		}

		private string commentValue = string.Empty;

		private Panel components;

		private Panel MainPanel;

		private AdvancedButton OkButton2;

		private AdvancedButton CancelButton2;

		private AdvancedTextBox CommentTextBox;
	}
}
