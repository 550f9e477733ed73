/*
 * Shows a searchable tree of functions read from an XML documentation file, with the selected
 * entry's description rendered as HTML beside it. The XML is loaded once and kept in a field, so
 * each later search only filters it again. Edits in the search box just set a flag, and the tree
 * is rebuilt when UpdateTotal is next called. Selecting an entry renders its description and, if
 * it has children, lists them in a second tree below the text; selecting one there moves the main
 * tree to the node with the same text. Theme changes copy colors into the highlighting
 * configuration used for rendering.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using App.Panels;
using App.Trees;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Highlight.Configuration;
using Resources;
using FunctionSearcher = DocumentationRendering.NamespaceTreeBuilder;
using DescriptionRenderer = DocumentationRendering.DocBlockBase;

namespace Builder.Panels
{
	[ScreenName("NewDictionaryPanel")]
	public partial class FunctionLookupPanel : ApplicationPanelBase, ILocalizable
	{
		/// <summary>
		/// Passed to the renderer for every description; UpdateHighlightTheme rewrites its C#
		/// colors, so it must exist before ThemeChanged first runs.
		/// </summary>
		private IConfiguration highlightConfig;

		/// <summary>
		/// Set on each search box edit and cleared by UpdateTotal, so several keystrokes between
		/// UpdateTotal calls cause only one rebuild.
		/// </summary>
		private bool textChanged;

		/// <summary>
		/// Loaded by the first FillResult and reused afterwards; if loading throws, it stays null
		/// and the next FillResult tries again.
		/// </summary>
		private XmlDocument xmlDocument;

		/// <summary>
		/// True from a left button press until release or the start of a drag.
		/// </summary>
		private bool dragPending;

		/// <summary>
		/// Used both for the drag distance threshold and to find the node that was pressed.
		/// </summary>
		private Point dragStartPoint;

		private string textBoxToolTip
		{
			get
			{
				// Resolves to the directory of the executing assembly plus a fixed file name.
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\csharpapi.xml";
			}
		}

		/// <summary>
		/// InitializeComponent must run before jbInit subscribes events on the controls; FillResult
		/// then fills the tree, and ThemeChanged and Localize end by re-rendering the description,
		/// which does nothing while no node is selected.
		/// </summary>
		public FunctionLookupPanel(Charting.AppContext app)
			: base(app)
		{
			highlightConfig = new DefaultConfiguration();
			InitializeComponent();
			Total_Text = false;
			jbInit();
			FillResult();
			ThemeChanged();
			Localize();
			functionsTree.Message = "Nothing found";
			HelpTopic = "functionLookup.helpIndex";
			RefreshOnSelect = false;
		}

		private void FillResult(string filterString = "")
		{
			try
			{
				NodeCollection<FunctionNode> source;
				if (xmlDocument == null)
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(textBoxToolTip);
					xmlDocument = doc;
				}
				// Builds a new searcher over the cached document for each call; its result
				// replaces the whole tree and the view scrolls back to the top.
				FunctionSearcher searcher = new FunctionSearcher(xmlDocument);
				source = searcher.FilterTree(filterString);
				functionsTree.Nodes.Clear();
				functionsTree.Nodes.AddRange(source);
				functionsTree.ScrollPosition = 0;
				// An empty filter shows the whole tree collapsed; any filter expands the results
				// so that the matching entries are listed.
				if (filterString == "")
				{
					functionsTree.CollapseAll();
				}
				else
				{
					functionsTree.ExpandAll();
				}
			}
			catch (Exception ex)
			{
				// Load and filter errors go to a message box; a failure before Clear leaves the
				// previous tree showing.
				Utils.ShowError("Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Nodes whose Object is not an XmlNode leave the label unchanged. A new selection passes
		/// true to scroll to the top; theme and language refreshes pass false to keep the reader's
		/// place.
		/// </summary>
		private void UpdateDescriptionPanel(bool scrollToStart)
		{
			try
			{
				if (functionsTree == null)
				{
					return;
				}
				FunctionNode node = functionsTree.SelectedNode;
				if (node == null)
				{
					return;
				}
				XmlNode xmlNode = node.Object as XmlNode;
				if (xmlNode == null)
				{
					return;
				}
				descriptionLabel.Text = DescriptionRenderer.Render(xmlNode, highlightConfig);
				if (scrollToStart)
				{
					descriptionPanel.GetVerticalScrollBar().Value = 0;
				}
				descriptionPanel.UpdateScrollBars();
			}
			catch (Exception ex)
			{
				// Rendering errors are shown in the label in place of the description.
				descriptionLabel.Text = "Can't process node: " + ex.Message;
			}
		}

		private void functionsTree_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			dragPending = true;
			dragStartPoint = new Point(e.X, e.Y);
		}

		private void functionsTree_MouseUp(object sender, MouseEventArgs e)
		{
			if (dragPending)
			{
				dragPending = false;
			}
		}

		private void functionsTree_MouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts only after moving more than 2 pixels on either axis: a press at
			// (10,10) moved to (13,10) starts one, a move to (12,12) does not.
			if (dragPending && (Math.Abs(e.X - dragStartPoint.X) > 2 || Math.Abs(e.Y - dragStartPoint.Y) > 2))
			{
				DoDrag();
			}
		}

		private void DoDrag()
		{
			dragPending = false;
			// Searches by the press point rather than the current mouse position, so the drag
			// carries the node under the original press.
			FunctionNode node = functionsTree.FlattenedNodes.FirstOrDefault((FunctionNode n) => n.Bounds.Contains(dragStartPoint));
			if (node != null)
			{
				// Removes whitespace followed by a bracketed tail at the end: "Max (a, b)" becomes
				// "Max", and text without a closing bracket at the end is unchanged.
				string text = Regex.Replace(node.Text, "\\s+\\(.*\\)$", string.Empty);
				DoDragDrop(text, DragDropEffects.Copy);
			}
		}

		/// <summary>
		/// Subscribed to the panel's own KeyDown in jbInit. Copies only with Ctrl+C while focus is
		/// inside the description panel and text is selected; clipboard exceptions are ignored.
		/// </summary>
		private void functionsTree_KeyDown(object sender, KeyEventArgs keyEventArgs)
		{
			try
			{
				if (descriptionPanel.ContainsFocus && keyEventArgs.Control && keyEventArgs.KeyCode == Keys.C && !string.IsNullOrEmpty(descriptionLabel.SelectedText))
				{
					Clipboard.SetText(descriptionLabel.SelectedText, TextDataFormat.Text);
				}
			}
			catch
			{
			}
		}

		private void searchTextBox_TextChanged(object sender, EventArgs e)
		{
			textChanged = true;
		}

		private void functionsTree_AfterSelect(object sender, EventArgs e)
		{
			UpdateDescriptionPanel(scrollToStart: true);
			if (functionsTree.SelectedNode != null && functionsTree.SelectedNode.HasChildren)
			{
				FillAutoCompleteTree(functionsTree.SelectedNode);
				// Places the child tree 3 pixels under the label and ending 4 pixels above the
				// panel bottom: a label bottom of 120 with a panel height of 304 gives Top 123 and
				// Height 177.
				childTree.Top = descriptionLabel.Bottom + 3;
				childTree.Height = descriptionPanel.Height - childTree.Top - 4;
				childTree.Visible = true;
			}
			else
			{
				childTree.Visible = false;
			}
		}

		private void FillAutoCompleteTree(FunctionNode selectedNode)
		{
			// Copies only Text and Tag into new nodes, so the child tree holds no node instances
			// from the main tree.
			List<FunctionNode> list = (from x in selectedNode.Children
				select new FunctionNode(x.Text)
				{
					Tag = x.Tag
				}).ToList();
			childTree.Nodes.Clear();
			childTree.Nodes.AddRange(list);
			childTree.ScheduleRefresh();
		}

		private void functionAutoCompleteTree_AfterSelect(object sender, EventArgs e)
		{
			if (childTree.SelectedNode == null)
			{
				return;
			}
			// Matches by text across all flattened nodes, so with duplicate texts the first match
			// wins.
			FunctionNode target = functionsTree.FlattenedNodes.FirstOrDefault((FunctionNode x) => x.Text == childTree.SelectedNode.Text);
			if (target != null)
			{
				// Collapses the node whose children were listed before the selection moves to the
				// target.
				functionsTree.SelectedNode.Expanded = false;
				functionsTree.SelectedNode = target;
				functionsTree.SetCollapsedState(target, false, true, true);
			}
		}

		private void functionDescriptionPanelClick(object sender, EventArgs eventArgs)
		{
			descriptionPanel.FocusContent();
		}

		public override void jbInit()
		{
			// Turns off the expand markers on both trees.
			functionsTree.ShowPlusMinus = (childTree.ShowPlusMinus = false);
			descriptionLabel.Padding = new Padding(5, 0, 5, 0);
			functionsTree.AllowDrop = true;
			KeyDown += functionsTree_KeyDown;
			searchBox.TextChanged += searchTextBox_TextChanged;
			functionsTree.SelectionChangedEvent += functionsTree_AfterSelect;
			functionsTree.MouseDown += functionsTree_MouseDown;
			functionsTree.MouseUp += functionsTree_MouseUp;
			functionsTree.MouseMove += functionsTree_MouseMove;
			descriptionLabel.Click += functionDescriptionPanelClick;
			childTree.Click += functionDescriptionPanelClick;
			childTree.SelectionChangedEvent += functionAutoCompleteTree_AfterSelect;
		}

		public override void Localize()
		{
			base.Localize();
			if (searchBox != null)
			{
				searchBox.WatermarkText = Charting.Localization2.Translate("builder.dictionaryNew.ui.search");
			}
			// Re-renders so the description reflects the new language without moving the scroll
			// position.
			UpdateDescriptionPanel(scrollToStart: false);
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (searchBox != null)
			{
				searchBox.ThemeChanged();
			}
			if (highlightConfig != null)
			{
				UpdateHighlightTheme();
			}
			if (functionsTree != null)
			{
				functionsTree.ThemeChanged();
			}
			if (descriptionPanel != null)
			{
				descriptionPanel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);
			}
			// Re-renders so the new highlight colors and background apply to the current
			// description.
			UpdateDescriptionPanel(scrollToStart: false);
		}

		private void UpdateHighlightTheme()
		{
			Theme currentTheme = AppContext2.Instance.ThemeColors;
			UpdateHighlightThemeItem(highlightConfig, "Keyword", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Keyword);
			UpdateHighlightThemeItem(highlightConfig, "Namespace", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Namespace);
			UpdateHighlightThemeItem(highlightConfig, "MethodParameter", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_MethodParameter);
			UpdateHighlightThemeItem(highlightConfig, "Statement", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Statement);
			UpdateHighlightThemeItem(highlightConfig, "Modifier", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Modifier);
			UpdateHighlightThemeItem(highlightConfig, "ValueType", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_ValueType);
			UpdateHighlightThemeItem(highlightConfig, "ReferenceType", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_ReferenceType);
			UpdateHighlightThemeItem(highlightConfig, "Operator", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Operator);
			UpdateHighlightThemeItem(highlightConfig, "String", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_String);
			UpdateHighlightThemeItem(highlightConfig, "VerbatimString", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_VerbatimString);
			UpdateHighlightThemeItem(highlightConfig, "Comment", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Comment);
			UpdateHighlightThemeItem(highlightConfig, "MultiLineComment", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_MultiLineComment);
			UpdateHighlightThemeItem(highlightConfig, "PreprocessorDirective", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_PreprocessorDirective);
			UpdateHighlightThemeItem(highlightConfig, "Default", currentTheme.Colors.AlgoNewDictionary_SyntaxHighlight_Default);
		}

		private void UpdateHighlightThemeItem(IConfiguration config, string key, Color color)
		{
			// "Default" sets the base foreground of the C# definition; every other key sets the
			// color of the pattern with that name.
			if (key == "Default")
			{
				config.Definitions["C#"].Style.Colors.ForeColor = color;
			}
			else
			{
				config.Definitions["C#"].Patterns[key].Style.Colors.ForeColor = color;
			}
		}

		public override void UpdateTotal()
		{
			// Applies a pending search with the box's current text; without a pending edit it does
			// nothing.
			if (textChanged)
			{
				FillResult(searchBox.Text);
				textChanged = false;
			}
		}

		public override string PanelHeader => Charting.Localization2.Translate("builder.dictionaryNew.caption");

		public override string ToString()
		{
			return "BUILDERFUNCTIONLOOKUPNEWPANEL";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
