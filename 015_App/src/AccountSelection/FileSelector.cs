/*
 * Lets the user pick a file to open, a file to save or a folder, using an optional enabling check
 * box, a read-only path box and a browse button. The chosen path is kept in the control's Text and
 * exposed as FilePath, whose setter raises ValueChanged on every assignment. FilePathChanged
 * subscribes to that delegate with an atomic retry loop. The browse button chooses its dialog by
 * selectorType, and the check box enables the path controls or clears the path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using ITheme = Resources.IThemeable;
using ILocalize = Charting.ILocalizable;
namespace AccountSelection
{
	[Controls2.ScreenName("FileSelector")]
	public partial class FileSelector : UserControl, ITheme, ILocalize, CellBase
	{
		#region Globals
		public string Guid
		{
			get { return guid; }
		}

		public string FilePath
		{
			// FilePath is the control's Text, not the text box, so it can be null while the text
			// box still shows the last path (see FilePathCheckBox_Click).
			get { return Text; }
			set
			{
				Text = value;
	
				// Raised even when the value is unchanged, with null event args.
				if (ValueChanged != null)
					ValueChanged(this, null);
			}
		}
		#endregion

		#region Main
		public event EventHandler FilePathChanged
		{
			add
			{
				// Stores the combined delegate only if no other thread changed the field since it
				// was read; otherwise retries.
				var comparand = this.ValueChanged;
				for (var oldComparand = comparand; ; oldComparand = comparand)
				{
					var target = (EventHandler)Delegate.Combine(oldComparand, value);
					if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ValueChanged, target, oldComparand) == (object)oldComparand)
						break;
					comparand = this.ValueChanged;
				}
			}
			remove
			{
				var comparand = this.ValueChanged;
				for (var oldComparand = comparand; ; oldComparand = comparand)
				{
					var source = (EventHandler)Delegate.Remove(oldComparand, value);
					if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ValueChanged, source, oldComparand) == (object)oldComparand)
						break;
					comparand = this.ValueChanged;
				}
			}
		}

		public FileSelector(string value, bool useCheckBox = true)
		{
			guid = GuidFactory.NewGuid();
			InitializeComponent();
			defaultFileName = string.Empty;
			// A null or empty starting path leaves the box unchecked and the path controls
			// disabled.
			filePathCheckBox.Checked = !string.IsNullOrEmpty(value);
			// The text box is read-only, so after this it changes only when a dialog returns OK.
			fileNameTextBox.Text = value;
			Text = value;
			if (!useCheckBox)
			{
				filePathCheckBox.Checked = true;
				filePathCheckBox.Visible = false;
				// Without the check box, the text box moves to x = 0 and the button shifts left by
				// the same offset, e.g. 378 - 202 = 176.
				var lx = fileNameTextBox.Location.X;
				fileNameTextBox.Location = new System.Drawing.Point(0, fileNameTextBox.Location.Y);
				openDialogButton.Location = new System.Drawing.Point(openDialogButton.Location.X - lx, openDialogButton.Location.Y);
			}
			openDialogButton.Enabled = filePathCheckBox.Checked;
			fileNameTextBox.Enabled = filePathCheckBox.Checked;
			this.Height = 20;
			ThemeChanged();
			// Localize overwrites the check box label, so the name overload below sets its text
			// after this runs.
			Localize();
		}

		public FileSelector(string name, string value, bool useCheckBox = true)
			: this(value, useCheckBox)
		{
			filePathCheckBox.Text = name;
		}
		#endregion

		#region ITheme & ILocalize

		public void ThemeChanged()
		{
			this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			openDialogButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.16x16_icon_browse.png", false);
		}

		public void Localize()
		{
			filePathCheckBox.Text = Charting.Localization2.Translate("UserControl.FileSelector.chFilePath");
		}

		#endregion

		#region EventHandlers

		void OpenDialogButton_Click(object sender, EventArgs e)
		{
			switch (selectorType)
			{
				case FileFolderSelectorType.FileOpen:
					OpenFileDialog openFileDialog1 = new OpenFileDialog();
					openFileDialog1.Multiselect = false;
					openFileDialog1.Filter = fileFilter;
					// The open dialog starts in the current path as a directory. The save dialog
					// instead starts with defaultFileName, which the constructor sets empty.
					openFileDialog1.InitialDirectory = FilePath;
					if (openFileDialog1.ShowDialog() == DialogResult.OK)
					{
						// Only OK changes anything. FilePath raises ValueChanged before the text
						// box is updated.
						FilePath = openFileDialog1.FileName;
						fileNameTextBox.Text = FilePath;
					}
					openFileDialog1.Dispose();
					break;
				case FileFolderSelectorType.FileSave:
					SaveFileDialog saveFileDialog1 = new SaveFileDialog();
					saveFileDialog1.Filter = fileFilter;
					saveFileDialog1.FileName = defaultFileName;
					if (saveFileDialog1.ShowDialog() == DialogResult.OK)
					{
						FilePath = saveFileDialog1.FileName;
						fileNameTextBox.Text = FilePath;
					}
					saveFileDialog1.Dispose();
					break;
				case FileFolderSelectorType.Folder:
					FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
					folderBrowserDialog.SelectedPath = FilePath;
					if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						FilePath = folderBrowserDialog.SelectedPath;
						fileNameTextBox.Text = FilePath;
					}
					folderBrowserDialog.Dispose();
					break;
			}
		}

		void FilePathCheckBox_Click(object sender, EventArgs e)
		{
			openDialogButton.Enabled = filePathCheckBox.Checked;
			fileNameTextBox.Enabled = filePathCheckBox.Checked;
			// Unchecking clears FilePath to null but keeps the text box contents, so checking
			// again restores the previous path.
			FilePath = filePathCheckBox.Checked ? fileNameTextBox.Text : null;
		}

		#endregion

		#region IDisposable Members

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.openDialogButton = new AdvancedButton();
			this.filePathCheckBox = new AdvancedCheckBox();
			this.fileNameTextBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
			this.SuspendLayout();

			// butOpenDialog
			this.openDialogButton.Location = new System.Drawing.Point(378, 0);
			this.openDialogButton.Size = new System.Drawing.Size(24, 20);
			this.openDialogButton.Name = "butOpenDialog";
			this.openDialogButton.TabIndex = 2;
			this.openDialogButton.Click += new System.EventHandler(this.OpenDialogButton_Click);

			// chFilePath
			this.filePathCheckBox.Location = new System.Drawing.Point(0, 0);
			this.filePathCheckBox.Size = new System.Drawing.Size(200, 18);
			this.filePathCheckBox.Name = "chFilePath";
			this.filePathCheckBox.TabIndex = 0;
			this.filePathCheckBox.Click += new System.EventHandler(this.FilePathCheckBox_Click);

			// tbFileName
			this.fileNameTextBox.Location = new System.Drawing.Point(202, 0);
			this.fileNameTextBox.Size = new System.Drawing.Size(172, 20);
			this.fileNameTextBox.Name = "tbFileName";
			this.fileNameTextBox.TabIndex = 1;
			this.fileNameTextBox.ReadOnly = true;

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSize = true;
			this.Controls.Add(this.openDialogButton);
			this.Controls.Add(this.filePathCheckBox);
			this.Controls.Add(this.fileNameTextBox);
			this.Name = "FileSelector";
			this.DoubleBuffered = true;
			this.AutoSize = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
