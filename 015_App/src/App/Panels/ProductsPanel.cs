using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using BlotterTabs;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Entitlements;
using FormActivation;
using OrderEntry2;
using Resources;
using EntitlementCache = EntitlementSubscriptions.ProductManager;
using Entitlement = App.Panels.SignDocumentsItem;
using EntitlementResponse = App.Alerts.EntitlementResponseMessage;
using Product = EntitlementSubscriptions.ProductEntitlement;
using SubscribeStatus = EntitlementSubscriptions.SubscribeStatus;

namespace App.Panels;

[ScreenName("ProductsPanel")]
public partial class ProductsPanel : ApplicationPanelBase
{
	/// <summary>
	/// Enabled only when not in restricted mode and the resolver reports the panel as enabled; any
	/// other state hides it.
	/// </summary>
	public static bool IsProductsPanelEnabled
	{
		get
		{
			if (!FeatureToggles.IsRestrictedMode())
			{
				return DisplayModeResolver.Resolve("NAME_PRODUCTS_PANEL", null) == PanelState.Enabled;
			}
			return false;
		}
	}

	/// <summary>
	/// Entitlement cache events are subscribed here and removed in destroy; both lists must stay in
	/// step or the cache keeps this panel alive after close.
	/// </summary>
	public ProductsPanel(global::Charting.AppContext app, bool satelite)
		: base(app, satelite)
	{
		tabHost = new BlotterTabControl
		{
			ContentPadding = new Padding(0)
		};
		subscriptionsPanel = new ProductCatalogControl
		{
			Dock = DockStyle.Fill
		};
		AllowMaximize = false;
		IsSizeFixed = false;
		InitialSize = new Size(656, 473);
		SetSizeLimited(656, 473);
		PositionOnOwner();
		requestsPanel = new ProductRequestsPanel(app)
		{
			Dock = DockStyle.Fill
		};
		tabHost.TabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Windows11;
		tabHost.TabStrip.OffsetBetweenTabs = 1;
		tabHost.TabStrip.WidthStyle = AdvancedTabWidthStyle.Text;
		tabHost.TabStrip.Height = 35;
		tabHost.AddTab(subscriptionsPanel, "panel.Products.Tab.Subscriptions", null);
		tabHost.AddTab(requestsPanel, "panel.Products.Tab.Requests", "panel.Products.Tab.Requests.Tooltip");
		tabHost.SelectTab(0);
		Controls.Add(tabHost);
		subscriptionsPanel.ProductActionClick += OnProductAction;
		subscriptionsPanel.FilterChanged += RefreshAllProducts;
		EntitlementCache dCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
		// Without an entitlement cache the panel still builds, but it gets no live product or
		// request updates.
		if (dCache != null)
		{
			dCache.ProductStatusChanged += UpdateProductView;
			dCache.ProductUpdated += UpdateProductView;
			dCache.ProductMessageReceived += OnRequestResponse;
			dCache.Cleared += ReloadAll;
		}
		ThemeChanged();
		Localize();
	}

	internal override void UpdatePadding()
	{
		base.UpdatePadding();
		SetPanelPadding(new Padding(1, PanelPadding.Top, 1, PanelPadding.Bottom));
	}

	public override void populate()
	{
		base.populate();
		ReloadAll();
		EntitlementCache dCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
		if (dCache != null)
		{
			foreach (Product item in dCache.Products)
			{
				// Products that are subscribed with auto-renewal are skipped here; every other
				// product is pushed to the view after the full reload.
				if (item.GetSubscribedStatus() != SubscribeStatus.Subscribed || !item.IsAutoRenewal())
				{
					UpdateProductView(item);
				}
			}
		}
		subscriptionsPanel?.RefreshCategoryStates();
		requestsPanel?.populate();
	}

	public override void UpdateSettings(bool showLots)
	{
		base.UpdateSettings(showLots);
		requestsPanel?.UpdateSettings(showLots);
	}

	public override void Localize()
	{
		base.Localize();
		tabHost?.Localize();
		requestsPanel?.Localize();
		subscriptionsPanel?.Localize();
		UpdateSubscriptionsTabText();
	}

	public override void ThemeChanged()
	{
		base.ThemeChanged();
		if (tabHost != null)
		{
			tabHost.ThemeChanged();
			tabHost.TabStrip.Font = AppContext2.Instance.GetFonts().GetTabFont();
		}
		subscriptionsPanel?.ThemeChanged();
		requestsPanel?.ThemeChanged();
	}

	/// <summary>
	/// Unhooks exactly the handlers added in the constructor before base teardown.
	/// </summary>
	public override void destroy()
	{
		subscriptionsPanel.ProductActionClick -= OnProductAction;
		subscriptionsPanel.FilterChanged -= RefreshAllProducts;
		EntitlementCache dCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
		if (dCache != null)
		{
			dCache.ProductStatusChanged -= UpdateProductView;
			dCache.ProductUpdated -= UpdateProductView;
			dCache.ProductMessageReceived -= OnRequestResponse;
			dCache.Cleared -= ReloadAll;
		}
		base.destroy();
	}

	public override string ToString()
	{
		return "NAME_PRODUCTS_PANEL";
	}

	public override string PanelHeader => global::Charting.Localization2.Translate("panel.Products");

	/// <summary>
	/// Cache events can arrive off the UI thread, so this marshals synchronously with Invoke before
	/// touching controls.
	/// </summary>
	private void UpdateProductView(Product product)
	{
		if (InvokeRequired)
		{
			Invoke(new Action(delegate
			{
				UpdateProductView(product);
			}));
		}
		else
		{
			subscriptionsPanel.UpdateProduct(product);
			UpdateSubscriptionsTabText();
		}
	}

