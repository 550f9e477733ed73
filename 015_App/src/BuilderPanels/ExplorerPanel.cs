/*
 * Shows the working directory, and the library directory when it exists, as a tree of folders and
 * files, and lets the user open, rename, cut, copy, paste and delete those items on disk. Each
 * rebuild runs on a pool thread in PopulateWorker, which walks the folders through
 * BuildDirectoryNode. The finished root nodes are then handed to ApplyPopulatedTree on the UI
 * thread, which swaps them in and reselects the path that was selected before. Expanded folders
 * are kept by full path in a shared set that every build reads and every collapse change updates.
 * Rebuilds come from refresh, expand or collapse, paste, a new working directory and the
 * RecalculateTotal counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using App.Panels;
using App.Trees;
using Builder;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
	using CheckType = Builder.BuilderManager.CheckType;
	[ScreenName("ExplorerPanel")]
	public partial class ExplorerPanel : ApplicationPanelBase, IXmlSettingsProvider
	{
		private partial class ClipboardState
		{
			/// <summary>
			/// Holds what a cut or copy picked up: the node's Tag (a FileInfo for a file, the path
			/// string for a folder), whether paste keeps the source, and the node to drop from the
			/// tree after a move.
			/// </summary>
			internal ClipboardState(object tag, bool isCopy, FunctionNode source)
			{
				Item = tag;
				IsCopy = isCopy;
				SourceNode = source;
			}
		}

		/// <summary>
		/// Must run before anything touches treeView, the menu items or expandedStates. The
		/// constructor calls it first, and destroy unhooks the tree handlers that are attached
		/// here.
		/// </summary>
		protected void BuildLayout()
		{
			InitializeComponent();
			treeView = new QuickTree2();
			treeView.Dock = DockStyle.Fill;
			treeView.BackColor = SystemColors.Window;
			// (The written tree also drew its connecting lines, ShowLines = true; the program's
			// QuickTree2 has no lines to switch on.)
			treeView.AllowDrop = false;
			treeView.KeyDown += OnTreeKeyDown;
			treeView.MouseMove += OnTreeMouseMove;
			treeView.NodeDoubleClicked += OnNodeDoubleClicked;
			treeView.NodeCollapseChanged += OnNodeCollapseChanged;
			treeView.RenameNode += OnNodeRenamed;
			treeView.SelectionChangedEvent += OnSelectionChanged;
			// Expand state is remembered per full path in a shared set, so it outlives rebuilds
			// and other panels. The written tree kept it itself (ExpandMemory = FullPath,
			// ExpandedStates); the program's QuickTree2 does not take an outside set, so the panel
			// holds the set and records each change in OnNodeCollapseChanged (an expanded folder
			// is stored as true, a collapsed one removed: the tree's ExpandedOnly rule).
			expandedStates = Charting.AppContext.Instance.ExplorerExpandedFolders;
			base.Controls.Add(treeView);
			SetSizeLimited(340, 440);
			PositionOnOwner();
			// A file gets its own node only if its lowercased extension is a key here. Any other
			// file is shown only when it is a numbered backup.
			extensions = new Dictionary<string, bool>();
			extensions[".cs"] = true;
			// The two separators split the clipboard actions, the delete and rename actions, and
			// the shell and refresh actions.
			PopupMenu.Items.AddRange(new ToolStripItem[9]
			{
				cutMenuItem, copyMenuItem, pasteMenuItem, separator2, deleteMenuItem, renameMenuItem, separator3, openInExplorerMenuItem,
				refreshMenuItem
			});
			addBottomMenu();
			PanelIcon = Localizer.GetIcon("resources.Builder.Panels.projectExplorerPanel.ico");
			InactiveImage = Localizer.GetImage("resources.Builder.Panels.projectExplorerPanel.ico");
			ActiveImage = Localizer.GetImage("resources.Builder.Panels.Inverse.projectExplorerPanel.png");
			Localize();
			HelpTopic = "explorerPanel.helpIndex";
		}

		/// <summary>
		/// lastSelectedNode and lastSelectedPath are static, so the cached selection is shared by
		/// every instance of the panel. The background build reads the path so it can reselect the
		/// same item after the swap.
		/// </summary>
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			lastSelectedNode = treeView.SelectedNode;
			lastSelectedPath = ((lastSelectedNode != null) ? lastSelectedNode.FullPath : string.Empty);
		}

		public override void ThemeChanged()
		{
			// Icons are reloaded for the new theme. Nodes that are already built keep their old
			// images until the next build.
			documentImage = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_file_document.png", false);
			textImage = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_file_text.png", false);
			settingsImage = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_file_settings.png", false);
			scriptImage = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_file_script.png", false);
			base.ThemeChanged();
			if (treeView != null)
			{
				treeView.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
				treeView.ThemeChanged();
				// Setting the counter past 15 makes the next RecalculateTotal call rebuild the
				// tree with the new images.
				refreshCounter = 16;
			}
		}

		public override string PanelHeader => Charting.Localization2.Translate("builder.ribbon.enviroment.projectExplorer");

		public override void preparePopup()
		{
			// Clears any hover tooltip so it does not cover the popup menu.
			ToolTipService.Instance().SetToolTip(treeView, string.Empty, false, false);
			// Every edit action needs a selected node that carries a Tag. Paste also needs
			// something on the panel's own clipboard.
			cutMenuItem.Enabled = treeView.SelectedNode != null && treeView.SelectedNode.Tag != null;
			copyMenuItem.Enabled = treeView.SelectedNode != null && treeView.SelectedNode.Tag != null;
			pasteMenuItem.Enabled = treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && clipboard != null;
			deleteMenuItem.Enabled = treeView.SelectedNode != null && treeView.SelectedNode.Tag != null;
			renameMenuItem.Enabled = treeView.SelectedNode != null && treeView.SelectedNode.Tag != null;
			base.preparePopup();
		}

		/// <summary>
		/// The node text of a file has no extension, so the file's current extension is added back.
		/// For example, renaming node "Alpha" of C:\S\Alpha.cs to "Beta" moves the file to
		/// C:\S\Beta.cs.
		/// </summary>
		private void OnNodeRenamed(FunctionNode node, string newtext)
		{
			if (string.IsNullOrEmpty(newtext))
			{
				return;
			}
			try
			{
				if (node.Tag is FileInfo fileInfo && newtext != fileInfo.Name)
				{
					string newFileName = fileInfo.DirectoryName + "\\" + newtext + fileInfo.Extension;
					fileInfo.MoveTo(newFileName);
					node.Text = newtext;
					node.FullPath = fileInfo.FullName;
				}
				else
				{
					// Folder nodes built by BuildDirectoryNode carry their path as a string Tag,
					// so that string is turned into a DirectoryInfo here.
					DirectoryInfo directoryInfo = node.Tag as DirectoryInfo;
					if (directoryInfo == null && node.Tag is string && Directory.Exists(node.Tag.ToString()))
					{
						directoryInfo = new DirectoryInfo(node.Tag.ToString());
					}
					if (directoryInfo != null && newtext != directoryInfo.Name)
					{
						directoryInfo.MoveTo(directoryInfo.Parent.FullName + "\\" + newtext);
						node.Text = newtext;
						node.FullPath = directoryInfo.FullName;
					}
				}
				// Updates the cached selection path to the new full path, so the next rebuild
				// reselects the renamed item.
				OnSelectionChanged(treeView, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				// An error box is shown unless a tree swap is in progress.
				if (!isPopulating)
				{
					AdvancedMessageBox.ShowWithFocus(ex.Message, global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
				}
			}
		}

		private void OnNodeCollapseChanged(object sender, NodeEventArgs ev)
		{
			FunctionNode node = ev != null ? ev.Node : null;
			if (node != null && !string.IsNullOrEmpty(node.FullPath) && expandedStates != null)
			{
				if (!node.Collapsed)
					expandedStates[node.FullPath] = true;
				else
					expandedStates.Remove(node.FullPath);
			}
			// The rebuild takes the folder images and nested expand states from the set that was
			// just updated.
			populate();
		}

		/// <summary>
		/// The backup-name set belongs to the tree contents, so it is cleared along with the nodes.
		/// </summary>
		private void ClearTree()
		{
			treeView.Nodes.Clear();
			addedBackupNames.Clear();
		}

		public override void populate()
		{
			// Returns at once. The tree changes later, when the worker's result reaches the UI
			// thread.
			StartPopulateAsync();
		}

		public void StartPopulateAsync()
		{
			try
			{
				// A build that is still running is aborted before the new one starts. Any failure
				// of the abort is ignored.
				if (populateThread != null)
				{
					populateThread.Abort();
					populateThread = null;
				}
			}
			catch
			{
			}
			populateThread = ThreadPool2.StartThread(PopulateWorker, null);
		}

		public void PopulateWorker(object obj)
		{
			try
			{
				// Read before the walk starts, so the selection at this moment is the one
				// restored.
				string text = lastSelectedPath;
				addedBackupNames.Clear();
				FunctionNode item = BuildDirectoryNode(WorkingDirectory);
				// TryGetValue sets value to false when the path is missing. A root folder that is
				// not in the set therefore starts collapsed, whatever the initial true.
				bool value = true;
				expandedStates.TryGetValue(WorkingDirectory, out value);
				item.Collapsed = !value;
				SetFolderImage(item, value);
				FunctionNode item2 = null;
				// The library root is added as a second top-level node, and only when that
				// directory exists.
				if (Directory.Exists(ProjectPaths.GetLibraryDirectory()))
				{
					value = true;
					item2 = BuildDirectoryNode(ProjectPaths.GetLibraryDirectory());
					expandedStates.TryGetValue(ProjectPaths.GetLibraryDirectory(), out value);
					item2.Collapsed = !value;
					SetFolderImage(item2, value);
				}
				List<FunctionNode> list = new List<FunctionNode>();
				list.Add(item);
				if (item2 != null)
				{
					list.Add(item2);
				}
				// Cleared here so a later StartPopulateAsync does not try to abort a thread that
				// has already finished.
				populateThread = null;
				// ApplyPopulatedTree unpacks this array in the same order: the root list first,
				// then the path to reselect.
				object parameter = new object[2] { list, text };
				// Marshalled to the UI thread so the tree swap and reselection run there.
				BeginInvoke(new Action<object>(ApplyPopulatedTree), parameter);
			}
			catch
			{
			}
		}

		public void ApplyPopulatedTree(object obj)
		{
			// While this flag is set, OnNodeRenamed shows no error boxes.
			isPopulating = true;
			object[] array = obj as object[];
			try
			{
				List<FunctionNode> list = (List<FunctionNode>)array[0];
				string reselectNode = (string)array[1];
				treeView.IsDrawingSuspended = true;
				treeView.Nodes.Clear();
				treeView.Nodes.AddRange(list.ToArray());
				// Reselects the cached path before drawing resumes, so the swap and the restored
				// selection appear together.
				SelectNodeByPath(reselectNode);
				treeView.IsDrawingSuspended = false;
			}
			catch
			{
			}
			isPopulating = false;
		}

		/// <summary>
		/// Tag, Key and FullPath of a folder node are all its path string. If a folder cannot be
		/// read, its listing stays null and the node simply has no children, so the build does not
		/// fail.
		/// </summary>
		private FunctionNode BuildDirectoryNode(string directory, bool oneLevel = false)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(directory);
			FunctionNode directoryNode = new FunctionNode(directoryInfo.Name);
			directoryNode.Tag = directory;
			directoryNode.FullPath = directory;
			directoryNode.Key = directory;
			DirectoryInfo[] array = null;
			FileInfo[] array2 = null;
			try
			{
				array = directoryInfo.GetDirectories();
			}
			catch
			{
			}
			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					string fullName = array[i].FullName;
					bool expanded = false;
					// A subfolder missing from the set counts as collapsed.
					expandedStates.TryGetValue(fullName, out expanded);
					FunctionNode item;
					if (expanded && !oneLevel)
					{
						item = BuildDirectoryNode(fullName);
						item.Collapsed = !expanded;
					}
					else
					{
						item = BuildDirectoryNode(fullName, oneLevel: true);
						item.Collapsed = !expanded;
					}
					item.Image = (expanded ? folderOpenImage : folderClosedImage);
					directoryNode.Children.Add(item);
				}
			}
			try
			{
				array2 = directoryInfo.GetFiles();
			}
			catch
			{
			}
			if (array2 != null)
			{
				for (int j = 0; j < array2.Length; j++)
				{
					// The extension is lowercased first, so ".CS" matches the ".cs" key.
					if (extensions.ContainsKey(array2[j].Extension.ToLower()))
					{
						// The display name drops the extension, while FullPath and Key keep the
						// whole path.
						FunctionNode item2 = new FunctionNode(Path.GetFileNameWithoutExtension(array2[j].Name));
						item2.FullPath = array2[j].FullName;
						item2.Key = array2[j].FullName;
						item2.Tag = array2[j];
						SetFileImage(ref item2, array2[j].Extension.ToLower());
						directoryNode.Children.Add(item2);
					}
					else if (IsBackupFile(array2[j], directory))
					{
						// The key drops only the numeric suffix, so "Strategy.cs.3" and
						// "Strategy.cs.4" both show as one "Strategy.cs" node, tagged with
						// whichever file the listing gives first.
						string key = Path.GetFileNameWithoutExtension(array2[j].Name);
						// addedBackupNames lives across the whole build and is reset at the start
						// of each build, so a backup name is added once per build.
						if (!addedBackupNames.ContainsKey(key))
						{
							FunctionNode item3 = new FunctionNode(key);
							item3.FullPath = array2[j].FullName;
							item3.Key = array2[j].FullName;
							item3.Tag = array2[j];
							// A numeric extension matches no case in SetFileImage, so backups get
							// the document image.
							SetFileImage(ref item3, array2[j].Extension);
							directoryNode.Children.Add(item3);
							addedBackupNames[key] = true;
						}
					}
				}
			}
			return directoryNode;
		}

		/// <summary>
		/// True only for files in the configured backup directory whose extension after the dot
		/// parses as an int. For example, "a.cs.12" qualifies and "a.cs.bak" does not. The
		/// directory is compared as an exact string.
		/// </summary>
		private bool IsBackupFile(FileInfo fInfo, string directoryName)
		{
			if (directoryName == BuilderManager.Instance.BuilderSettings.BackupDirectory)
			{
				if (int.TryParse(fInfo.Extension.TrimStart('.'), out var _))
				{
					return true;
				}
				return false;
			}
			return false;
		}

		private void OpenSelectedNode()
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			// Only file nodes open here. Folder nodes and nodes without a Tag are ignored.
			if (selectedNode == null || selectedNode.Tag == null || !(selectedNode.Tag is FileInfo))
			{
				return;
			}
			FileInfo fileInfo = selectedNode.Tag as FileInfo;
			// A backup is passed to the builder by file name only. Any other file is opened by
			// full path in the tab strip.
			if (IsBackupFile(fileInfo, fileInfo.DirectoryName))
			{
				BuilderManager.Instance.OnFileOpened(fileInfo.Name);
			}
			else
			{
				BuilderManager.OpenFiles(new string[1] { fileInfo.FullName }, Charting.AppContext.Instance.TabStrip, CheckType.None);
			}
		}

		private void OnNodeDoubleClicked(object sender, NodeEventArgs e)
		{
			// Double-click opens nothing while the builder's runner is running.
			if (!BuilderManager.Instance.Runner.IsRunning)
			{
				OpenSelectedNode();
			}
		}

		private void SetFolderImage(FunctionNode node, bool expanded)
		{
			node.Image = (expanded ? folderOpenImage : folderClosedImage);
		}

		private void SetFileImage(ref FunctionNode node, string type)
		{
			string text = type;
			if (text == null)
			{
				return;
			}
			text = text.ToLower();
			switch (text)
			{
			// Unlisted extensions, .cs among them, get the document image.
			default:
				node.Image = documentImage;
				break;
			case ".txt":
				node.Image = textImage;
				break;
			case ".ini":
			case ".xml":
			case ".log":
				node.Image = settingsImage;
				break;
			case ".els":
			case ".script":
				node.Image = scriptImage;
				break;
			}
		}

		/// <summary>
		/// Static, so every panel shares one working directory. The constructor fills it when it is
		/// empty, and the dialog and callBack replace it.
		/// </summary>
		public static string WorkingDirectory
		{
			get
			{
				return workingDirectory;
			}
			set
			{
				workingDirectory = value;
			}
		}

		private void ChooseWorkingDirectory()
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.ShowNewFolderButton = true;
			folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
			folderBrowserDialog.SelectedPath = workingDirectory;
			// The tree is rebuilt only when the user confirms a folder. Cancel keeps the current
			// directory.
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				workingDirectory = folderBrowserDialog.SelectedPath;
				populate();
			}
			else
			{
				folderBrowserDialog.Dispose();
			}
		}

		private void OnTreeKeyDown(object sender, KeyEventArgs e)
		{
			// The shortcuts below act only when a node is selected.
			if (treeView.SelectedNode != null)
			{
				if (e.KeyCode == Keys.Return)
				{
					OpenSelectedNode();
				}
				// Ctrl+C and Ctrl+Insert copy.
				if (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert)
				{
					if (e.Control)
					{
						OnCopyClick(sender, e);
					}
				}
				// Ctrl+V and Shift+Insert paste.
				if ((e.KeyCode == Keys.V && e.Control) || (e.KeyCode == Keys.Insert && e.Shift))
				{
					OnPasteClick(sender, e);
				}
				// Ctrl+X and Shift+Delete cut.
				if ((e.KeyCode == Keys.X && e.Control) || (e.KeyCode == Keys.Delete && e.Shift))
				{
					OnCutClick(sender, e);
				}
				// Plain Delete deletes after the confirmation in OnDeleteClick. Shift+Delete is
				// left to the cut branch above.
				if (e.KeyCode == Keys.Delete && !e.Shift)
				{
					OnDeleteClick(sender, e);
				}
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				// Saves the working directory as a hidden property, which callBack reads back.
				properties.Add(new PropertyItem("WorkingDirectory", workingDirectory, 3, "property.hidden"));
				return properties;
			}
			set
			{
				base.Properties = value;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			PropertyItem propertyItem = PropertyItem.Find(properties, "WorkingDirectory");
			if (propertyItem != null)
			{
				string text = propertyItem.Value.ToString();
				// A path that no longer exists is ignored, but the refresh below is still
				// scheduled.
				if (Directory.Exists(text))
				{
					workingDirectory = text;
				}
				refreshCounter = 16;
			}
		}

		public override void destroy()
		{
			// Aborts any running build and unhooks the handlers attached in BuildLayout and
			// InitializeComponent before the base teardown.
			if (populateThread != null)
			{
				populateThread.Abort();
				populateThread = null;
			}
			if (treeView != null)
			{
				treeView.KeyDown -= OnTreeKeyDown;
				treeView.MouseMove -= OnTreeMouseMove;
				treeView.NodeDoubleClicked -= OnNodeDoubleClicked;
				treeView.NodeCollapseChanged -= OnNodeCollapseChanged;
				treeView.SelectionChangedEvent -= OnSelectionChanged;
			}
			changeWorkingDirMenuItem.Click -= OnChangeWorkingDirClick;
			openMenuItem.Click -= OnOpenClick;
			cutMenuItem.Click -= OnCutClick;
			copyMenuItem.Click -= OnCopyClick;
			pasteMenuItem.Click -= OnPasteClick;
			deleteMenuItem.Click -= OnDeleteClick;
			renameMenuItem.Click -= OnRenameClick;
			openInExplorerMenuItem.Click -= OnOpenInExplorerClick;
			refreshMenuItem.Click -= OnRefreshClick;
			base.destroy();
		}

		public override string ToString()
		{
			// A fixed identifier for this panel type.
			return "BUILDEREXPLORERPANEL";
		}

		private void OnTreeMouseMove(object sender, MouseEventArgs e)
		{
			// The tooltip shows the hovered node's Tag: the path string for a folder, or the
			// FileInfo's text for a file.
			FunctionNode hitNode = treeView.HitTest(e.X, e.Y, false).Node;
			string text = ((hitNode != null && hitNode.Tag != null) ? hitNode.Tag.ToString() : null);
			// The tooltip is set only when its text changes, so moving within one node does not
			// reset it on each event.
			if (text != lastToolTipText)
			{
				ToolTipService.Instance().SetToolTip(treeView, text, false, false);
				lastToolTipText = text;
			}
		}

		private void OnChangeWorkingDirClick(object sender, EventArgs e)
		{
			ChooseWorkingDirectory();
		}

		private void OnOpenClick(object sender, EventArgs e)
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			if (selectedNode != null)
			{
				// A node with children toggles between expanded and collapsed. A leaf is opened.
				if (selectedNode.Children.Count > 0)
				{
					if (!selectedNode.Collapsed)
					{
						treeView.SetCollapsedState(selectedNode, true, false, true);
					}
					else
					{
						treeView.SetCollapsedState(selectedNode, false, false, true);
					}
				}
				else
				{
					OpenSelectedNode();
				}
			}
		}

		/// <summary>
		/// Does nothing when the target exists and overwrite is false, and the source then stays.
		/// Otherwise it creates the target folder if needed and copies the file. When isCopy is
		/// false it deletes the source after the copy, which makes the copy a move.
		/// </summary>
		private void CopyFile(FileInfo fi, string newFileName, bool overwrite, bool isCopy)
		{
			if (!File.Exists(newFileName) || overwrite)
			{
				string directoryName = Path.GetDirectoryName(newFileName);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				fi.CopyTo(newFileName, overwrite: true);
				if (!isCopy)
				{
					fi.Delete();
				}
			}
		}

		/// <summary>
		/// Cut only records the item. Nothing changes on disk until paste.
		/// </summary>
		private void OnCutClick(object sender, EventArgs e)
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			if (selectedNode == null)
			{
				clipboard = null;
			}
			else
			{
				clipboard = new ClipboardState(selectedNode.Tag, isCopy: false, selectedNode);
			}
		}

		/// <summary>
		/// The clipboard is a field of the panel, not the system clipboard. With no selection it is
		/// emptied.
		/// </summary>
		private void OnCopyClick(object sender, EventArgs e)
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			if (selectedNode == null)
			{
				clipboard = null;
			}
			else
			{
				clipboard = new ClipboardState(selectedNode.Tag, isCopy: true, selectedNode);
			}
		}

		private void OnPasteClick(object sender, EventArgs e)
		{
			try
			{
				FunctionNode selectedNode = treeView.SelectedNode;
				if (selectedNode == null || clipboard == null)
				{
					return;
				}
				string text;
				// The target folder comes from the selection: a file's own folder, or the selected
				// folder itself.
				if (selectedNode.Tag is FileInfo fileInfo)
				{
					text = fileInfo.DirectoryName;
					treeView.FindParentNode(selectedNode, null);
				}
				else if (selectedNode.Tag is DirectoryInfo directoryInfo)
				{
					text = directoryInfo.FullName;
				}
				else if (selectedNode.Tag is string && Directory.Exists(selectedNode.Tag.ToString()))
				{
					text = selectedNode.Tag.ToString();
				}
				else
				{
					return;
				}
				try
				{
					object item = clipboard.Item;
					// A folder's string Tag is turned into a DirectoryInfo, so folders are handled
					// by the DirectoryInfo branch below.
					if (item is string && Directory.Exists(item.ToString()))
					{
						item = new DirectoryInfo(item.ToString());
					}
					FileInfo sourceFile = item as FileInfo;
					// A file pasted into the folder it already sits in goes to the refusal message
					// below.
					if (sourceFile != null && sourceFile.DirectoryName != text)
					{
						// For example, C:\A\x.cs pasted onto a node in C:\B becomes C:\B\x.cs.
						string newFileName = text + "\\" + sourceFile.Name;
						if (File.Exists(newFileName) && MessageBox.Show(Charting.Localization2.Translate("builder.scriptNavigator.overwrite"), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No)
						{
							return;
						}
						CopyFile(sourceFile, newFileName, overwrite: true, clipboard.IsCopy);
						populate();
						// After a move the old node is removed from the tree.
						if (!clipboard.IsCopy && clipboard.SourceNode != null)
						{
							treeView.RemoveNode(clipboard.SourceNode);
						}
					}
					else if (sourceFile != null)
					{
						MessageBox.Show(Charting.Localization2.Translate("builder.scriptNavigator.cantCopyFileInYourself"), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else if (item is DirectoryInfo sourceDirectory)
					{
						// The file list is taken before anything is written, so the files being
						// pasted are not walked.
						FileInfo[] files = sourceDirectory.GetFiles("*.*", SearchOption.AllDirectories);
						// For example, source C:\S\Lib pasted onto folder C:\S\Sub gives the
						// target C:\S\Sub\Lib.
						string targetDirectory = ((!text.EndsWith("\\")) ? (text + "\\") : text) + sourceDirectory.Name;
						// Pasting a folder onto its own parent would map it onto itself, so paste
						// returns without a message.
						if (targetDirectory == sourceDirectory.FullName)
						{
							return;
						}
						// A folder pasted into itself or one of its subfolders is refused, as a file
						// pasted into its own folder is.
						string sourcePrefix = sourceDirectory.FullName.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
						if ((Path.GetFullPath(text).TrimEnd('\\', '/') + Path.DirectorySeparatorChar).StartsWith(sourcePrefix, StringComparison.OrdinalIgnoreCase))
						{
							MessageBox.Show(Charting.Localization2.Translate("builder.scriptNavigator.cantCopyFileInYourself"), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return;
						}
						// When the target folder already exists, No keeps every file that is
						// already there.
						bool overwrite = true;
						if (Directory.Exists(targetDirectory))
						{
							if (MessageBox.Show(Charting.Localization2.Translate("builder.scriptNavigator.direxist"), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
							{
								overwrite = true;
							}
							else
							{
								overwrite = false;
							}
						}
						for (int i = 0; i < files.Length; i++)
						{
							FileInfo file = files[i];
							// Maps each path by text replacement, so C:\S\Lib\a\b.cs becomes
							// C:\S\Sub\Lib\a\b.cs.
							string newFileName = file.FullName.Replace(sourceDirectory.FullName, targetDirectory);
							// When overwrite is true, each file is copied and its source is kept.
							// With overwrite false, a cut deletes each source file that was copied
							// and leaves the sources whose targets already existed.
							CopyFile(file, newFileName, overwrite, isCopy: overwrite || clipboard.IsCopy);
						}
						// Subfolders are recreated too, so empty ones are not lost.
						foreach (DirectoryInfo subDirectory in sourceDirectory.GetDirectories("*", SearchOption.AllDirectories))
						{
							string path = subDirectory.FullName.Replace(sourceDirectory.FullName, targetDirectory);
							if (!Directory.Exists(path))
							{
								Directory.CreateDirectory(path);
							}
						}
						// A folder with no files at all still gets its target folder.
						if (files.Length == 0 && !Directory.Exists(targetDirectory))
						{
							Directory.CreateDirectory(targetDirectory);
						}
						if (!clipboard.IsCopy && overwrite)
						{
							// A cut folder is deleted recursively only when no files were
							// skipped; otherwise moved files were removed one by one.
							sourceDirectory.Delete(recursive: true);
							if (clipboard.SourceNode != null)
							{
								treeView.RemoveNode(clipboard.SourceNode);
							}
						}
						populate();
					}
				}
				catch (Exception exception)
				{
					// Any failure in the paste is logged and shown, and the rest of the paste
					// stops.
					Utils.LogException(exception, "Error during connection");
					MessageBox.Show(exception.Message, global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch
			{
			}
		}

		private void OnDeleteClick(object sender, EventArgs e)
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			if (selectedNode == null)
			{
				return;
			}
			try
			{
				// A file is deleted only after the user confirms, and its node is removed without
				// a rebuild.
				if (selectedNode.Tag is FileInfo fileInfo)
				{
					if (AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("builder.scriptNavigator.delfilequestion"), fileInfo.FullName), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes)
					{
						fileInfo.Delete();
						treeView.RemoveNode(selectedNode);
					}
				}
				else
				{
					DirectoryInfo directoryInfo = selectedNode.Tag as DirectoryInfo;
					if (directoryInfo == null && selectedNode.Tag is string && Directory.Exists(selectedNode.Tag.ToString()))
					{
						directoryInfo = new DirectoryInfo(selectedNode.Tag.ToString());
					}
					if (directoryInfo != null && AdvancedMessageBox.ShowWithFocus(Localizer.GetString("builder.scriptNavigator.deldirquestion", new string[1] { directoryInfo.FullName }, null), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes)
					{
						// Deletes the folder with everything in it.
						directoryInfo.Delete(recursive: true);
						treeView.RemoveNode(selectedNode);
					}
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception, "Error during connection");
				MessageBox.Show(exception.Message, global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void OnRenameClick(object sender, EventArgs e)
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			if (selectedNode != null)
			{
				treeView.BeginRename(selectedNode);
			}
		}

		private void OnOpenInExplorerClick(object sender, EventArgs e)
		{
			FunctionNode selectedNode = treeView.SelectedNode;
			if (selectedNode == null)
			{
				return;
			}
			try
			{
				// A file opens its containing folder in the shell. A folder's string Tag is opened
				// as a path.
				if (selectedNode.Tag is FileInfo fileInfo)
				{
					Process.Start(fileInfo.DirectoryName);
					return;
				}
				if (selectedNode.Tag is DirectoryInfo directoryInfo)
				{
					Process.Start(directoryInfo.FullName);
					return;
				}
				if (selectedNode.Tag is string fileName)
				{
					Process.Start(fileName);
					return;
				}
				// A node without a Tag falls back to the working directory.
				if (!string.IsNullOrEmpty(workingDirectory))
				{
					Process.Start(workingDirectory);
				}
			}
			catch (Exception ex)
			{
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("builder.scriptNavigator.cantopen"), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
				Utils.LogException(ex);
			}
		}

		private void OnRefreshClick(object sender, EventArgs e)
		{
			populate();
		}

		public void Localize()
		{
			// Menu texts come from translation keys. They replace the literal texts set in
			// InitializeComponent.
			UpdatePanelName();
			refreshMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.refresh");
			changeWorkingDirMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.changeWorking");
			openMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.open");
			cutMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.cut");
			copyMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.copy");
			pasteMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.paste");
			deleteMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.delete");
			renameMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.rename");
			openInExplorerMenuItem.Text = Charting.Localization2.Translate("builder.scriptNavigator.openin");
		}

		/// <summary>
		/// Creates the menu items and attaches their Click handlers. destroy removes those
		/// handlers.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ExplorerPanel));
			changeWorkingDirMenuItem = new ToolStripMenuItem();
			openMenuItem = new ToolStripMenuItem();
			cutMenuItem = new ToolStripMenuItem();
			copyMenuItem = new ToolStripMenuItem();
			pasteMenuItem = new ToolStripMenuItem();
			deleteMenuItem = new ToolStripMenuItem();
			renameMenuItem = new ToolStripMenuItem();
			openInExplorerMenuItem = new ToolStripMenuItem();
			refreshMenuItem = new ToolStripMenuItem();
			separator1 = new ToolStripSeparator();
			separator2 = new ToolStripSeparator();
			separator3 = new ToolStripSeparator();
			extraMenuItem = new ToolStripMenuItem();
			SuspendLayout();
			changeWorkingDirMenuItem.Name = "changeWorkingDirToolStripMenuItem";
			changeWorkingDirMenuItem.Size = new Size(181, 22);
			changeWorkingDirMenuItem.Text = "Change Working Dir";
			changeWorkingDirMenuItem.Click += OnChangeWorkingDirClick;
			openMenuItem.Name = "openToolStripMenuItem";
			openMenuItem.Size = new Size(181, 22);
			openMenuItem.Text = "Open";
			openMenuItem.Click += OnOpenClick;
			cutMenuItem.Name = "cutToolStripMenuItem";
			cutMenuItem.Size = new Size(181, 22);
			cutMenuItem.Text = "Cut";
			cutMenuItem.ShortcutKeys = Keys.X | Keys.Control;
			cutMenuItem.Click += OnCutClick;
			copyMenuItem.Name = "copyToolStripMenuItem";
			copyMenuItem.Size = new Size(181, 22);
			copyMenuItem.Text = "Copy";
			copyMenuItem.ShortcutKeys = Keys.C | Keys.Control;
			copyMenuItem.Click += OnCopyClick;
			pasteMenuItem.Name = "pasteToolStripMenuItem";
			pasteMenuItem.Size = new Size(181, 22);
			pasteMenuItem.Text = "Paste";
			pasteMenuItem.ShortcutKeys = Keys.V | Keys.Control;
			pasteMenuItem.Click += OnPasteClick;
			deleteMenuItem.Name = "deleteToolStripMenuItem";
			deleteMenuItem.Size = new Size(181, 22);
			deleteMenuItem.Text = "Delete";
			deleteMenuItem.ShortcutKeys = Keys.Delete;
			deleteMenuItem.Click += OnDeleteClick;
			renameMenuItem.Name = "renameToolStripMenuItem";
			renameMenuItem.Size = new Size(181, 22);
			renameMenuItem.Text = "Rename";
			renameMenuItem.Click += OnRenameClick;
			openInExplorerMenuItem.Name = "openInToolStripMenuItem";
			openInExplorerMenuItem.Size = new Size(181, 22);
			openInExplorerMenuItem.Text = "Open in Explorer";
			openInExplorerMenuItem.Click += OnOpenInExplorerClick;
			refreshMenuItem.Name = "refreshToolStripMenuItem";
			refreshMenuItem.Size = new Size(181, 22);
			refreshMenuItem.Text = "Refresh";
			refreshMenuItem.Click += OnRefreshClick;
			separator1.Name = "toolStripMenuItem1";
			separator1.Size = new Size(178, 6);
			separator2.Name = "toolStripMenuItem2";
			separator2.Size = new Size(178, 6);
			separator3.Name = "toolStripMenuItem3";
			separator3.Size = new Size(178, 6);
			base.ClientSize = new Size(292, 273);
			base.Name = "ExplorerPanel";
			ResumeLayout(performLayout: false);
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			// The counter reaches 16 on every sixteenth call after a reset. ThemeChanged and
			// callBack set it to 16, so the next call rebuilds at once.
			refreshCounter++;
			// No rebuild happens while a node is being renamed, so the edit is not lost. The
			// counter keeps climbing and the rebuild runs on the first call after the edit ends.
			if (refreshCounter > 15 && !treeView.IsEditing)
			{
				refreshCounter = 0;
				populate();
			}
		}

		private string SelectedNodePath
		{
			get
			{
				// Returns an empty string when there is no tree or no selection.
				if (treeView == null || treeView.SelectedNode == null)
				{
					return "";
				}
				return treeView.SelectedNode.FullPath;
			}
			set
			{
				SelectNodeByPath(value);
			}
		}

		/// <summary>
		/// Walks every node in the flattened list and selects the first one whose FullPath matches
		/// exactly. If nothing matches, the selection stays as it is.
		/// </summary>
		private void SelectNodeByPath(string fullPath)
		{
			List<FunctionNode> flattenedNodes = treeView.FlattenedNodes;
			for (int i = 0; i < flattenedNodes.Count; i++)
			{
				if (flattenedNodes[i].FullPath == fullPath)
				{
					treeView.SelectedNode = flattenedNodes[i];
					break;
				}
			}
		}

		public override XmlElement XmlSettings
		{
			get
			{
				// Saves the selected path as the "selectedpath" attribute.
				XmlElement xmlElement = base.XmlSettings;
				xmlElement.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("selectedpath"));
				xmlElement.Attributes["selectedpath"].Value = SelectedNodePath;
				return xmlElement;
			}
			set
			{
				XmlAttribute xmlAttribute = value.Attributes["selectedpath"];
				if (xmlAttribute != null)
				{
					// The saved path is selected only if a node with that path is already in the
					// tree.
					SelectedNodePath = xmlAttribute.Value;
				}
				base.XmlSettings = value;
			}
		}

		private bool AutoRefreshEnabled
		{
			get
			{
				// Auto-refresh counts as on only while the flag is set and the current session is
				// connected.
				return autoRefresh && global::Charting.UserSession.Current.IsConnected;
			}
			set
			{
				autoRefresh = value;
			}
		}

		static ExplorerPanel()
		{
			// The cached selection is static, so it starts empty once for all panels.
			lastSelectedNode = null;
			lastSelectedPath = string.Empty;
		}

		internal ExplorerPanel(global::App.Scripting.Solution solution, Charting.AppContext application)
			: base(application)
		{
			// Must exist before BuildLayout, because every build and ClearTree use it.
			addedBackupNames = new Dictionary<string, bool>();
			BuildLayout();
			AllowFloat = false;
			if (string.IsNullOrEmpty(workingDirectory))
			{
				// The shared working directory is filled from the builder settings only when no
				// panel has set it yet.
				workingDirectory = BuilderManager.Instance.BuilderSettings.PATH_MY_SCRIPTS;
			}
			// Loads the file icons and sets the refresh counter, so the first RecalculateTotal
			// builds the tree.
			ThemeChanged();
			CanMaximize = false;
			AllowMinimize = false;
		}
	}
}
