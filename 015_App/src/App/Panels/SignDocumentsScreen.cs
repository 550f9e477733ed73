/*
 * A modal dialog steps the user through a list of documents rendered as HTML in a WebView2
 * control, storing the data entered on each page back on its document. Show blocks until the
 * dialog closes and returns the list only on OK, otherwise an empty list. A pager control with one
 * point per document drives navigation: moving to another point or finishing first reads the
 * current page's data through the bridge. The bridge also reports validation state, which sets or
 * clears an error on the pager's next step. The bridge is initialized in OnShown, before the first
 * document is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using Resources;
using Entitlements;
using Browsing;
using BrowserEvents = WebView2Extensions.WebView2ErrorHandler;
using SignDocumentsController = WebView2Extensions.ValidationBridge;

namespace App.Panels
{
	public class SignDocumentsScreen : AdvancedForm, IThemeable, ILocalizable
	{
		public static List<SignDocumentsItem> Show(List<SignDocumentsItem> documents)
		{
			using (SignDocumentsScreen screen = new SignDocumentsScreen(documents))
			{
				if (screen.ShowDialog() == DialogResult.OK)
				{
					// This is the list that was passed in, with the user data from each visited
					// page set on its document.
					return screen.documents;
				}
				return new List<SignDocumentsItem> { };
			}
		}

		private int CurrentIndex
		{
			get
			{
				return currentIndexValue;
			}
			set
			{
				// The setter also refreshes the title as base title plus a one-based position, so
				// index 0 of 3 documents shows "title 1/3", and it shows that document's name;
				// with no documents only the base title is shown.
				currentIndexValue = value;
				if (documents != null && documents.Count > 0)
				{
					base.Text = string.Format("{0} {1}/{2}", baseTitle, currentIndexValue + 1, documents.Count);
					nameLabel.Text = documents[currentIndexValue].GetName();
					return;
				}
				base.Text = baseTitle;
			}
		}

		private SignDocumentsScreen(List<SignDocumentsItem> documents)
		{
			InitializeComponent();
			isDrawCaptionSeparator = true;
			// The bridge wraps the browser control here and is only initialized later, in OnShown.
			webViewHost = new SignDocumentsController(webBrowser);
			webViewHost.ValidationStateChanged += new Action<bool>(OnValidationStateChanged);
			documentPager = new PointsProgressBarControl(documents.Count)
			{
				Dock = DockStyle.Fill
			};
			documentPager.CurrentPointChanged += new Action<int>(OnNavigateToPointRequested);
			documentPager.Done += new Action(OnNextButtonClicked);
			bottomPanel.Controls.Add(documentPager);
			webBrowser.CoreWebView2InitializationCompleted += BrowserEvents.OnInitializationCompleted;
			this.documents = documents;
			// ThemeChanged and Localize both use documentPager, so they must run after it is
			// created.
			ThemeChanged();
			Localize();
		}

		protected async override void OnShown(EventArgs e)
		{
			// Initialization is awaited before the index is set and the first page is loaded, and
			// base.OnShown, which raises the Shown event, runs only after that.
			await webViewHost.InitializeAsync();
			CurrentIndex = 0;
			if (documents.Count > 0)
			{
				webBrowser.NavigateToString(documents[CurrentIndex].GetHtmlContent());
			}
			base.OnShown(e);
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			namePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.SignScreen_NamePanelBackgroundColor;
			nameLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.SignScreen_NameLabelForegroundColor;
			documentPager.ThemeChanged();
		}

		public void Localize()
		{
			nameLabel.Font = AppContext2.Instance.GetFonts().GetBoldFont();
			baseTitle = global::Charting.Localization2.Translate("screen.SignDocuments");
			documentPager.Localize();
		}

		private async void OnNavigateToPointRequested(int pointNumber)
		{
			// The page being left is read before the index changes, so its data is stored on its
			// own document and not on the next one.
			documents[CurrentIndex].SetUserData(await webViewHost.GetUserDataAsync());
			CurrentIndex = pointNumber;
			webBrowser.NavigateToString(documents[CurrentIndex].GetHtmlContent());
		}

		private async void OnNextButtonClicked()
		{
			documents[CurrentIndex].SetUserData(await webViewHost.GetUserDataAsync());
			// Setting DialogResult closes the modal dialog, and Show then returns the documents.
			base.DialogResult = DialogResult.OK;
		}

		private async void OnWebBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			// Every NavigateToString call loads a new page, so the theme colors are applied to the
			// page again after each completed navigation.
			webViewHost.BackgroundColor = AppContext2.Instance.ThemeColors.Colors.SignScreen_WebBrowserBackgroundColor;
			webViewHost.ForegroundColor = AppContext2.Instance.ThemeColors.Colors.SignScreen_WebBrowserForegroundColor;
			await webViewHost.SetThemeAsync();
		}

		private void OnWebBrowser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
		{
			// Only user-initiated navigations are cancelled, so NavigateToString loads still go
			// ahead; http, https and mailto links are passed to Process.Start, and links with any
			// other scheme are dropped.
			if (e.IsUserInitiated)
			{
				e.Cancel = true;
				Uri link;
				if (IsExternalWebLink(e.Uri, out link))
				{
					System.Diagnostics.Process.Start(link.AbsoluteUri);
				}
			}
		}

		private static bool IsExternalWebLink(string address, out Uri link)
		{
			// Relative or malformed addresses fail TryCreate and return false.
			if (!Uri.TryCreate(address, UriKind.Absolute, out link))
			{
				return false;
			}
			return link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps || link.Scheme == Uri.UriSchemeMailto;
		}

		private void OnValidationStateChanged(bool isValid)
		{
			if (!isValid)
			{
				// An invalid report sets the error only when next is not already blocked, so
				// repeated invalid reports leave the existing block in place.
				if (!documentPager.IsNextBlocked)
				{
					documentPager.SetNextError("screen.SignDocuments.NextButtonError");
					return;
				}
			}
			else
			{
				documentPager.ClearNextError();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The static handler is removed and the bridge disposed on both paths, before the base
			// class disposes the controls.
			webBrowser.CoreWebView2InitializationCompleted -= BrowserEvents.OnInitializationCompleted;
			webViewHost?.Dispose();
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			namePanel = new Panel();
			nameLabel = new AdvancedLabel();
			bottomPanel = new Panel();
			contentPanel = new Panel();
			webBrowser = new Microsoft.Web.WebView2.WinForms.WebView2();
			namePanel.SuspendLayout();
			contentPanel.SuspendLayout();
			base.SuspendLayout();
			namePanel.Controls.Add(nameLabel);
			namePanel.Dock = DockStyle.Top;
			namePanel.Location = new Point(0, 0);
			namePanel.Name = "documentNamePanel";
			namePanel.Padding = new Padding(19, 12, 19, 12);
			namePanel.Size = new Size(800, 48);
			namePanel.TabIndex = 0;
			nameLabel.AutoEllipsis = true;
			nameLabel.CustomBackColor = Color.Empty;
			nameLabel.CustomForeColor = Color.Empty;
			nameLabel.CustomShadowColor = Color.Empty;
			nameLabel.Dock = DockStyle.Fill;
			nameLabel.Location = new Point(19, 12);
			nameLabel.Name = "documentNameLabel";
			nameLabel.ShowToolTip = false;
			nameLabel.Size = new Size(762, 24);
			nameLabel.TabIndex = 0;
			nameLabel.Text = "advancedLabel1";
			nameLabel.TextAlign = ContentAlignment.MiddleLeft;
			nameLabel.TextAlignment = StringAlignment.Near;
			nameLabel.TextLineAlignment = StringAlignment.Center;
			bottomPanel.Dock = DockStyle.Bottom;
			bottomPanel.Location = new Point(0, 353);
			bottomPanel.Name = "bottomControlPanel";
			bottomPanel.Padding = new Padding(19, 14, 19, 18);
			bottomPanel.Size = new Size(800, 97);
			bottomPanel.TabIndex = 1;
			contentPanel.Controls.Add(webBrowser);
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.Location = new Point(0, 48);
			contentPanel.Name = "contentPanel";
			contentPanel.Size = new Size(800, 305);
			contentPanel.TabIndex = 2;
			webBrowser.Dock = DockStyle.Fill;
			webBrowser.Location = new Point(0, 0);
			webBrowser.MinimumSize = new Size(20, 20);
			webBrowser.Name = "webBrowser";
			webBrowser.Size = new Size(800, 305);
			webBrowser.TabIndex = 0;
			webBrowser.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(OnWebBrowser_NavigationCompleted);
			webBrowser.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(OnWebBrowser_NavigationStarting);
			base.StartPosition = FormStartPosition.CenterScreen;
			base.ClientSize = new Size(800, 450);
			base.Controls.Add(contentPanel);
			base.Controls.Add(bottomPanel);
			base.Controls.Add(namePanel);
			base.Name = "SignDocumentsScreen";
			Text = "SignDocumentsScreen";
			namePanel.ResumeLayout(false);
			contentPanel.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private PointsProgressBarControl documentPager;

		private string baseTitle;

		private List<SignDocumentsItem> documents;

		private SignDocumentsController webViewHost;

		private int currentIndexValue;

		private IContainer components;

		private Panel namePanel;

		private AdvancedLabel nameLabel;

		private Panel bottomPanel;

		private Panel contentPanel;

		private Microsoft.Web.WebView2.WinForms.WebView2 webBrowser;
	}
}
