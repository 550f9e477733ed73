/*
 * Holds a vertical, scrollable stack of collapsible cards of type T, with an instrument-type
 * carousel above them that acts as a filter. Inserting, removing and collapsing all stack the
 * cards with a 7-pixel gap and try to keep the scroll position steady by shifting it by the height
 * that was added or removed. Cards whose Type does not match the selected carousel entry are never
 * inserted, and a default-type entry, added at construction, matches every card. UpdateHeigh works
 * like an accordion: with collapse set it collapses every other expanded card. Card collapse
 * events are passed on through ItemCollapsedStateChanged, and theme and localization calls are
 * forwarded to every card.
 */
using cl;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using j;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using Items;
using ICollapsibleItem = Collapsible.ICollapsible;
using IItemListControl = Collapsible.IHeightCoordinator;
using ILocalizableControl = Charting.ILocalizable;
using IThemeble = Resources.IThemeable;
using TypedItemFilter = Carousel.CarouselInstrumentItem;

namespace TradingIdeas2
{
    // The list's scroll panel as the base panel it marks as the content area (IdeaListNames.IsContentPanel).
    using PanelBase = AdvancedControls.AdvancedPanel;

    [ScreenName("TradingIdeasListControl")]
    internal class TradingIdeasListControl<T> : UserControl, IItemListControl,
        ILocalizableControl,
        IThemeble,
        CellBase
        where T : UserControl, ICollapsibleItem,
        ILocalizableControl, IThemeble, ITypedItem<InstrumentTypeEnum>
    {
        private string guid;
        /// <summary>
        /// The order in this list is the display order, and it holds only cards that passed the
        /// filter when they were inserted.
        /// </summary>
        private List<T> items = new List<T>();
        private AdvancedControls.AdvancedScrollablePanel mainPanel;
        private Control parentControl;
        private CarouselControl<InstrumentTypeEnum> carousel;
        /// <summary>
        /// Read once at construction; it picks the left offset of the cards (8 or 11) and the
        /// colour set in ThemeChanged.
        /// </summary>
        private bool isAnalyst;
        private IContainer components = null;

        public string Guid => guid;
        public event Action<ICollapsibleItem> ItemCollapsedStateChanged;

        /// <summary>
        /// Subscriptions are forwarded to the carousel's SelectionChanged, and the carousel exists
        /// from InitializeComponent onward.
        /// </summary>
        public event Action<ITypedItem<InstrumentTypeEnum>> CarouselChanged
        {
            add
            {
                if (carousel != null)
                    carousel.SelectionChanged += value;
            }
            remove
            {
                if (carousel != null)
                    carousel.SelectionChanged -= value;
            }
        }

        public TradingIdeasListControl(Control parent)
        {
            guid = GuidFactory.NewGuid();
            isAnalyst = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING_IDEAS_ANALYST");
            parentControl = parent;

            InitializeComponent();
            mainPanel.ContentAutoScroll = true;
            mainPanel.GetVerticalScrollBar().EnableMouseWheel(true);
            mainPanel.GetVerticalScrollBar().EnableAutoHide(true);
            mainPanel.IsContentPanel = true;
            // The default-type entry acts as the match-all choice, because MatchesFilter treats a
            // default selection as matching any card.
            carousel.AddItem(new TypedItemFilter(new InstrumentTypeEnum()));
        }

        public void ShowCarouselItem(T value)
        {
            carousel.AddItem(new TypedItemFilter(value.Type));
            // Visibility is worked out again after each change to the entries.
            carousel.Visible = FilterVisible;
        }

        public void HideCarouselItem(T ctrl)
        {
            carousel.RemoveItem(new TypedItemFilter(ctrl.Type));
            carousel.Visible = FilterVisible;
        }

        /// <summary>
        /// The carousel shows only when the localizer flag is false and it has more than two
        /// entries, counting the default one, so the default entry plus one type keeps it hidden.
        /// </summary>
        private bool FilterVisible => 
            !Localizer.GetBoolean("panel.tradingIdeasV2.CarouselControlVisibility") && carousel.ItemCount > 2;

        private bool MatchesFilter(T value)
        {
            if (carousel?.SelectedItem != null)
            {
                // A selected non-default type needs an exact Type match, while no selection or the
                // default entry matches everything.
                if (!carousel.SelectedItem.Type.Equals(default(InstrumentTypeEnum)))
                    return carousel.SelectedItem.Type == value.Type;
            }
            return true;
        }

        private void OnCarouselVisibleChanged(object sender, EventArgs e)
        {
            // The top padding is 8 pixels with the carousel visible and 14 without it.
            mainPanel.Padding = carousel.Visible ? new Padding(0, 8, 0, 0) : new Padding(0, 14, 0, 0);
        }

        public void InsertItem(int index, T value)
        {
            try
            {
                // A card that does not match is dropped without being added, so it will not appear
                // if the filter changes later.
                if (!MatchesFilter(value))
                    return;

                LayoutSuspender.BeginUpdateControl(this);

                // The current scroll value is saved, and the scrollbar is moved to its middle
                // position, which is the start for the first stacking pass.
                int scrollPos = mainPanel.GetVerticalScrollBar().Value;
                int middlePos = mainPanel.GetVerticalScrollBar().GetMiddlePosition();
                mainPanel.GetVerticalScrollBar().Value = middlePos;

                int currentTop = middlePos;
                int length = isAnalyst ? 8 : 11;

                // When index falls inside the list, the loop runs one extra time because the new
                // card is inserted partway through. With 3 cards and index 1, count is 4, and at
                // i=1 the new card becomes items[1] before it is placed.
                int count = index < items.Count ? items.Count + 1 : items.Count;
                for (int i = 0; i < count; i++)
                {
                    if (index is int n && n == i)
                        InsertIntoList(index, value);

                    T child = items[i];
                    child.Location = new Point(length, currentTop);
                    currentTop += child.Collapsed ? child.CollapsedHeight : child.ExpandedHeight;
                    // The 7-pixel gap between cards, used in every stacking pass.
                    currentTop += 7;
                }

                // For an append (index at or beyond Count), the card is added only after the first
                // pass, so only the second pass below places it.
                if (index >= items.Count)
                    InsertIntoList(index, value);

                // If the list was scrolled, the scroll is restored shifted by the new card's
                // collapsed height, but only when the result lies strictly between the scroll
                // minimum and maximum.
                if (scrollPos != mainPanel.GetScrollHost().VerticalScroll.Minimum)
                {
                    int visiblePos = scrollPos + items[index].CollapsedHeight;
                    if (visiblePos > mainPanel.GetScrollHost().VerticalScroll.Minimum && visiblePos < mainPanel.GetScrollHost().VerticalScroll.Maximum)
                        mainPanel.GetVerticalScrollBar().Value = visiblePos;
                }

                // The second pass places only the new card, starting from the current
                // AutoScrollPosition.Y and adding the height plus 7 of every card before it.
                int lastTop = mainPanel.GetScrollHost().AutoScrollPosition.Y;

                for (int i = 0; i < items.Count; i++)
                {
                    var child = items[i];
                    if (i == index)
                    {
                        items[index].Location = new Point(length, lastTop);
                        break;
                    }

                    lastTop += child.Collapsed ? child.CollapsedHeight : child.ExpandedHeight;
                    lastTop += 7;
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user and not thrown, and the finally block still resumes
                // layout.
                Utils.ShowException(e);
            }
            finally
            {
                LayoutSuspender.EndUpdateControl(this);
            }
        }

        private void InsertIntoList(int index, T value)
        {
            // Worked out before inserting, this equals the card's final position: with 3 cards and
            // index 10, it is 3, the index after Add.
            int widthIndex = index < items.Count ? index : items.Count;

            if (index < items.Count)
                items.Insert(index, value);
            else
                items.Add(value);

            value.CollapsedStateChanged += OnItemCollapsedStateChanged;
            // The width is set before the card joins the panel, so it is first shown at list
            // width.
            RefreshItemWidth(widthIndex);
            mainPanel.GetContentControls().Add(value);
        }

        private void OnItemCollapsedStateChanged(ICollapsibleItem control)
        {
            ItemCollapsedStateChanged?.Invoke(control);
        }

        public int AddItem(T value)
        {
            InsertItem(items.Count, value);
            // Returns the count after insertion, not the card's index, and the count is unchanged
            // when the filter dropped the card.
            return items.Count;
        }

        public void RemoveItem(int index, bool updateCarouselControl = true)
        {
            if (index < 0 || index >= items.Count)
                return;

            int scrollPos = mainPanel.GetVerticalScrollBar().Value;

            // The first expanded card is kept when its CanRemoveExpanded is false. Instead it is
            // marked CanRemoveCollapsed, and UpdateHeigh removes it once it is collapsed.
            IEnumerable<T> expanded = items.Where(x => !x.Collapsed);
            if (expanded.Count() > 0)
            {
                int firstIndex = items.IndexOf(expanded.First());
                if (firstIndex == index && !items[index].CanRemoveExpanded)
                {
                    items[index].CanRemoveCollapsed = true;
                    return;
                }
            }

            // True when the scroll offset is less than the summed height of all cards, that is,
            // when the offset lies inside the content.
            bool visiblePrevious = false;
            if (scrollPos > 0)
            {
                int currentScroll = scrollPos;
                foreach (var child in items)
                    currentScroll -= child.Height;

                visiblePrevious = currentScroll < 0;
            }

            LayoutSuspender.BeginUpdateControl(this);

            ICollapsibleItem current = items[index];
            // The panel's content collection holds plain Controls, so the matching child is found
            // by hash code.
            int hashCode = current.GetHashCode();
            items.RemoveAt(index);
            current.CollapsedStateChanged -= OnItemCollapsedStateChanged;

            foreach (Control child in mainPanel.GetContentControls())
            {
                if (child is ICollapsibleItem collapsed && collapsed.GetHashCode() == hashCode)
                {
                    mainPanel.GetContentControls().Remove(child);

                    // RemoveAllItems passes false, so the carousel entries stay.
                    if (!updateCarouselControl)
                        break;

                    HideCarouselItem((T)child);
                    break;
                }
            }

            // Stacks the remaining cards again without collapsing any, and first removes any card
            // still waiting with CanRemoveCollapsed.
            UpdateHeigh(current, false);

            // The scroll moves up by the removed card's collapsed height, within the same strict
            // bounds as insertion.
            int nextHeight = scrollPos - current.CollapsedHeight;
            if (visiblePrevious && nextHeight > mainPanel.GetScrollHost().VerticalScroll.Minimum && nextHeight < mainPanel.GetScrollHost().VerticalScroll.Maximum)
            {
                mainPanel.GetVerticalScrollBar().Value = nextHeight;
            }

            LayoutSuspender.EndUpdateControl(this);
        }

        public void RemoveAllItems()
        {
            if (items.Count == 0)
                return;

            // Going backwards keeps the lower indexes valid. Collapsing first means the card can't
            // be the first expanded one, so RemoveItem does not hold it back, and each card is
            // disposed after removal.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                T current = items[i];
                if (!current.Collapsed)
                {
                    current.Collapsed = true;
                }
                RemoveItem(i, false);
                current.Dispose();
            }
        }

        /// <summary>
        /// The setter replaces only the list entry: the panel's controls and the collapse
        /// subscription are left as they were.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }

        public int ItemCount => items.Count;

        public void InvalidateParent()
        {
            this.Refresh();
            parentControl?.Refresh();
        }

        /// <summary>
        /// This method first removes the first card that is both collapsed and marked
        /// CanRemoveCollapsed, then returns, because RemoveItem calls back here to restack.
        /// Otherwise it stacks every card from AutoScrollPosition.Y and keeps each card's X
        /// position.
        /// </summary>
        public void UpdateHeigh(ICollapsibleItem inside, bool collapse)
        {
            try
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].CanRemoveCollapsed && items[i].Collapsed)
                    {
                        RemoveItem(i, true);
                        return;
                    }
                }

                int currentHeight = mainPanel.GetScrollHost().AutoScrollPosition.Y;
                int oldScrollPos = mainPanel.GetVerticalScrollBar().Value;

                int? firstCollapsed = null;
                int? lastExpanded = null;

                for (int i = 0; i < items.Count; i++)
                {
                    T child = items[i];
                    if (collapse && !child.Collapsed && inside != child)
                    {
                        child.Collapsed = true;
                        // After the loop this holds the highest index collapsed in this pass, and
                        // lastExpanded holds the highest index still expanded.
                        firstCollapsed = i;
                    }
                    child.Location = new Point(child.Location.X, currentHeight);
                    currentHeight += child.Collapsed ? child.CollapsedHeight : child.ExpandedHeight;
                    currentHeight += 7;

                    if (!child.Collapsed)
                        lastExpanded = i;
                }

                if (!collapse)
                    return;

                if (!firstCollapsed.HasValue)
                    return;

                if (!lastExpanded.HasValue)
                    return;

                // The scroll changes only when a card collapsed above the card still expanded,
                // since only then does content above the view shrink.
                if (firstCollapsed.Value > lastExpanded.Value)
                    return;

                // The scroll moves up by the collapsed card's lost height: with scroll 500,
                // expanded height 300 and collapsed height 60, the new value is 260. Values out of
                // range are clamped, and a value exactly at the minimum or maximum leaves the
                // scroll unchanged.
                int proba = oldScrollPos - (items[firstCollapsed.Value].ExpandedHeight - items[firstCollapsed.Value].CollapsedHeight);
                if (proba > mainPanel.GetScrollHost().VerticalScroll.Minimum && proba < mainPanel.GetScrollHost().VerticalScroll.Maximum)
                {
                    mainPanel.GetVerticalScrollBar().Value = proba;
                }
                else if(proba < mainPanel.GetScrollHost().VerticalScroll.Minimum)
                {
                    mainPanel.GetVerticalScrollBar().Value = mainPanel.GetScrollHost().VerticalScroll.Minimum;
                }
                else if(proba > mainPanel.GetScrollHost().VerticalScroll.Maximum)
                {
                    mainPanel.GetVerticalScrollBar().Value = mainPanel.GetScrollHost().VerticalScroll.Maximum;
                }
            }
            catch { }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Widths are refreshed on showing because the control or scrollbar width may have
            // changed while it was hidden.
            if (Visible)
                RefreshItemWidths();
        }

        public void RefreshItemWidths()
        {
            for (int i = 0; i < items.Count; i++)
                RefreshItemWidth(i);
        }

        private void RefreshItemWidth(int index)
        {
            if (mainPanel == null)
                return;

            if (index < 0 || index >= items.Count)
                return;

            Control scrollBar = mainPanel.GetVerticalScrollBar();
            int vsw = scrollBar.Visible ? scrollBar.Width : 0;
            // For example, with a width of 300 and a visible 17-pixel scrollbar, each card is
            // 300-17-4=279 pixels wide.
            int width = Width - vsw - 4;

            items[index].Width = width;
            // The card is told to lay out its own controls after its width changes.
            items[index].UpdateControls();
        }

        public void ThemeChanged()
        {
            // Analysts and clients get separate colour sets for the control, the panel and the
            // carousel.
            BackColor = isAnalyst
                ? AppContext2.Instance.ThemeColors.Colors.TradingIdeasListControl_BackColor
                : AppContext2.Instance.ThemeColors.Colors.TradingIdeas_ClientBackColor;

            if (mainPanel != null)
                mainPanel.SetBackColor(isAnalyst
                ? AppContext2.Instance.ThemeColors.Colors.TradingIdeasListControl_MainPanel_BackColor
                : AppContext2.Instance.ThemeColors.Colors.TradingIdeas_ClientBackColor);

            if (carousel != null)
            {
                carousel.BackColor = isAnalyst
                    ? AppContext2.Instance.ThemeColors.Colors.TradingIdeasCarouselBackColor_Analyst
                    : AppContext2.Instance.ThemeColors.Colors.TradingIdeasCarouselBackColor_Client;
                carousel.SelectedPen = AppContext2.Instance.ThemeColors.Brushes.TradingIdeasCarouselHoveredForePen;
                carousel.UnselectedPen = AppContext2.Instance.ThemeColors.Brushes.TradingIdeasCarouselDefaultForePen;
                carousel.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            }

            // Cards are re-themed after the list, so they pick up the same theme.
            foreach (T control in items)
                control.ThemeChanged();
        }

        public void Localize()
        {
            foreach (T control in items)
                control.Localize();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Cards are removed and disposed only when disposing is true.
            if (disposing)
                RemoveAllItems();

            // Cards are cleared before the designer components and the base control are disposed.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The carousel starts hidden, 39 pixels high and docked at the top. mainPanel is added
        /// first, so the later-added carousel docks first and the panel fills the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            mainPanel = new AdvancedControls.AdvancedScrollablePanel();
            SuspendLayout();
            mainPanel.SuspendLayout();

            // 
            // carousel
            // 
            carousel = new CarouselControl<InstrumentTypeEnum>();
            carousel.Height = 39;
            carousel.Dock = DockStyle.Top;
            carousel.Visible = false;
            carousel.AlignBottom = false;
            carousel.HideText = true;
            carousel.VisibleChanged += OnCarouselVisibleChanged;
            // 
            // mainPanel
            // 
            mainPanel.AutoScroll = true;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.EnableScrollDoubleBuffered(true);
            mainPanel.Name = "mainPanel";
            mainPanel.TabIndex = 0;
            mainPanel.Padding = new Padding(0, 14, 0, 0);
            // 
            // TradingIdeasListControl
            // 
            Padding = new Padding(3, 0, 3, 0);
            Controls.Add(mainPanel);
            Controls.Add(carousel);
            Name = "TradingIdeasListControl";
            Size = new Size(300, 600);
            mainPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
