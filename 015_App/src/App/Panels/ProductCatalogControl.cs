/*
 * Shows entitlement products grouped into collapsible category controls, one per exchange value,
 * stacked in a scrollable panel under a filter combo box. UpdateProduct handles each product
 * change. It checks the product against visibility and the selected filter, then adds it to a
 * category, moves it between categories, updates it in place or removes it. Any category left
 * empty is dropped, and a painted placeholder replaces the list once no products remain. Collapse
 * states are kept per filter value and category name, saved on each collapse change and reapplied
 * when the filter changes or RefreshCategoryStates runs. Theme and localization calls are passed
 * on to every child category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Products;
using Core2;
using __ndf3d9b4d0c7082d49524e2dd;
using Product = EntitlementSubscriptions.ProductEntitlement;

namespace App.Panels
{
    [Controls2.ScreenName("ProductCatalougeControl")]
    public class ProductCatalogControl : UserControl
        , Resources.IThemeable
        , global::Charting.ILocalizable
    {
        #region Fields
        private Image infoIcon;
        private Font emptyFont;
        private SolidBrush textBrush;
        private StringFormat placeholderFormat;
        private string emptyText;
        /// <summary>
        /// Filter whose collapse-state dictionary Save and Restore use; it changes only in the
        /// combo box handler and holds the enum default DISPLAY_ALL until then.
        /// </summary>
        private CatalougeOperationType selectedFilter;
        /// <summary>
        /// Outer key is the filter value, inner key the category name, and the value says whether
        /// that category is collapsed. All four filter keys are created in the constructor, so the
        /// indexer lookups in Save and Restore never miss.
        /// </summary>
        private Dictionary<CatalougeOperationType, Dictionary<string, bool>> categoryCollapseStates;
        private IContainer components;
        private AdvancedControls.AdvancedScrollablePanel scrollablePanel;
        private Panel placeHolderPanel;
        private AdvancedControls.AdvancedPanel topPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox filterComboBox;
        #endregion

        #region Events

        /// <summary>
        /// Raised with the product id when any category's product action button is clicked,
        /// forwarded from each category's own event.
        /// </summary>
        public event Action<int> ProductActionClick;
        /// <summary>
        /// Raised on every filter selection change, before selectedFilter is updated and before the
        /// new filter's collapse states are applied.
        /// </summary>
        public event Action FilterChanged;
        #endregion

        #region Public properties
        /// <summary>
        /// Total of ProductCount over all category controls, so it counts products shown rather
        /// than categories. For example, two categories holding 3 and 2 products give 5, and zero
        /// switches on the placeholder.
        /// </summary>
        public int CategoryCount
        {
            get
            {
                return scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().Sum(category => category.ProductCount);
            }
        }
        #endregion

        /// <summary>
        /// The combo items store these numeric values, and Localize uses each value's description
        /// as a translation key.
        /// </summary>
        private enum CatalougeOperationType
        {
            DISPLAY_ALL = 0,
            AVAILABLE_TO_BUY,
            AVAILABLE_TO_RENT,
            AVAILABLE_TO_RENT_BUT_EXPIRED
        }

        /// <summary>
        /// Order matters: InitializeUi creates the combo box that ApplyFilter fills, the collapse
        /// dictionaries must exist before any selection change restores states, and ThemeChanged
        /// and Localize then set the icon, brush, font and text the placeholder painter needs.
        /// </summary>
        public ProductCatalogControl()
        {
            placeholderFormat = new StringFormat()
            {
                LineAlignment = StringAlignment.Center,
                Alignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };

            categoryCollapseStates = new Dictionary<CatalougeOperationType, Dictionary<string, bool>>()
            {
                { CatalougeOperationType.DISPLAY_ALL, new Dictionary<string, bool>() },
                { CatalougeOperationType.AVAILABLE_TO_BUY, new Dictionary<string, bool>() },
                { CatalougeOperationType.AVAILABLE_TO_RENT, new Dictionary<string, bool>() },
                { CatalougeOperationType.AVAILABLE_TO_RENT_BUT_EXPIRED, new Dictionary<string, bool>() },
            };

            InitializeUi();
            ApplyFilter();
            ThemeChanged();
            Localize();
        }

        #region Public
        /// <summary>
        /// Reapplies the current filter's saved collapse states with the content panel's layout
        /// suspended, so the categories' size changes do not each trigger a relayout.
        /// </summary>
        public void RefreshCategoryStates()
        {
            scrollablePanel.GetContentPanel().SuspendLayout();

            RestoreCategoryExpandedStates();

            scrollablePanel.GetContentPanel().ResumeLayout();
        }

        public void RebuildCategories()
        {
            // ToList copies the collection first, because removing controls while enumerating
            // Controls itself would break the enumeration.
            foreach (CategoryControl categoryControl in scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().ToList())
            {
                DisposeAndRemoveCategoryControl(categoryControl);
            }
            // With every category gone the product count is zero, so this always shows the
            // placeholder.
            UpdateNoDataPlaceholderVisibility();
        }

        /// <summary>
        /// Reads colours from the current theme, recreates the info icon and text brush used by the
        /// placeholder painter, then passes the change to each themeable child of the content
        /// panel.
        /// </summary>
        public void ThemeChanged()
        {
            Color backColor;
            scrollablePanel.SetBackColor(backColor = AppContext2.Instance.ThemeColors.Colors.ProductsCatalougeBackgroundColor);
            BackColor = backColor;
            topPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.ProductsCatalougeHeaderBackgroundColor;
            topPanel.BottomBorder.OuterColor = AppContext2.Instance.ThemeColors.Colors.ProductsCatalougeBackgroundColor;

            infoIcon = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png");
            textBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.TableForeColor);

            foreach (var themeableControl in scrollablePanel.GetContentPanel().Controls.OfType<Resources.IThemeable>())
            {
                themeableControl.ThemeChanged();
            }
        }

        /// <summary>
        /// Reloads the placeholder text and font, then retitles each combo item in place.
        /// </summary>
        public void Localize()
        {
            emptyText = global::Charting.Localization2.Translate("panel.Products.EmptyCatalougePlaceholder");
            emptyFont = global::AppHost.AppContext2.GetInstance().FontList.GetLabelFont();

            for (int i = 0; i < filterComboBox.Items.Count; i++)
            {
                var item = (com.TalnoNor.Trading.util.Utils.ComboItem)filterComboBox.Items[i];
                // Casts the item's stored value back to the filter enum and uses its description
                // as the translation key; item order and values stay as ApplyFilter left them.
                var enumName = global::Core.Enums.EnumDescriptionExtensions.GetDescription<CatalougeOperationType>((CatalougeOperationType)item.value);
                item.Text = global::Charting.Localization2.Translate(enumName);
            }

            foreach (var localizableControl in scrollablePanel.GetContentPanel().Controls.OfType<global::Charting.ILocalizable>())
            {
                localizableControl.Localize();
            }
        }
        #endregion

        #region Product operations
        /// <summary>
        /// There are three cases. A product already shown that still passes the filter is updated,
        /// and moved if its exchange changed. A product shown that no longer passes is removed, for
        /// example when its IsVisible turns false. A product not shown yet is added only if it
        /// passes.
        /// </summary>
        public void UpdateProduct(Product product)
        {
            if (CategoryControlExists(product.ProductId))
            {
                if (ProductMatchesFilter(product))
                {
                    UpdateProductInCategory(product);
                }
                else
                {
                    RemoveProductFromCategory(product.ProductId);
                }
            }
            else
            {
                AddProductIntoNewCategory(product);
            }
            UpdateNoDataPlaceholderVisibility();
        }

        private void AddProductIntoNewCategory(Product product)
        {
            if (!ProductMatchesFilter(product))
            {
                return;
            }

            // Categories are matched by exact equality of their name with the product's exchange;
            // a new control is created, docked to the top and wired to the forwarding handlers
            // only when none matches.
            var categoryControl = scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().FirstOrDefault(control => control.Category == product.Exchange);
            if (categoryControl == null)
            {
                categoryControl = new CategoryControl(product.Exchange) { Dock = System.Windows.Forms.DockStyle.Top};
                categoryControl.ProductActionClick += ProductActionButtonClick;
                categoryControl.CollapsedChanged += CategoryExpandedStateChanged;

                scrollablePanel.GetContentPanel().Controls.Add(categoryControl);
                // Controls.Add appends the control. Top docking lays controls out in reverse
                // collection order, so moving it to its index in the descending name sort places
                // it in name order on screen.
                int newCategoryIndex = GetIndexPositionOfCategoryControl(categoryControl);
                scrollablePanel.GetContentPanel().Controls.SetChildIndex(categoryControl, newCategoryIndex);
            }
            categoryControl.AddProduct(product);
        }

        private void UpdateProductInCategory(Product product)
        {
            // A product is looked up by id, not by exchange, so a product whose exchange changed
            // is still found in its old category.
            var categoryControl = scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().FirstOrDefault(control => control.ContainsProduct(product.ProductId));
            if (categoryControl != null)
            {
                // On an exchange change, the product is removed and its old category dropped if
                // empty. It is then re-added through AddProductIntoNewCategory, which finds or
                // creates the category for the new exchange. Nothing happens when no category
                // holds the id.
                if (categoryControl.Category != product.Exchange)
                {
                    categoryControl.RemoveProduct(product.ProductId);
                    if (categoryControl.ProductCount == 0)
                    {
                        DisposeAndRemoveCategoryControl(categoryControl);
                    }
                    AddProductIntoNewCategory(product);
                }
                else
                {
                    categoryControl.UpdateProduct(product);
                }
            }
        }

        /// <summary>
        /// Removes the product from whichever category holds it and drops that category once its
        /// count reaches zero.
        /// </summary>
        private void RemoveProductFromCategory(int productId)
        {
            var categoryControl = scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().FirstOrDefault(control => control.ContainsProduct(productId));
            if (categoryControl != null)
            {
                categoryControl.RemoveProduct(productId);
                if (categoryControl.ProductCount == 0)
                {
                    DisposeAndRemoveCategoryControl(categoryControl);
                }
            }
        }

        /// <summary>
        /// True when any category currently holds the product id.
        /// </summary>
        private bool CategoryControlExists(int productId)
        {
            return scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().Any(control => control.ContainsProduct(productId));
        }
        #endregion

        #region Events
        /// <summary>
        /// Fallback when nothing is saved for the current filter: expands only the last category in
        /// the collection and leaves the others as they are.
        /// </summary>
        private void ClearCollapseVisibilityFlagOfLastCategory()
        {
            var lastCategory = scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().LastOrDefault();
            if (lastCategory != null)
            {
                lastCategory.IsCollapsed = false;
            }
        }

        private void ProductActionButtonClick(int productId)
        {
            ProductActionClick?.Invoke(productId);
        }

        private void CategoryExpandedStateChanged(object sender, EventArgs e)
        {
            // Senders that are not CategoryControl are ignored; the state is saved under the
            // current filter.
            var categoryControl = sender as CategoryControl;
            if (categoryControl != null)
            {
                SaveCurrentCategoryExpandedState(categoryControl.Category, categoryControl.IsCollapsed);
            }
        }

        private void OnFilterComboboxChange(object sender, EventArgs e)
        {
            scrollablePanel.GetContentPanel().SuspendLayout();

            FilterChanged?.Invoke();
            selectedFilter = Bindings2.ComboBoxHelper.GetSelectedValue<CatalougeOperationType>(filterComboBox);
            RestoreCategoryExpandedStates();

            scrollablePanel.GetContentPanel().ResumeLayout();
        }
        #endregion

        #region Placeholder Drawing
        /// <summary>
        /// Centers the icon and text on one line when they fit. For example, a 600 pixel wide area
        /// and 300 pixel text give x = (600 - 300 - 42) / 2 = 129; the icon is drawn there 16
        /// pixels above the middle and the text 42 pixels to its right. When x is zero or less,
        /// only the text is drawn, centered in the whole area and trimmed with an ellipsis.
        /// </summary>
        private void DrawNoDataPlaceholder(object sender, PaintEventArgs e)
        {
            var noDataStringWidthFullLine = (int)e.Graphics.MeasureString(emptyText, emptyFont).Width;
            const int IconWidthWithPadding = 42;
            var xPositionForFulLine = (e.ClipRectangle.Width - noDataStringWidthFullLine - IconWidthWithPadding) / 2;
            if (xPositionForFulLine > 0)
            {
                e.Graphics.DrawImageUnscaled(infoIcon, xPositionForFulLine, (e.ClipRectangle.Height / 2) - 16);
                e.Graphics.DrawString(emptyText, emptyFont, textBrush, xPositionForFulLine + IconWidthWithPadding, (e.ClipRectangle.Height / 2) - (emptyFont.Height / 2));
                return;
            }
            e.Graphics.DrawString(emptyText, emptyFont, textBrush, e.ClipRectangle, placeholderFormat);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Refills the combo box with the filter values and selects DISPLAY_ALL; if that changes
        /// the selected index, SelectedIndexChanged runs the change handler.
        /// </summary>
        private void ApplyFilter()
        {
            filterComboBox.Items.Clear();
            Bindings2.ComboBoxHelper.gfr<CatalougeOperationType>(filterComboBox);
            Bindings2.ComboBoxHelper.SelectItem(filterComboBox, CatalougeOperationType.DISPLAY_ALL);
        }

        /// <summary>
        /// Hidden products never match. Otherwise the filter currently selected in the combo box,
        /// read directly rather than from selectedFilter, picks the product check, and DISPLAY_ALL
        /// or any other value accepts every product.
        /// </summary>
        private bool ProductMatchesFilter(Product entitlementProduct)
        {
            if (!entitlementProduct.IsVisible)
            {
                return false;
            }

            switch (Bindings2.ComboBoxHelper.GetSelectedValue<CatalougeOperationType>(filterComboBox))
            {
                case CatalougeOperationType.AVAILABLE_TO_RENT_BUT_EXPIRED:
                    return entitlementProduct.__n85ff1bc212ffb37eb6d0ed08();
                case CatalougeOperationType.AVAILABLE_TO_BUY:
                    return entitlementProduct.__n6b2814003890fc2e36aecfae();
                case CatalougeOperationType.AVAILABLE_TO_RENT:
                    return entitlementProduct.__n7fc2de9be2a82a36744490af();
                default:
                    return true;
            }
        }

        /// <summary>
        /// Unsubscribes both handlers before removing the control from the content panel, so a
        /// removed category no longer raises events into this control.
        /// </summary>
        private void DisposeAndRemoveCategoryControl(CategoryControl categoryControl)
        {
            categoryControl.CollapsedChanged -= CategoryExpandedStateChanged;
            categoryControl.ProductActionClick -= ProductActionButtonClick;
            scrollablePanel.GetContentPanel().Controls.Remove(categoryControl);
        }

        /// <summary>
        /// Exactly one of the two panels is visible: the list when at least one product is shown,
        /// the placeholder otherwise.
        /// </summary>
        private void UpdateNoDataPlaceholderVisibility()
        {
            bool messageVisibility = CategoryCount == 0;
            scrollablePanel.Visible = !messageVisibility;
            placeHolderPanel.Visible = messageVisibility;
        }

        /// <summary>
        /// Adds or overwrites the entry for this category under the current filter.
        /// </summary>
        private void SaveCurrentCategoryExpandedState(string category, bool  isCollapsed)
        {
            categoryCollapseStates[selectedFilter][category] = isCollapsed;
        }

        /// <summary>
        /// Applies each saved state whose category name matches a control; categories with no saved
        /// entry keep their current state.
        /// </summary>
        private void RestoreCategoryExpandedStates()
        {
            var savedExpandedStates = categoryCollapseStates[selectedFilter];
            if (savedExpandedStates.Count == 0)
            {
                ClearCollapseVisibilityFlagOfLastCategory();
                return;
            }

            foreach (var categoryControl in scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>())
            {
                bool isCollapsed;
                if (savedExpandedStates.TryGetValue(categoryControl.Category, out isCollapsed))
                {
                    categoryControl.IsCollapsed = isCollapsed;
                }
            }
        }

        /// <summary>
        /// Returns the control's position among all categories sorted by name in descending order
        /// with string.CompareTo. For names B, A and C the order is C, B, A, so A gets index 2.
        /// </summary>
        private int GetIndexPositionOfCategoryControl(CategoryControl categoryControl)
        {
            var sortedCategoriesList = scrollablePanel.GetContentPanel().Controls.OfType<CategoryControl>().ToList();
            sortedCategoriesList.Sort((x, y) => y.Category.CompareTo(x.Category));
            return sortedCategoriesList.IndexOf(categoryControl);
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose call, and only when
            // one was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Ui Init
        /// <summary>
        /// Builds the child controls by hand; the placeholder starts hidden.
        /// </summary>
        private void InitializeUi()
        {
            scrollablePanel = new AdvancedControls.AdvancedScrollablePanel();
            placeHolderPanel = new System.Windows.Forms.Panel();
            topPanel = new AdvancedControls.AdvancedPanel();
            filterComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            SuspendLayout();
            // 
            // placeHolderPanel
            // 
            placeHolderPanel.Name = "placeHolderPanel";
            placeHolderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            placeHolderPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawNoDataPlaceholder);
            placeHolderPanel.Visible = false;
            // 
            // scrollablePanel
            // 
            scrollablePanel.AutoScroll = true;
            scrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            scrollablePanel.EnableScrollDoubleBuffered(true);
            scrollablePanel.Location = new System.Drawing.Point(0, 0);
            scrollablePanel.Margin = new System.Windows.Forms.Padding(0);
            scrollablePanel.Name = "scrollablePanel";
            scrollablePanel.Size = new System.Drawing.Size(150, 150);
            scrollablePanel.TabIndex = 0;
            // 
            // topPanel
            // 
            topPanel.Controls.Add(filterComboBox);
            topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            topPanel.Location = new System.Drawing.Point(0, 0);
            topPanel.Margin = new System.Windows.Forms.Padding(0);
            topPanel.Name = "topPanel";
            topPanel.Size = new System.Drawing.Size(150, 31);
            topPanel.TabIndex = 0;
            // 
            // filterComboBox
            // 
            filterComboBox.Name = "filterCombobox";
            filterComboBox.Location = new System.Drawing.Point(16, 2);
            filterComboBox.Size = new System.Drawing.Size(200, 25);
            filterComboBox.SelectedIndexChanged += new System.EventHandler(this.OnFilterComboboxChange);

            // The fill panels are added first and the top panel last; docking handles the
            // last-added control first, so the header strip is reserved before the fill panels
            // take the remaining space.
            Controls.Add(placeHolderPanel);
            Controls.Add(scrollablePanel);
            Controls.Add(topPanel);
            Name = "ProductCatalougeControl";
            Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            ResumeLayout(false);
        }
        #endregion
    }
}