	public override void UpdateItemsAsync()
	{
		base.UpdateItemsAsync();
		requestsPanel?.UpdateItemsAsync();
	}

	private void OnRequestResponse(Product product, EntitlementResponse responseMessage)
	{
		UpdateProductView(product);
		requestsPanel.HandleResponse(responseMessage);
	}

	/// <summary>
	/// Uses BeginInvoke, so a reload raised off the UI thread is queued and the caller does not
	/// wait for it.
	/// </summary>
	private void ReloadAll()
	{
		if (InvokeRequired)
		{
			BeginInvoke(new Action(delegate
			{
				ReloadAll();
			}));
		}
		else
		{
			subscriptionsPanel.RebuildCategories();
			requestsPanel.ReloadHistory();
			UpdateSubscriptionsTabText();
		}
	}

	/// <summary>
	/// Rebuilds categories first so that every product update lands in the current filtered set.
	/// </summary>
	private void RefreshAllProducts()
	{
		subscriptionsPanel.RebuildCategories();
		EntitlementCache dCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
		if (dCache != null)
		{
			foreach (Product item in dCache.Products)
			{
				UpdateProductView(item);
			}
		}
	}

	/// <summary>
	/// The pending-request check comes first, so a product with an open request is always
	/// cancelled, never subscribed or unsubscribed.
	/// </summary>
	private void OnProductAction(int productId)
	{
		EntitlementCache dCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
		if (dCache != null)
		{
			Product product = dCache.GetProduct(productId);
			if (product != null)
			{
				if (product.IsPending)
				{
					CancelRequestAsync(dCache, product);
				}
				else if (!product.IsSubscribed)
				{
					SubscribeAsync(dCache, product);
				}
				else
				{
					Unsubscribe(dCache, product);
				}
			}
		}
	}

	private void Unsubscribe(EntitlementCache entitlementSystemCache, Product product)
	{
		// showConfirmations is static and passed by ref, so ticking "don't show again" suppresses
		// prompts in every instance of this panel.
		if (showConfirmations)
		{
			string text = global::Charting.Localization2.Translate("panel.Products.Unsubscribe.PopupMessageCaption");
			if (AdvancedMessageBox.ShowWithInstrumentAndWarnings(string.Format(global::Charting.Localization2.Translate("panel.Products.Unsubscribe.PopupMessage"), product.Symbol), text, MessageBoxButtons.YesNo, ref showConfirmations, null, null, null, null, true, global::Charting.Localization2.Translate("panel.Products.Unsubscribe.WarningMessage")) != DialogResult.Yes)
			{
				return;
			}
		}
		entitlementSystemCache.Unsubscribe(product.ProductId);
	}

	private async Task SubscribeAsync(EntitlementCache entitlementSystemCache, Product product)
	{
		if (showConfirmations)
		{
			string caption = global::Charting.Localization2.Translate("panel.Products.Subscribe.PopupMessageCaption");
			if (AdvancedMessageBox.ShowMessage(global::Charting.Localization2.Translate("panel.Products.Subscribe.PopupMessage"), caption, MessageBoxButtons.OK, ref showConfirmations, AdvancedMessageBoxIcon.Information, null, true) != DialogResult.OK)
			{
				return;
			}
		}
		// An empty entitlement list subscribes straight away; a non-empty one must be signed, and
		// if signing returns nothing the subscription is dropped.
		List<Entitlement> result = await entitlementSystemCache.GetEntitlementsAsync(product.ProductId);
		bool accepted = true;
		if (result.Count > 0)
		{
			result = SignDocumentsScreen.Show(result);
			if (result.Count == 0)
			{
				accepted = false;
			}
		}
		if (accepted)
		{
			entitlementSystemCache.Subscribe(product.ProductId, result);
		}
	}

	/// <summary>
	/// Returns a false result when the user declines, so callers can treat a declined prompt and a
	/// sent cancel alike.
	/// </summary>
	private Task CancelRequestAsync(EntitlementCache entitlementSystemCache, Product product)
	{
		string text = $"{product.GetRequestDate()} {product.RequestType} {product.Symbol}";
		string text2 = global::Charting.Localization2.Translate("panel.Products.Request.CancelRequest");
		if (AdvancedMessageBox.ShowWithFocus(string.Format(global::Charting.Localization2.Translate("panel.Products.Request.CancelRequest.Message"), text), text2, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) != DialogResult.Yes)
		{
			return Task.FromResult(result: false);
		}
		return entitlementSystemCache.CancelAsync(product.ProductId);
	}

	private void UpdateSubscriptionsTabText()
	{
		// Tab 0 is the subscriptions tab; the guard avoids indexing before the tabs (and their host)
		// are made, since Localize runs from base constructors too.
		if (tabHost?.TabStrip.TabItems.Count > 0)
		{
			// For example, 5 categories gives "Subscriptions (5)" with the localized label.
			string text = $"{(global::Charting.Localization2.Translate("panel.Products.Tab.Subscriptions"))} ({subscriptionsPanel.CategoryCount})";
			tabHost.TabStrip.TabItems[0].Text = text;
			tabHost.TabStrip.Invalidate();
		}
	}

	/// <summary>
	/// Confirmations start enabled once per process.
	/// </summary>
	static ProductsPanel()
	{
		showConfirmations = true;
	}
}
