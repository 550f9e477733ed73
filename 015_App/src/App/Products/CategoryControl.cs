/*
 * A collapsible group that shows one category's product cards in a scrolling list under a header
 * reading the category name and card count. Cards are created, found by product id, updated and
 * disposed through the scroller panel's control collection, and the header text is rebuilt after
 * each add or remove. A card's action button is passed outward as ProductActionClick with that
 * card's product id, and toggling the header hides or shows the list, resizes the control and
 * raises CollapsedChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using Controls2;
using Resources;
using TradeLogic.Common;
using TradeLogic.Products;
using Product = EntitlementSubscriptions.ProductEntitlement;

namespace App.Products
{
    [ScreenName("ProductsCategoryControl")]
    public class CategoryControl : UserControl, IThemeable, ILocalizable, CellBase
    {
        /// <summary>
        /// The header height alone is the collapsed height; expanded, the control is 24 + 166 = 190
        /// pixels tall.
        /// </summary>
        private const int CategoryHeaderHeight = 24;
        private const int ListHeight = 166;

        private System.ComponentModel.IContainer components = null;
        private CategoryHeaderPanel categoryHeaderPanel;
        private ScrollerPanel scrollerPanel;

        public event Action<int> ProductActionClick;
        public event EventHandler CollapsedChanged;
        /// <summary>
        /// InitializeComponent must run before the handler subscription, because it creates both
        /// panels; the first header text shows a count of 0.
        /// </summary>
        public CategoryControl(string category)
        {
            Guid = GuidFactory.NewGuid();
            InitializeComponent();
            categoryHeaderPanel.OnCollapsedChanged += CategoryHeaderPanel_OnCollapsedChanged;
            Category = category;
            UpdateCategoryControlHeaderText();
            ThemeChanged();
        }
        public string Category { get; private set; }
        /// <summary>
        /// Counts every control in the scroller, not only product cards.
        /// </summary>
        public int ProductCount
        {
            get { return scrollerPanel.GetControlsCollection().Count; }
        }
        public bool IsCollapsed
        {
            get { return categoryHeaderPanel.Collapsed; }
            set { categoryHeaderPanel.Collapsed = value; }
        }
        public void AddProduct(Product product)
        {
            ProductCardControl cardControl = new ProductCardControl(product);
            cardControl.ActionButtonClick += CardControl_OnClick;
            scrollerPanel.GetControlsCollection().Add(cardControl);
            UpdateCategoryControlHeaderText();
        }
        /// <summary>
        /// An unknown id does nothing; the handler is detached before disposal so the removed card
        /// keeps no reference back to this control.
        /// </summary>
        public void RemoveProduct(int productId)
        {
            ProductCardControl card = scrollerPanel.GetControlsCollection().OfType<ProductCardControl>().FirstOrDefault(cardControl => cardControl.ProductId == productId);
            if (card != null)
            {
                card.ActionButtonClick -= CardControl_OnClick;
                scrollerPanel.GetControlsCollection().Remove(card);
                card.Dispose();
                UpdateCategoryControlHeaderText();
            }
        }
        /// <summary>
        /// An id with no card here is ignored; this never adds a card.
        /// </summary>
        public void UpdateProduct(Product product)
        {
            ProductCardControl card = scrollerPanel.GetControlsCollection().OfType<ProductCardControl>().FirstOrDefault(cardControl => cardControl.ProductId == product.ProductId);
            if (card != null)
            {
                card.ApplyProduct(product, true);
            }
        }
        public bool ContainsProduct(int productId)
        {
            return scrollerPanel.GetControlsCollection().OfType<ProductCardControl>().Any(cardControl => cardControl.ProductId == productId);
        }
        public void ThemeChanged()
        {
            scrollerPanel.ThemeChanged();
            categoryHeaderPanel.ThemeChanged();
        }
        /// <summary>
        /// Only child controls implementing ILocalizable are localized again.
        /// </summary>
        public void Localize()
        {
            categoryHeaderPanel.Font = AppContext2.Instance.CurrentTradeFont().Bold();
            foreach (ILocalizable localizableControl in scrollerPanel.GetControlsCollection().OfType<ILocalizable>())
            {
                localizableControl.Localize();
            }
        }
        private void UpdateCategoryControlHeaderText()
        {
            categoryHeaderPanel.Text = $"{Category} ({ProductCount})";
        }
        /// <summary>
        /// Senders that are not product cards are ignored.
        /// </summary>
        private void CardControl_OnClick(object sender, EventArgs e)
        {
            if (sender is ProductCardControl cardControl)
            {
                ProductActionClick?.Invoke(cardControl.ProductId);
            }
        }
        private void CategoryHeaderPanel_OnCollapsedChanged(object sender, EventArgs e)
        {
            // With the header expanded, the list becomes visible and Height becomes 190;
            // collapsed, it becomes 24.
            scrollerPanel.Visible = !categoryHeaderPanel.Collapsed;
            Height = CategoryHeaderHeight + (scrollerPanel.Visible ? ListHeight : 0);
            CollapsedChanged?.Invoke(this, EventArgs.Empty);
        }
        public string Guid { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The fill panel is added before the top-docked header so the header is docked first and
        /// the list takes the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            categoryHeaderPanel = new CategoryHeaderPanel();
            scrollerPanel = new ScrollerPanel();
            categoryHeaderPanel.SuspendLayout();
            SuspendLayout();
            categoryHeaderPanel.Dock = DockStyle.Top;
            categoryHeaderPanel.Location = new Point(0, 0);
            categoryHeaderPanel.Name = "categoryHeaderPanel";
            categoryHeaderPanel.Size = new Size(112, 24);
            categoryHeaderPanel.TabIndex = 0;
            categoryHeaderPanel.Text = "categoryHeaderPanel";
            scrollerPanel.Dock = DockStyle.Fill;
            scrollerPanel.Location = new Point(0, 35);
            scrollerPanel.Name = "scrollerPanel";
            scrollerPanel.Size = new Size(150, 166);
            scrollerPanel.TabIndex = 1;
            Controls.Add(scrollerPanel);
            Controls.Add(categoryHeaderPanel);
            Name = "ProductsCategoryControl";
            Size = new Size(150, 24);
            categoryHeaderPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
