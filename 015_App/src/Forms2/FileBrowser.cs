using System;
using System.IO;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Forms2
{
	/// <summary>
	/// The settings form's file or folder field (field types 17, 56 and 170): an optional title, the path in a
	/// read-only box and a browse button that opens the dialog the mode asks for (a file to open, a file to
	/// save, a folder). A path chosen in the dialog replaces the field's path and raises PathChanged; a
	/// cancelled dialog changes nothing.
	/// </summary>
	public class FileBrowser : UserControl
	{
		private const int ButtonWidth = 24;
		private const int TitleWidth = 120;

		private readonly FileFolderSelectorType mode;
		private readonly AdvancedLabel titleLabel;
		private readonly AdvancedTextBox pathBox;
		private readonly AdvancedButton browseButton;

		public FileBrowser(string value, FileFolderSelectorType mode)
			: this(null, value, mode)
		{
		}

		public FileBrowser(string title, string value, FileFolderSelectorType mode)
		{
			this.mode = mode;
			Filter = string.Empty;
			DefaultFileName = string.Empty;
			pathBox = new AdvancedTextBox { ReadOnly = true, Dock = DockStyle.Fill, Text = value ?? string.Empty };
			browseButton = new AdvancedButton { Dock = DockStyle.Right, Width = ButtonWidth, Text = "..." };
			browseButton.Click += OnBrowseClick;
			Controls.Add(pathBox);
			Controls.Add(browseButton);
			if (!string.IsNullOrEmpty(title))
			{
				titleLabel = new AdvancedLabel { Dock = DockStyle.Left, Width = TitleWidth, Text = title };
				Controls.Add(titleLabel);
			}
			Height = pathBox.Height;
		}

		/// <summary>Raised when the path changed through the browse dialog.</summary>
		public event EventHandler PathChanged;

		/// <summary>The folder a dialog opens in while the field has no path of its own.</summary>
		public string InitialFolder { get; set; }

		/// <summary>The file types the file dialogs offer (an OpenFileDialog filter).</summary>
		public string Filter { get; set; }

		/// <summary>The file name a save dialog proposes.</summary>
		public string DefaultFileName { get; set; }

		public string Path
		{
			get { return pathBox.Text; }
			set { pathBox.Text = value ?? string.Empty; }
		}

		private string StartFolder()
		{
			string path = Path;
			if (!string.IsNullOrEmpty(path))
			{
				if (Directory.Exists(path))
				{
					return path;
				}
				string folder = System.IO.Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
				{
					return folder;
				}
			}
			return InitialFolder;
		}

		private void OnBrowseClick(object sender, EventArgs e)
		{
			string chosen = null;
			switch (mode)
			{
				case FileFolderSelectorType.FileOpen:
					using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = false, Filter = Filter, InitialDirectory = StartFolder() })
					{
						if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
						{
							chosen = dialog.FileName;
						}
					}
					break;
				case FileFolderSelectorType.FileSave:
					using (SaveFileDialog dialog = new SaveFileDialog { Filter = Filter, FileName = DefaultFileName, InitialDirectory = StartFolder() })
					{
						if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
						{
							chosen = dialog.FileName;
						}
					}
					break;
				case FileFolderSelectorType.Folder:
					using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = StartFolder() ?? string.Empty })
					{
						if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
						{
							chosen = dialog.SelectedPath;
						}
					}
					break;
			}
			if (chosen != null)
			{
				Path = chosen;
				PathChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
