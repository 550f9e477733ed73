/*
 * A WinForms panel that shows market depth as two linked tables, bids docked left and asks filling
 * the rest, with a top panel, a quote panel, a footer and an order entry panel. Quote callbacks
 * and order or position events only set NeedsRedraw. A thread-pool timer rebuilds both tables from
 * the depth book through BuildLevelItems, which merges the account's working orders, aggregates
 * levels and colours each row for the current DisplayMode. Row clicks either feed the order entry
 * panel or place and cancel orders, and dragging an order row onto a price changes that order's
 * price. Column layout is mirrored between the two tables and saved to XML.
 */
using DepthSide = Positions.DepthSource;
using QuickTable = App.Tables.QuickTable;
using BookView = Parties.AggregationMethod;
using OrderSide = App.Alerts.OffsetType;
using ITradeItem = OrderTypes.PositionBase;

using MarketDepth2 = Charting3.SpreadBook;
using BookEntry = Charting3.QuoteItem;
using Level2Book = TradeHistory.QuoteCache;
namespace Positions
{
        using System;
        using System.Collections.Generic;
        using System.Drawing;
        using System.Linq;
        using System.Threading;
        using System.Windows.Forms;
        using System.Xml;
        using App.Tables;
        using Bindings2;
        using Common;
        using Core2;
        // Inside the block, after Core2 (whose AccountFilter would hide an alias at the file's top).
        using AccountFilter = TradeHistory.AccountFilter;
        using Instruments2;
        using MarketDepth;
        using OrderEntry;
        using OrderEntry2;
        using Parties;
        using PositionInfo;
        using Resources;
        using Scalper;
        using Toolbars;
        using com.TalnoNor.Trading.cache;
        using com.TalnoNor.Trading.gui.panel;
        using com.TalnoNor.Trading.message;
        using com.TalnoNor.Trading.util;

        public partial class Level2Panel : Panel, IQuoteListener, IThemeable, ILocalizable, CellBase
        {
            /// <summary>
            /// Numeric codes shared with the order layer. The two side codes are compared with
            /// GetSide() when orders are merged and are passed as the side to PlaceOrder. The three
            /// order-type codes go to SelectOrderType, PlaceOrder, AccountFilter and
            /// IsAllowOrderType.
            /// </summary>
            private const int SideBuy = 10000;
            private const int SideSell = 10001;
            private const int OrderTypeMarket = 10030;
            private const int OrderTypeOffsetMarket = 10033;
            private const int OrderTypeShort = 10073;

            /// <summary>
            /// Raised by PopUpOrderWindow with the clicked row's price. It is also raised by
            /// PublishLastQuotePrice with a price of 0 and only the unspread fields filled in, so
            /// handlers must accept both forms.
            /// </summary>
            public event EventHandler SymbolPriceClicked;

            /// <summary>
            /// Adding or removing a handler attaches it to, or detaches it from, both tables'
            /// ColumnResetClick. The handler then fires for either table, and removal needs the
            /// same delegate instance that was added.
            /// </summary>
            public event EventHandler TableSelectionChanged
            {
                add
                {
                    asksTable.ColumnResetClick += value;
                    bidsTable.ColumnResetClick += value;
                }
                remove
                {
                    asksTable.ColumnResetClick -= value;
                    bidsTable.ColumnResetClick -= value;
                }
            }

            /// <summary>
            /// Like TableSelectionChanged, one handler is wired to both tables, here to their
            /// ColumnSettingsClick.
            /// </summary>
            public event EventHandler TableScrolled
            {
                add
                {
                    asksTable.ColumnSettingsClick += value;
                    bidsTable.ColumnSettingsClick += value;
                }
                remove
                {
                    asksTable.ColumnSettingsClick -= value;
                    bidsTable.ColumnSettingsClick -= value;
                }
            }

            /// <summary>
            /// Raised by ProcessDroppedObjects with every dropped object when the drop is not an
            /// order row that the panel moves itself.
            /// </summary>
            public event AppTitles.DropHandler DropOperation;

            /// <summary>
            /// BuildLevelItems paints limit-order rows with the BidOrder brushes and stop-order
            /// rows with the AskOrder brushes. ThemeChanged reassigns all of these brush
            /// properties, so a value set from outside lasts only until the next theme change.
            /// </summary>
            public ThemeBrush BidOrderBackBrush
            {
                get { return bidOrderBackBrush; }
                set { bidOrderBackBrush = value; }
            }

            public ThemeBrush BidOrderForeBrush
            {
                get { return bidOrderForeBrush; }
                set { bidOrderForeBrush = value; }
            }

            public ThemeBrush AskOrderBackBrush
            {
                get { return askOrderBackBrush; }
                set { askOrderBackBrush = value; }
            }

            public ThemeBrush AskOrderForeBrush
            {
                get { return askOrderForeBrush; }
                set { askOrderForeBrush = value; }
            }

            public ThemeBrush NeutralBackBrush
            {
                get { return neutralBackBrush; }
                set { neutralBackBrush = value; }
            }

            public ThemeBrush RedBackBrush
            {
                get { return redBackBrush; }
                set { redBackBrush = value; }
            }

            public ThemeBrush BlackBackBrush
            {
                get { return blackBackBrush; }
                set { blackBackBrush = value; }
            }

            public ThemeBrush BlackForeBrush
            {
                get { return blackForeBrush; }
                set { blackForeBrush = value; }
            }

            /// <summary>
            /// The getter reads only the bids table and the setter writes both tables. The two
            /// values match only while every change goes through this property.
            /// </summary>
            public Color FocusedItemColor
            {
                get { return bidsTable.HighlightColor; }
                set { bidsTable.HighlightColor = asksTable.HighlightColor = value; }
            }

            public Color FocusedItemForeColor
            {
                get { return bidsTable.GridColor; }
                set
                {
                    asksTable.GridColor = value;
                    bidsTable.GridColor = value;
                }
            }

            public Color TableBackColor
            {
                get { return bidsTable.BackColor; }
                set
                {
                    asksTable.BackColor = value;
                    bidsTable.BackColor = value;
                }
            }

            /// <summary>
            /// Each side has five layer slots, indexed 0 to 4, which match the layerIndex cycle in
            /// BuildLevelItems. An index outside 0 to 4 throws. ThemeChanged refills every slot
            /// from the theme colours.
            /// </summary>
            public ThemeBrush BidLayer0BackBrush
            {
                get { return layerBackBrushes[DepthSide.Bid][0]; }
                set { layerBackBrushes[DepthSide.Bid][0] = value; }
            }

            public ThemeBrush BidLayer1BackBrush
            {
                get { return layerBackBrushes[DepthSide.Bid][1]; }
                set { layerBackBrushes[DepthSide.Bid][1] = value; }
            }

            public ThemeBrush BidLayer2BackBrush
            {
                get { return layerBackBrushes[DepthSide.Bid][2]; }
                set { layerBackBrushes[DepthSide.Bid][2] = value; }
            }

            public ThemeBrush BidLayer3BackBrush
            {
                get { return layerBackBrushes[DepthSide.Bid][3]; }
                set { layerBackBrushes[DepthSide.Bid][3] = value; }
            }

            public ThemeBrush BidLayer4BackBrush
            {
                get { return layerBackBrushes[DepthSide.Bid][4]; }
                set { layerBackBrushes[DepthSide.Bid][4] = value; }
            }

            public ThemeBrush AskLayer0BackBrush
            {
                get { return layerBackBrushes[DepthSide.Ask][0]; }
                set { layerBackBrushes[DepthSide.Ask][0] = value; }
            }

            public ThemeBrush AskLayer1BackBrush
            {
                get { return layerBackBrushes[DepthSide.Ask][1]; }
                set { layerBackBrushes[DepthSide.Ask][1] = value; }
            }

            public ThemeBrush AskLayer2BackBrush
            {
                get { return layerBackBrushes[DepthSide.Ask][2]; }
                set { layerBackBrushes[DepthSide.Ask][2] = value; }
            }

            public ThemeBrush AskLayer3BackBrush
            {
                get { return layerBackBrushes[DepthSide.Ask][3]; }
                set { layerBackBrushes[DepthSide.Ask][3] = value; }
            }

            public ThemeBrush AskLayer4BackBrush
            {
                get { return layerBackBrushes[DepthSide.Ask][4]; }
                set { layerBackBrushes[DepthSide.Ask][4] = value; }
            }

            public ThemeBrush BidLayer0ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Bid][0]; }
                set { layerForeBrushes[DepthSide.Bid][0] = value; }
            }

            public ThemeBrush BidLayer1ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Bid][1]; }
                set { layerForeBrushes[DepthSide.Bid][1] = value; }
            }

            public ThemeBrush BidLayer2ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Bid][2]; }
                set { layerForeBrushes[DepthSide.Bid][2] = value; }
            }

            public ThemeBrush BidLayer3ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Bid][3]; }
                set { layerForeBrushes[DepthSide.Bid][3] = value; }
            }

            public ThemeBrush BidLayer4ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Bid][4]; }
                set { layerForeBrushes[DepthSide.Bid][4] = value; }
            }

            public ThemeBrush AskLayer0ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Ask][0]; }
                set { layerForeBrushes[DepthSide.Ask][0] = value; }
            }

            public ThemeBrush AskLayer1ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Ask][1]; }
                set { layerForeBrushes[DepthSide.Ask][1] = value; }
            }

            public ThemeBrush AskLayer2ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Ask][2]; }
                set { layerForeBrushes[DepthSide.Ask][2] = value; }
            }

            public ThemeBrush AskLayer3ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Ask][3]; }
                set { layerForeBrushes[DepthSide.Ask][3] = value; }
            }

            public ThemeBrush AskLayer4ForeBrush
            {
                get { return layerForeBrushes[DepthSide.Ask][4]; }
                set { layerForeBrushes[DepthSide.Ask][4] = value; }
            }

            /// <summary>
            /// The MostSaturated*Brush properties colour rows in Volume, FixedVolume and Time
            /// modes. The MostSaturated*Color properties further down are used only in Histogram
            /// mode.
            /// </summary>
            public ThemeBrush MostSaturatedAskBackBrush
            {
                get { return mostSaturatedAskBackBrush; }
                set { mostSaturatedAskBackBrush = value; }
            }

            public ThemeBrush MostSaturatedAskForeBrush
            {
                get { return mostSaturatedAskForeBrush; }
                set { mostSaturatedAskForeBrush = value; }
            }

            public ThemeBrush MostSaturatedBidBackBrush
            {
                get { return mostSaturatedBidBackBrush; }
                set { mostSaturatedBidBackBrush = value; }
            }

            public ThemeBrush MostSaturatedBidForeBrush
            {
                get { return mostSaturatedBidForeBrush; }
                set { mostSaturatedBidForeBrush = value; }
            }

            public ThemeBrush FocusedItemForeBrush
            {
                get { return focusedItemForeBrush; }
                set { focusedItemForeBrush = value; }
            }

            /// <summary>
            /// Used by LevelItem.Highlight for rows that are newer than the newest row of the
            /// previous build, but only while time highlighting is active.
            /// </summary>
            public ThemeBrush NewOrderBackColor
            {
                get { return newOrderBackColor; }
                set { newOrderBackColor = value; }
            }

            public ThemeBrush NewOrderForeColor
            {
                get { return newOrderForeColor; }
                set { newOrderForeColor = value; }
            }

            public ThemeBrush MostSaturatedAskBackColor
            {
                get { return mostSaturatedAskBackColor; }
                set { mostSaturatedAskBackColor = value; }
            }

            public ThemeBrush MostSaturatedAskForeColor
            {
                get { return mostSaturatedAskForeColor; }
                set { mostSaturatedAskForeColor = value; }
            }

            public ThemeBrush MostSaturatedBidBackColor
            {
                get { return mostSaturatedBidBackColor; }
                set { mostSaturatedBidBackColor = value; }
            }

            public ThemeBrush MostSaturatedBidForeColor
            {
                get { return mostSaturatedBidForeColor; }
                set { mostSaturatedBidForeColor = value; }
            }

            /// <summary>
            /// Assigned once in the constructor from GuidFactory, which gives each panel instance
            /// its own identifier.
            /// </summary>
            public string Guid
            {
                get { return guid; }

                private set { guid = value; }
            }

            /// <summary>
            /// Set by PopUpOrderWindow from the clicked row. SetInstrument resets it to an empty
            /// string and resets LastClickedPrice to -1.
            /// </summary>
            public string LastQuoteSource
            {
                get { return lastQuoteSource; }
                private set { lastQuoteSource = value; }
            }

            /// <summary>
            /// Takes effect only together with ZeroPriceLevel set to Detailed. Both must hold for
            /// BuildLevelItems to collect time bounds and highlight new rows.
            /// </summary>
            public bool ShowTimeHighlight
            {
                get { return showTimeHighlight; }
                set { showTimeHighlight = value; }
            }

            public bool IsRightAlignedAsks
            {
                get { return asksTable.ReverseColumnOrder; }
                set { asksTable.ReverseColumnOrder = value; }
            }

            /// <summary>
            /// Delegates to depthModel. Every LevelItem and OrderLevelItem built in BuildLevelItems
            /// shares that model, so a change shows on the next rebuild.
            /// </summary>
            public bool IsOrderEntryEnabled
            {
                get { return depthModel.OrderEntryEnabled; }
                set { depthModel.OrderEntryEnabled = value; }
            }

            public LotsMode OrderSettings
            {
                get { return depthModel.LotsMode; }
                set { depthModel.LotsMode = value; }
            }

            public bool IsSymbolPriceClickEnabled
            {
                get { return symbolPriceClickEnabled; }
                set { symbolPriceClickEnabled = value; }
            }

            /// <summary>
            /// Shows or hides the footer panel. The value is stored even before footerPanel exists.
            /// </summary>
            public bool IsVisibleTableTitle
            {
                get { return tableTitleVisible; }
                set
                {
                    tableTitleVisible = value;

                    if (footerPanel != null)
                    {
                        footerPanel.Visible = tableTitleVisible;
                    }
                }
            }

            /// <summary>
            /// Controls the visibility of the order entry panel and then lets the top panel refresh
            /// its buttons to match.
            /// </summary>
            public bool IsFooterVisible
            {
                get { return footerVisible; }
                set
                {
                    footerVisible = value;

                    if (orderEntryPanel != null)
                    {
                        orderEntryPanel.Visible = footerVisible;
                    }

                    if (topPanel != null)
                    {
                        topPanel.RefreshButtonStates();
                    }
                }
            }

            /// <summary>
            /// Starts true. While it is true, BuildLevelItems merges the account's own orders into
            /// the book, and SetAccount requests a redraw.
            /// </summary>
            public bool IsRefreshPending
            {
                get { return isRefreshPending; }

                set { isRefreshPending = value; }
            }

            /// <summary>
            /// Backed by both tables' Level2Enabled flag. It chooses between the two click paths in
            /// OnTableMouseClick and decides whether dragged order rows can be moved.
            /// </summary>
            public bool IsTradingEnabled
            {
                get { return bidsTable.Level2Enabled; }
                set
                {
                    bidsTable.Level2Enabled = value;
                    asksTable.Level2Enabled = value;
                }
            }

            /// <summary>
            /// While true, RebuildOrderBook returns at once. The timer has already cleared
            /// NeedsRedraw by then, so a skipped rebuild runs only after something sets NeedsRedraw
            /// again.
            /// </summary>
            public bool IsBusy
            {
                get { return isBusy; }
                set { isBusy = value; }
            }

            /// <summary>
            /// The dirty flag behind every redraw request. It is set from UI code, quote callbacks
            /// and trading events, and it is read and cleared on the timer thread.
            /// </summary>
            public bool NeedsRedraw
            {
                get { return needsRedraw; }
                set { needsRedraw = value; }
            }

            /// <summary>
            /// Makes clicked rows place the order type from OrderTypeShort instead of
            /// OrderTypeMarket. With offset orders enabled it uses OrderTypeOffsetMarket instead.
            /// </summary>
            public bool IsShortOrderMode
            {
                get { return isShortOrderMode; }

                set { isShortOrderMode = value; }
            }

            public int OrderQuantityLimit
            {
                get { return depthModel.QuantityLimit; }
                set { depthModel.QuantityLimit = value; }
            }

            /// <summary>
            /// In FixedVolume mode, BuildLevelItems replaces the measured maximum size with
            /// FixedVolume × LotSize. With the default 200 and a lot size of 1000, the colour scale
            /// tops out at 200000.
            /// </summary>
            public double FixedVolume
            {
                get { return fixedVolume; }
                set { fixedVolume = value; }
            }

            public double LastClickedPrice
            {
                get { return lastClickedPrice; }
                private set { lastClickedPrice = value; }
            }

            /// <summary>
            /// Marked prices. Rows whose price is within 1e-9 of an entry get the neutral back
            /// brush, and this takes precedence over every other colouring.
            /// </summary>
            public List<double> PriceLevels
            {
                get { return priceLevels; }

                private set { priceLevels = value; }
            }

            /// <summary>
            /// Market-maker keys compared exactly, case included, with each quote's MMkey. Matching
            /// rows get the red back brush unless their price is also marked.
            /// </summary>
            public List<string> MarketMakerKeys
            {
                get { return marketMakerKeys; }
                private set { marketMakerKeys = value; }
            }

            public QuickTableControls.CellBorderStyle2 TableMode
            {
                get { return bidsTable.CellBorder; }
                set { bidsTable.CellBorder = asksTable.CellBorder = value; }
            }

            public DepthMode DisplayMode
            {
                get { return displayMode; }
                set { displayMode = value; }
            }

            /// <summary>
            /// Changing the aggregation view clears both tables at once, because rows built for the
            /// old view no longer apply. Assigning the current value does nothing.
            /// </summary>
            public BookView ZeroPriceLevel
            {
                get { return bookView; }
                set
                {
                    if (bookView == value)
                    {
                        return;
                    }

                    bookView = value;

                    asksTable?.ClearItems();

                    bidsTable?.ClearItems();

                    NeedsRedraw = true;
                }
            }

            public IInstrument Instrument2
            {
                get { return instrument; }
                set
                {
                    try
                    {
                        // Unsubscribing happens before the field is replaced, so it targets the
                        // previous instrument. The flags are then rebuilt from scratch for the new
                        // one.
                        UnsubscribeOnInsturmentEvents(instrument);
                        bookFlags = Level2Events.None;

                        // A non-null value must be a CachedInstrument. Any other type throws here
                        // and is only logged, which leaves the panel on the old instrument,
                        // already unsubscribed.
                        Route route = value != null ? ((CachedInstrument)value).DataCache?.RouteCache.FindRouteById(value.RouteId) : null;
                        if (route != null)
                        {
                            if (route.SortedMD.HasValue)
                            {
                                if (route.SortedMD.Value)
                                {
                                    bookFlags |= Level2Events.Sorted;
                                }
                            }
                        }

                        // Separated-source mode adds the Reset and New flags. These flags,
                        // together with Sorted, are passed to GetEntries and to BookEntryComparer
                        // when rows are built.
                        if (Route.IsSeparatedSourceMode(value))
                        {
                            bookFlags |= Level2Events.Reset;
                            bookFlags |= Level2Events.New;
                        }

                        ClearTableRows();

                        instrument = value;
                        // Expiration data is looked up by the instrument's Exp2 name and passed to
                        // every LevelItem. It is null when there is no instrument.
                        expirationData = instrument != null ? global::Charting.UserSession.Current.DCache.FindAssetByName(instrument.Exp2) : null;

                        footerPanel.DisplayMode = instrument;

                        SubscribeOnInsturmentEvents(instrument);

                        // Shift hints are turned on in both tables only when the instrument allows
                        // the OrderTypeShort order type. A null instrument counts as false.
                        bool isFX = instrument?.IsAllowOrderType(OrderTypeShort) ?? false;
                        if (bidsTable != null)
                        {
                            bidsTable.UseShiftHints = isFX;
                        }

                        if (asksTable != null)
                        {
                            asksTable.UseShiftHints = isFX;
                        }

                        NeedsRedraw = true;

                        UpdateTableTitles();

                        quotePanel.Instrument = instrument;
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex, "Level2Panel::Instrument(set)");
                    }
                }
            }

            /// <summary>
            /// Null until orderEntryPanel is created. That covers the first Instrument2 assignment
            /// in the constructor, so depth lookups made then get a null account.
            /// </summary>
            public Account SelectedAccount
            {
                get { return orderEntryPanel?.CurrentAccount; }
            }

            public ChartActionToolStrip TableStyle
            {
                get { return bidsTable.ItemMenu; }
                set { bidsTable.ItemMenu = asksTable.ItemMenu = value; }
            }

            public Type[] DragAllowedTypes
            {
                get { return dragAllowedTypes; }
                set { dragAllowedTypes = value; }
            }

            public QuickTableControls.IQuickTableHost BidsTable
            {
                get { return asksTable; }
            }

            /// <summary>
            /// Both tables use the font as given. The top panel gets a copy 0.75 units smaller, for
            /// example 9pt becomes 8.25pt, and the quote panel gets a new copy of the same size.
            /// </summary>
            public Font TableFont
            {
                get { return bidsTable.Font; }
                set
                {
                    bidsTable.Font = value;
                    asksTable.Font = value;
                    topPanel.HeaderFont = new Font(value.Name, value.Size - .75f, value.Style, value.Unit);
                    quotePanel.ItemFont = new Font(value.Name, value.Size, value.Style, value.Unit);
                }
            }

            public Level2Panel(IInstrument instr, MarketDepthPanel parent)
            {
                // Five brush slots per side. ThemeChanged fills them before any rows are built.
                layerBackBrushes = new Dictionary<DepthSide, ThemeBrush[]> { { DepthSide.Bid, new ThemeBrush[5] }, { DepthSide.Ask, new ThemeBrush[5] } };
                layerForeBrushes = new Dictionary<DepthSide, ThemeBrush[]> { { DepthSide.Bid, new ThemeBrush[5] }, { DepthSide.Ask, new ThemeBrush[5] } };
                footerVisible = true;

                tableTitleVisible = true;
                // A scroll maximum of -1 never equals a real row count, so the first
                // UpdateDepthBar call always applies its settings.
                scrollMaximum = -1;
                // DateTime.MaxValue means no previous build, so the first time-highlight pass
                // marks no row as new.
                lastBidTime = DateTime.MaxValue;
                lastAskTime = DateTime.MaxValue;

                depthModel = new DepthModel();

                quotePanel = new QuotePanel();

                subscribeToInstrument = true;
                lastQuoteSource = string.Empty;

                symbolPriceClickEnabled = true;
                isRefreshPending = true;

                fixedVolume = 200.0;
                lastClickedPrice = -1.0;
                priceLevels = new List<double>();
                marketMakerKeys = new List<string>();

                displayMode = DepthMode.Histogram;

                Guid = GuidFactory.NewGuid();

                var borderPanel = new Panel { Dock = DockStyle.Fill, TabStop = false };
                Controls.Add(borderPanel);

                tablesPanel = new Panel { Dock = DockStyle.Fill };
                tablesPanel.Resize += OnTablesPanelResize;
                tablesPanel.TabStop = false;
                borderPanel.Controls.Add(tablesPanel);

                // footerPanel and quotePanel must exist before Instrument2 is assigned below,
                // because the setter uses both without null checks. The tables do not exist yet,
                // which is why the setter and UpdateTableTitles check them for null.
                footerPanel = new FooterPanel(null) { Size = new Size(Width, 27), Dock = DockStyle.Bottom };
                borderPanel.Controls.Add(footerPanel);

                Instrument2 = instr;

                parentPanel = parent;

                bidsTable = CreateTable();
                bidsTable.Width = 100;

                bidsTable.Dock = DockStyle.Left;
                bidsTable.AllowDrop = true;
                bidsTable.Name = "FBidsGridQ";
                bidsTable.DragDrop += OnTableDragDrop;
                bidsTable.DragEnter += OnTableDragEnter;
                bidsTable.TabStop = false;

                asksTable = CreateTable();
                asksTable.AllowDrop = true;
                asksTable.Name = "AsksControl";
                asksTable.Dock = DockStyle.Fill;
                asksTable.DragDrop += OnTableDragDrop;
                asksTable.DragEnter += OnTableDragEnter;
                asksTable.TabStop = false;

                // Links the asks table to the bids table.
                asksTable.AssignedTable = bidsTable;

                scrollBar = new ScrollBarAdapter();

                scrollBar.Dock = DockStyle.Right;

                scrollBar.ScrollValueChanged += OnScrollBarValueChanged;
                // Each scroll step moves one row. OnMouseWheel likewise moves one row per wheel
                // notch.
                scrollBar.SmallChange = 1;
                scrollBar.LargeChange = 1;

                scrollBar.VisibleChanged += OnScrollBarVisibleChanged;
                scrollBar.Visible = false;
                scrollBar.TabStop = false;

                // WinForms docks children in reverse z-order. asksTable, added first with Dock
                // Fill, is laid out last and takes the space left after bids (Left) and the scroll
                // bar (Right).
                tablesPanel.Controls.AddRange(new Control[] { asksTable, bidsTable, scrollBar, quotePanel });

                // Puts the quote panel at the top of the z-order so that it draws over the tables.
                // OnSizeChanged and OnTablesPanelResize keep it aligned to the bottom.
                quotePanel.BringToFront();

                topPanel = new TopPanel(false, -1, -1);
                topPanel.Dock = DockStyle.Top;

                // Added after borderPanel, whose Fill dock is laid out last. The border panel
                // therefore fills the space between the top panel and the order entry panel added
                // next.
                Controls.Add(topPanel);

                orderEntryPanel = new StandardMarketDepthOrderEntryPanel(global::Charting.UserSession.Current, Charting.AppContext.Instance.GetSettings());
                orderEntryPanel.Dock = DockStyle.Bottom;
                orderEntryPanel.QuoteReceived += OnOrderEntryQuoteReceived;

                Controls.Add(orderEntryPanel);

                NeutralBackBrush = ThemeBrushFactory.FromColor(Color.Yellow);
                RedBackBrush = ThemeBrushFactory.FromColor(Color.Red);
                BlackBackBrush = ThemeBrushFactory.FromColor(Color.Black);
                BlackForeBrush = ThemeBrushFactory.FromColor(Color.Black);

                var defaultFont = AppContext2.Instance.GetFonts().GetDefaultFont();
                bidsTable.Font = defaultFont;
                asksTable.Font = defaultFont;
                topPanel.HeaderFont = new Font(defaultFont.Name, defaultFont.Size - .75f, defaultFont.Style, defaultFont.Unit);
                quotePanel.ItemFont = new Font(defaultFont.Name, defaultFont.Size, defaultFont.Style, defaultFont.Unit);

                // Set once the asks table exists, because the property writes straight to that
                // table.
                IsRightAlignedAsks = true;

                // Runs after all child panels exist, so every panel and brush gets theme colours
                // before the first rebuild.
                ThemeChanged();

                // These account events are removed again in Dispose, one for one. Any new
                // subscription here needs a matching unsubscribe there. They are the order book's
                // (GetDataCache().GetOrders()) and the data cache's RemovePositionEvent, as the scalper's.
                scrollBar.SubscribeForParentContainerMouseEvents(null);
                global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderOpened += OnTradingDataChanged;
                global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionOpened += OnTradingDataChanged;
                global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionModified += OnTradingDataChanged;
                global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderChanged += OnTradingDataChanged;
                global::Charting.UserSession.Current.DCache.RemovePositionEvent += OnTradingDataChanged;
                global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionClosed += OnTradingDataChanged;
                global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderRemoved += OnTradingDataChanged;

                // System.Threading.Timer runs its callback on the thread pool, first after 100 ms
                // and then every 200 ms. It is created last, so the first tick finds the whole
                // panel built.
                refreshTimer = new System.Threading.Timer(OnRefreshTimer);
                refreshTimer.Change(100, 200);
            }

            /// <summary>
            /// Posted to the UI thread by UpdateDepthBar. A maximum of zero or less falls back to a
            /// one-row scroll range with value 1. scrollMaximum mirrors the applied maximum so that
            /// OnMouseWheel and UpdateDepthBar can compare against it.
            /// </summary>
            private void ApplyRowCountSettings(int value, int maximum)
            {
                if (maximum <= 0)
                {
                    scrollBar.Value = 1;
                    scrollBar.Maximum = 1;
                    scrollMaximum = 1;
                }
                else
                {
                    scrollBar.Maximum = maximum;
                    scrollMaximum = maximum;
                    scrollBar.Value = value;
                }
            }

            /// <summary>
            /// Re-themes both tables and resets the four fixed highlight brushes to yellow, red and
            /// black. Failures are logged, so the rest of ThemeChanged still runs.
            /// </summary>
            private void ApplyDefaultTableParamaeters()
            {
                try
                {
                    asksTable.ThemeChanged();
                    bidsTable.ThemeChanged();

                    NeutralBackBrush = ThemeBrushFactory.FromColor(Color.Yellow);
                    RedBackBrush = ThemeBrushFactory.FromColor(Color.Red);
                    BlackBackBrush = ThemeBrushFactory.FromColor(Color.Black);
                    BlackForeBrush = ThemeBrushFactory.FromColor(Color.Black);
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "Level2Panel::ApplyDefaultTableParamaeters");
                }
            }

            /// <summary>
            /// Does nothing after SetL2Container, because rows then come from the supplied
            /// container instead of the instrument's own level-2 subscription.
            /// </summary>
            private void SubscribeOnInsturmentEvents(IInstrument instr)
            {
                if (!subscribeToInstrument)
                {
                    return;
                }

                if (instr != null)
                {
                    instr.SubscribeListener(this, TradeHistory.SubscriptionFlags.Level2, TradeHistory.SubscriptionSource.Default, true);
                }
            }

            /// <summary>
            /// Shares the same guard. After SetL2Container, an instrument subscribed before that
            /// call is no longer unsubscribed here.
            /// </summary>
            private void UnsubscribeOnInsturmentEvents(IInstrument instr)
            {
                if (!subscribeToInstrument)
                {
                    return;
                }

                if (instr != null)
                {
                    instr.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Level2, TradeHistory.SubscriptionSource.Default);
                }
            }

            private void ClearTableRows()
            {
                bidsTable?.ClearItems();
                asksTable?.ClearItems();
            }

            /// <summary>
            /// Both tables are built here, so both share the same cell painting, column-sync and
            /// click handlers. Each handler tells the tables apart by its sender.
            /// </summary>
            private QuickTable CreateTable()
            {
                QuickTable table = new QuickTable() { CellBorder = QuickTableControls.CellBorderStyle2.Horizontal, TabStop = false };
                table.CellPainting += OnCellPainting;
                table.ColumnVisibilityChanged += OnColumnVisibilityChanged;
                table.ColumnSizeChanged += OnColumnSizeChanged;
                table.ColumnDisplayIndexChanged += OnColumnDisplayIndexChanged;
                table.MouseClick += OnTableMouseClick;
                return table;
            }

            /// <summary>
            /// Called from the timer thread. GetDepthSides picks the book, the account's orders are
            /// grouped by price, and each table is refilled from its own side. The depth bar is
            /// updated last, so the scroll range follows the new row counts. Exceptions are logged
            /// and leave the tables as they were at the failure point.
            /// </summary>
            public void RebuildOrderBook()
            {
                if (IsBusy)
                {
                    return;
                }

                try
                {
                    Charting3.QuoteCacheBase bidsRO;
                    Charting3.QuoteCacheBase asksRO;

                    if (GetDepthSides(out bidsRO, out asksRO))
                    {
                        // One grouping of the account's orders serves both sides. BuildLevelItems
                        // splits it by order side.
                        var ordersInfo = ScalperControl.GroupOrdersByPrice(SelectedAccount, instrument, PricePredicat, -1.0, null, null);

                        List<BaseLevelItem> l2BidList = BuildLevelItems(bidsRO, ordersInfo, true);
                        bidsTable.ClearItems();
                        bidsTable.AddItems(l2BidList);
                        bidsTable.UpdateHoveredItem();

                        List<BaseLevelItem> l2AsksList = BuildLevelItems(asksRO, ordersInfo, false);
                        asksTable.ClearItems();
                        asksTable.AddItems(l2AsksList);
                        asksTable.UpdateHoveredItem();

                        UpdateDepthBar(true);
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "Level2Panel::RebuildOrderBook");
                }
            }

            private double PricePredicat(OrderTypes.ProtectiveOrder o)
            {
                return -1;
            }

            /// <summary>
            /// Builds the rows for one side. It reads the raw or aggregated entries, optionally
            /// merges in the account's orders and re-sorts, collects size and time bounds for the
            /// colour scales, then walks the entries and gives each one a running volume, a
            /// volume-weighted price and its brushes. The time-highlight baseline is updated at the
            /// end.
            /// </summary>
            private List<BaseLevelItem> BuildLevelItems(Charting3.QuoteCacheBase lev2Collect, List<PriceLevelInfo> currentOrdersInfo, bool isBid)
            {
                DepthSide bkd = isBid ? DepthSide.Bid : DepthSide.Ask;

                int precision = Instrument2.getPrecision();

                List<BookEntry> copyDictionary = lev2Collect.GetEntries(bookFlags);

                // Any view other than Detailed collapses entries through QuoteCacheBase.Aggregate
                // before the rows are built.
                if (ZeroPriceLevel != BookView.Detailed)
                {
                    copyDictionary = Charting3.QuoteCacheBase.Aggregate(copyDictionary, ZeroPriceLevel, false, null, -1.0, -1);
                }

                double maxVolume = 0;
                // Starts from the first entry's size. The loop below lowers it further, but only
                // in Volume, FixedVolume and Histogram modes.
                double minVolume = copyDictionary.Count != 0 ? copyDictionary[0].QuoteMessage.Size : 0;

                if (IsRefreshPending && currentOrdersInfo != null)
                {
                    // Merging works on a new list, so the entries returned by GetEntries or
                    // Aggregate get no order rows added.
                    copyDictionary = new List<BookEntry>(copyDictionary.ToArray());
                    try
                    {
                        for (int j = 0; j < currentOrdersInfo.Count; j++)
                        {
                            var item = currentOrdersInfo[j];

                            if (item.Orders.Count > 0)
                            {
                                for (int i = 0; i < item.Orders.Count; i++)
                                {
                                    // Together with the next condition, this passes only buy-side
                                    // orders into the bid table and only sell-side orders into the
                                    // ask table. Each order becomes its own entry, so two orders
                                    // at one price give two rows.
                                    if (!isBid || item.Orders[i].GetSide() == SideBuy)
                                    {
                                        if (isBid || item.Orders[i].GetSide() == SideSell)
                                        {
                                            PriceLevelInfo order = new PriceLevelInfo();
                                            order.Orders = new List<OrderTypes.ProtectiveOrder>(new OrderTypes.ProtectiveOrder[] { item.Orders[i] });
                                            // Limit orders show RemainingQuantity and are flagged
                                            // IsLimit. The stop-order branch below uses
                                            // GetQuantity and clears the flag.
                                            order.Quantity = item.Orders[i].RemainingQuantity;
                                            order.Price = item.Price;
                                            order.IsLimit = true;

                                            var tmp = new OrderBookEntry(order);

                                            copyDictionary.Add(tmp);
                                        }
                                    }
                                }
                            }
                            if (item.StopOrders.Count > 0)
                            {
                                for (int i = 0; i < item.StopOrders.Count; i++)
                                {
                                    if (!isBid || item.StopOrders[i].GetSide() == SideBuy)
                                    {
                                        if (isBid || item.StopOrders[i].GetSide() == SideSell)
                                        {
                                            PriceLevelInfo order = new PriceLevelInfo();
                                            order.Orders = new List<OrderTypes.ProtectiveOrder>(new OrderTypes.ProtectiveOrder[] { item.StopOrders[i] });
                                            order.Quantity = item.StopOrders[i].GetQuantity();
                                            order.Price = item.Price;
                                            order.IsLimit = false;

                                            var tmp = new OrderBookEntry(order);

                                            copyDictionary.Add(tmp);
                                        }
                                    }
                                }
                            }
                        }
                        // Re-sorting places the order rows among the quotes by price. The comparer
                        // respects the side and the book flags. If anything in the merge throws,
                        // the entries added so far are kept unsorted.
                        if (copyDictionary.Count > 0)
                        {
                            copyDictionary.Sort(new BookEntryComparer(isBid, bookFlags));
                        }
                    }
                    catch
                    {
                    }
                }

                double cumulativeVolume = 0;
                double deltaVolume = 0;
                double deltaPrice = 0;
                double previousPrice = 0;

                int layerIndex = -1;
                double lastPrice = Double.NaN;
                int priceLeverCount = 0;
                DateTime maxLevelTime = DateTime.MinValue;
                DateTime minLevelTime = DateTime.MaxValue;
                // Size bounds skip entries without a QuoteMessage, which keeps merged order rows
                // out of the colour scale.
                if (DisplayMode == DepthMode.Volume || DisplayMode == DepthMode.FixedVolume ||
                    DisplayMode == DepthMode.Histogram)
                {
                    for (int i = 0; i < copyDictionary.Count; i++)
                    {
                        if (copyDictionary[i].QuoteMessage != null)
                        {
                            maxVolume = copyDictionary[i].QuoteMessage.Size > maxVolume ? copyDictionary[i].QuoteMessage.Size : maxVolume;
                            minVolume = copyDictionary[i].QuoteMessage.Size < minVolume ? copyDictionary[i].QuoteMessage.Size : minVolume;
                        }
                    }

                    if (DisplayMode == DepthMode.FixedVolume)
                    {
                        maxVolume = FixedVolume * Instrument2.LotSize;
                    }
                }

                // Time bounds are needed for Time mode colouring and for highlighting new rows.
                if (DisplayMode == DepthMode.Time ||
                    (ZeroPriceLevel == BookView.Detailed && ShowTimeHighlight))
                {
                    for (int i = 0; i < copyDictionary.Count; i++)
                    {
                        if (copyDictionary[i].QuoteMessage != null)
                        {
                            maxLevelTime = copyDictionary[i].QuoteMessage.cTime > maxLevelTime ? copyDictionary[i].QuoteMessage.cTime : maxLevelTime;
                            minLevelTime = copyDictionary[i].QuoteMessage.cTime < minLevelTime ? copyDictionary[i].QuoteMessage.cTime : minLevelTime;
                        }
                    }
                }

                // Leaving the Detailed view with highlighting turned on resets the baseline.
                // Returning to it then marks nothing as new on the first build.
                if (ZeroPriceLevel != BookView.Detailed || !ShowTimeHighlight)
                {
                    lastBidTime = DateTime.MaxValue;
                    lastAskTime = DateTime.MaxValue;
                }

                // Both spans can be zero. When every row has the same time or the same size, the
                // later divisions give NaN and the minimum alpha is used.
                var timeDelta = maxLevelTime - minLevelTime;
                var residual = maxVolume - minVolume;

                var items = new List<BaseLevelItem>();
                for (var l = 0; l < copyDictionary.Count; l++)
                {
                    // Rows beyond the first 10000 are not shown.
                    if (l >= 10000)
                    {
                        break;
                    }

                    var levelItem = copyDictionary[l];

                    // Order rows take the limit or stop brushes and skip the volume, layer and
                    // highlight logic, so they never advance layerIndex.
                    var orderEntry = levelItem as OrderBookEntry;
                    if (orderEntry != null)
                    {
                        var item = new OrderLevelItem(instrument, orderEntry.Level, priceLeverCount, depthModel);
                        item.SetBackBrush((orderEntry.Level.IsLimit ? BidOrderBackBrush : AskOrderBackBrush).GetBrush());
                        item.SetForeBrush((orderEntry.Level.IsLimit ? BidOrderForeBrush : AskOrderForeBrush).GetBrush());
                        items.Add(item);
                        continue;
                    }

                    var msg = levelItem.QuoteMessage;
                    // Only market-maker quotes with a price add to the running totals. Other rows
                    // reuse the previous totals. deltaPrice is the volume-weighted average price
                    // so far: 100 at 10 gives 10, then 300 at 11 gives (10×100 + 11×300) / 400 =
                    // 10.75.
                    if (msg.QuoteType == Leve2QuoteType.MMMQUOTE
                        && !Double.IsNaN(msg.Price))
                    {
                        cumulativeVolume += msg.Size;
                        deltaPrice = (previousPrice * deltaVolume + msg.Price * msg.Size) / (deltaVolume + msg.Size);
                    }

                    levelItem.SetCumulativeVolume(cumulativeVolume);
                    levelItem.ExtraPrice = deltaPrice;
                    previousPrice = deltaPrice;
                    deltaVolume = cumulativeVolume;

                    var temp = new LevelItem(instrument, msg, priceLeverCount, depthModel, expirationData,
                        levelItem.GetCumulativeVolume(), levelItem.ExtraPrice);

                    double cp = msg.Price;

                    // Both prices are rounded to the instrument's precision and compared as
                    // decimals, so floating-point noise cannot split one price into two layers.
                    // With precision 4, 1.20004 and 1.20001 both round to 1.2000 and share a
                    // layer. A NaN price always starts a new layer.
                    if (double.IsNaN(lastPrice) || double.IsNaN(cp) || Math.Abs((decimal)Math.Round(lastPrice, precision) - (decimal)Math.Round(cp, precision)) >= (decimal)Instrument2.PointSize)
                    {
                        lastPrice = cp;

                        // Layers cycle from 0 to 4 and back to 0. Prices 1.2000, 1.2000 and 1.1999
                        // give layers 0, 0 and 1, and the sixth distinct price returns to layer 0.
                        layerIndex = layerIndex == 4 ? -1 : layerIndex;
                        layerIndex++;
                    }

                    string key = msg.MMkey;
                    // Checks run in priority order: a marked price, then a listed market maker,
                    // then the colouring for the current mode.
                    if (FindPriceLevel(cp) >= 0)
                    {
                        temp.SetBackBrush(NeutralBackBrush.GetBrush());
                        temp.SetForeBrush(BlackBackBrush.GetBrush());
                    }
                    else if (MarketMakerKeys.Contains(key))
                    {
                        temp.SetBackBrush(RedBackBrush.GetBrush());
                        temp.SetForeBrush(BlackForeBrush.GetBrush());
                    }
                    else if (DisplayMode == DepthMode.Volume || DisplayMode == DepthMode.FixedVolume)
                    {
                        // Opacity scales with the row's own size between the side's minimum and
                        // maximum. The Fore brush colour becomes the row background here.
                        temp.SetBackBrush(BrushFactory.CreateSolidBrush(
                            GetVolumeColor(MostSaturatedBidForeBrush.GetColor(), MostSaturatedAskForeBrush.GetColor(), isBid, minVolume, residual, levelItem.QuoteMessage.Size)));

                        temp.SetForeBrush((isBid ? MostSaturatedBidBackBrush : MostSaturatedAskBackBrush).GetBrush());
                    }
                    else if (DisplayMode == DepthMode.Time)
                    {
                        var color = isBid ? MostSaturatedBidForeBrush.GetColor() : MostSaturatedAskForeBrush.GetColor();
                        var deltaticks = levelItem.QuoteMessage.cTime - minLevelTime;
                        // The newest row gets alpha 255 and the oldest gets 25. Halfway in time
                        // gives 25 + 115 = 140. Equal times give NaN, which falls back to 25.
                        var alpha = deltaticks.TotalMilliseconds / timeDelta.TotalMilliseconds;
                        var newColor = Color.FromArgb(Math.Min(Double.IsNaN(alpha) ? 25 : 25 + (int)(alpha * 230), 255),
                            (int)color.R,
                            (int)color.G,
                            (int)color.B);

                        temp.SetBackBrush(BrushFactory.CreateSolidBrush(newColor));
                        temp.SetForeBrush((isBid ? MostSaturatedBidBackBrush : MostSaturatedAskBackBrush).GetBrush());
                    }
                    else if (DisplayMode == DepthMode.Source)
                    {
                        temp.SetBackBrush(layerBackBrushes[bkd][layerIndex].GetBrush());
                        temp.SetForeBrush(layerForeBrushes[bkd][layerIndex].GetBrush());

                        string marketMaker = levelItem.QuoteMessage.Source;
                        double size = levelItem.QuoteMessage.Size;
                        // Both source and size conditions apply. When row colouring by source is
                        // on, size rules run last and win on any overlap; otherwise source rules
                        // run last.
                        if (parentPanel.ColorRowBySource)
                        {
                            SetRowColorBySource(temp, marketMaker);
                            SetRowColorBySize(temp, size);
                        }
                        else
                        {
                            SetRowColorBySize(temp, size);
                            SetRowColorBySource(temp, marketMaker);
                        }
                    }
                    else if (DisplayMode == DepthMode.Histogram)
                    {
                        // Histogram mode stores the largest level size per side. OnCellPainting
                        // divides each row's cumulative volume by it to size the bar.
                        if (isBid)
                        {
                            bidVolumeTotal = maxVolume;
                        }
                        else
                        {
                            askVolumeTotal = maxVolume;
                        }
                        temp.SetBackBrush((isBid ? MostSaturatedBidBackColor : MostSaturatedAskBackColor).GetBrush());
                        temp.SetForeBrush((isBid ? MostSaturatedBidForeColor : MostSaturatedAskForeColor).GetBrush());
                    }
                    else
                    {
                        temp.SetBackBrush(layerBackBrushes[bkd][layerIndex].GetBrush());
                        temp.SetForeBrush(layerForeBrushes[bkd][layerIndex].GetBrush());
                    }

                    // A row is new if its time is later than the newest time from this side's
                    // previous build.
                    if (ZeroPriceLevel == BookView.Detailed && ShowTimeHighlight)
                    {
                        if (levelItem.QuoteMessage.cTime > (isBid ? lastBidTime : lastAskTime))
                        {
                            temp.Highlight(NewOrderBackColor.GetBrush(), NewOrderForeColor.GetBrush());
                        }
                    }

                    items.Add(temp);
                }

                if (ZeroPriceLevel == BookView.Detailed && ShowTimeHighlight)
                {
                    if (isBid)
                    {
                        lastBidTime = maxLevelTime;
                    }
                    else
                    {
                        lastAskTime = maxLevelTime;
                    }
                }
                return items;
            }

            /// <summary>
            /// The first volume condition that matches wins. It colours either the whole row or
            /// only the Qty column, depending on the parent's row-by-volume setting. With
            /// quantities shown in lots, the volume is first divided by the lot size, so 250000
            /// with a lot of 100000 is compared as 2.5. Without an instrument it divides by 1.
            /// </summary>
            private void SetRowColorBySize(LevelItem temp, double volume)
            {
                if (Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                    volume /= Instrument2 != null ? Instrument2.LotSize : 1;

                foreach (var cond in parentPanel.VolumeConditions)
                {
                    if (Utils.CompareFloats(volume, cond.Value, cond.ComparingSymbol, -1))
                    {
                        if (parentPanel.ColorRowByVolume)
                        {
                            temp.SetBackBrush(cond.BackColorBrush);
                            temp.SetForeBrush(cond.ForeColorBrush);
                        }
                        else
                        {
                            temp.SetColumnBackBrush(LevelItemColumn.Qty, cond.BackColorBrush);
                            temp.SetColumnForeBrush(LevelItemColumn.Qty, cond.ForeColorBrush);
                        }

                        break;
                    }
                }
            }

            private void SetRowColorBySource(LevelItem temp, string source)
            {
                // Source colouring applies only in the Detailed view, because aggregated rows do
                // not carry a single source.
                if (ZeroPriceLevel != BookView.Detailed) return;

                // The first matching source condition wins. It colours either the row or only the
                // Mp column, following the parent's row-by-source setting.
                foreach (var cond in parentPanel.SourceConditions)
                {
                    if (Utils.CompareStrings(source, cond.Value, cond.ComparingSymbol))
                    {
                        if (parentPanel.ColorRowBySource)
                        {
                            temp.SetBackBrush(cond.BackColorBrush);
                            temp.SetForeBrush(cond.ForeColorBrush);
                        }
                        else
                        {
                            temp.SetColumnBackBrush(LevelItemColumn.Mp, cond.BackColorBrush);
                            temp.SetColumnForeBrush(LevelItemColumn.Mp, cond.ForeColorBrush);
                        }

                        break;
                    }
                }
            }

            /// <summary>
            /// The click path used when trading in the tables is off. It records the clicked row,
            /// switches order entry to a market order when one is allowed, and raises
            /// SymbolPriceClicked. Nothing happens without an order entry panel or a hovered
            /// LevelItem.
            /// </summary>
            private void PopUpOrderWindow(QuickTable level2Control)
            {
                if (level2Control == null || orderEntryPanel == null || IsTradingEnabled)
                {
                    return;
                }

                LevelItem item = level2Control?.HoveredItem as LevelItem;

                if (item == null)
                {
                    return;
                }

                LastQuoteSource = item.Source;
                LastClickedPrice = item.Price;

                NeedsRedraw = true;

                try
                {
                    string exchange = instrument?.FullName;
                    PriceClickArgs args = null;
                    // Click arguments exist only when the instrument has a FullName. Without them
                    // the event is not raised, but the market type is still selected.
                    if (exchange != null)
                    {
                        args = new PriceClickArgs(LastClickedPrice);

                        args.PrimaryValue = level2Control.PrimaryValue;

                        args.Location = level2Control == bidsTable ? PriceClickArgs.ClickLocation.Bids : PriceClickArgs.ClickLocation.Asks;

                        if (instrument.UseUnsprededPriceInMarketDepthOE)
                        {
                            args.UnspreadBid = item.UnspreadBidPrice;
                            args.UnspreadAsk = level2Control.PrimaryValueOrNull;
                        }
                    }

                    if (IsMarketOrderAvailable())
                    {
                        orderEntryPanel.SelectOrderType(OrderTypeMarket);
                    }

                    if (IsSymbolPriceClickEnabled && args != null && SymbolPriceClicked != null)
                    {
                        SymbolPriceClicked(this, args);
                    }
                }
                catch { }

                // Refreshes the order entry panel even when the steps above threw.
                orderEntryPanel.Refresh();
            }

            /// <summary>
            /// The click path used when trading in the tables is on. A quote row places an order at
            /// the row's price, rounded to the nearest point size, for the current order entry
            /// quantity. An order row cancels that order. The order is placed only if
            /// TradeAllowance allows the account, instrument, type and product.
            /// </summary>
            private void ProcessHoveredItemClick(BaseLevelItem hoveredItem, bool isBuy)
            {
                LevelItem levelItem = hoveredItem as LevelItem;

                if (levelItem != null)
                {
                    int ot = IsShortOrderMode ? OrderTypeShort : OrderTypeMarket;
                    int side = isBuy ? SideBuy : SideSell;

                    double price = (double)Instrument2.RoundPriceToNearestPointSize(levelItem.Price);

                    double lockedPrice = 0;

                    // In offset mode, the row price is kept as lockedPrice and the order price
                    // moves by OffsetPips × PipsSize, up for a buy and down for a sell. A price of
                    // 1.2000 with 3 pips of 0.0001 gives 1.2003 for a buy.
                    if (IsShortOrderMode && Utils.UseOffsetOrders())
                    {
                        ot = OrderTypeOffsetMarket;

                        if (side == SideBuy)
                        {
                            lockedPrice = price;
                            price += Utils.OffsetPips * (double)Instrument2.PipsSize;
                        }
                        else
                        {
                            lockedPrice = price;
                            price -= Utils.OffsetPips * (double)Instrument2.PipsSize;
                        }
                    }

                    // When quantities are not shown in lots, the entered amount is divided by the
                    // lot size. For example, 200000 with a lot size of 100000 sends 2.
                    double qty = (double)orderEntryPanel.StopLossValue;
                    if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                    {
                        qty = qty / Instrument2.LotSize;
                    }

                    // The quantity index is saved before placing and restored afterwards, so the
                    // panel's selected quantity after the click matches what it was before.
                    int tempCount = orderEntryPanel.OrderEntryState.GetQuantityIndex();

                    if (TradeHistory.TradeAllowance.Evaluate(new AccountFilter(new List<Account> { orderEntryPanel.SelectedAccount }, instrument, ot, orderEntryPanel.OrderEntryState.ProductType)).IsAllowed)
                    {
                        orderEntryPanel.OrderEntryState.SetPlacedFrom(PlacedFrom.MARKETDEPTH);

                        // A confirmation is shown unless one-click trading is on or confirmations
                        // are turned off.
                        bool showConfirmation = !Utils.oneClickTrading && !Dialogs.ConfirmationSettings.IsDisabled();

                        ScalperControl.PlaceOrder
                        (
                            orderEntryPanel.OrderEntryState,
                            instrument,
                            orderEntryPanel.SelectedAccount,
                            ot,
                            price,
                            side,
                            qty,
                            orderEntryPanel.Duration,
                            orderEntryPanel.OrderEntryState.ProductType,
                            lockedPrice,
                            false,
                            false,
                            0,
                            OrderSide.Default,
                            null,
                            false,
                            0,
                            OrderSide.Default,
                            null,
                            false,
                            0,
                            0,
                            showConfirmation
                        );

                        orderEntryPanel.OrderEntryState.RestoreQuantityIndex(tempCount);

                        return;
                    }
                }
                else
                {
                    // Order rows are tried only when the row is not a LevelItem. A null order is
                    // ignored by CancelOrder.
                    OrderLevelItem orderLevelItem = hoveredItem as OrderLevelItem;

                    if (orderLevelItem != null)
                    {
                        CancelOrder(orderLevelItem.Order);
                    }
                }
            }

            /// <summary>
            /// True only when an account and an instrument exist and both the route, found by name,
            /// and the instrument allow the market order type.
            /// </summary>
            private bool IsMarketOrderAvailable()
            {
                if (SelectedAccount == null || Instrument2 == null)
                {
                    return false;
                }

                Route route = ((CachedInstrument)Instrument2).DataCache?.RouteCache.FindRouteByName(Instrument2.RouteName);
                return route != null && route.IsAllowableOrderType(OrderTypeMarket) && Instrument2.IsAllowOrderType(OrderTypeMarket);
            }

            /// <summary>
            /// Cancellation is queued on ThreadPool2, so the click handler returns without waiting
            /// for the cache.
            /// </summary>
            private void CancelOrder(OrderTypes.ProtectiveOrder orderToCancel)
            {
                if (orderToCancel == null)
                {
                    return;
                }

                var orderIDs = new List<string> { ((ITradeItem)orderToCancel).GetId() };

                ThreadPool2.QueueUserWorkItem(JobAction_CancelOrder_UI, orderIDs);
            }

            /// <summary>
            /// Runs on the pool thread. The instrument is read when the job runs, not when it was
            /// queued.
            /// </summary>
            private void JobAction_CancelOrder_UI(object obj)
            {
                if (obj is List<string> && instrument != null)
                {
                    ((CachedInstrument)instrument).DataCache?.OpenOrdersCache.CancelOrders((List<string>)obj, null, null, PlacedFrom.MARKETDEPTH);
                }
            }

            /// <summary>
            /// A container given through SetL2Container takes precedence. Otherwise the depth comes
            /// from DepthProvider for the instrument and account. Returns false, with both books
            /// null, only when neither source is available.
            /// </summary>
            private bool GetDepthSides(out Charting3.QuoteCacheBase bids, out Charting3.QuoteCacheBase asks)
            {
                bids = asks = null;

                MarketDepth2 level2collect = null;

                if (depthContainer != null)
                {
                    level2collect = depthContainer;
                }
                else if (instrument != null)
                {
                    level2collect = DepthProvider.GetMarketDepth(instrument, SelectedAccount);
                }

                if (level2collect != null)
                {
                    bids = level2collect.GetBidBook(SelectedAccount);
                    asks = level2collect.GetAskBook(SelectedAccount);

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Only the first dragged order row is handled, and only while trading is enabled. Its
            /// first order is repriced to the row under the cursor, then the method returns. If no
            /// dropped object is such a row, the whole drop is passed to DropOperation.
            /// </summary>
            private void ProcessDroppedObjects(object[] args, object sender)
            {
                foreach (object arg in args)
                {
                    if (arg is Level2QuoteItem && ((Level2QuoteItem)arg).OrderLevel != null
                        && IsTradingEnabled)
                    {
                        var l2du = ((Level2QuoteItem)arg).OrderLevel;

                        var selectedOrders = new List<OrderTypes.ProtectiveOrder>();

                        // In read-only mode the list stays empty, but the modify call below still
                        // runs for it.
                        if (l2du.Orders.Count > 0 && !Utils.IsReadOnlyMode)
                        {
                            selectedOrders.Add(l2du.Orders[0]);
                        }

                        QuickTableControls.QuickTable tableLayout = (QuickTableControls.QuickTable)sender;

                        // The target row is found by hit-testing the current cursor position in
                        // the table that received the drop. A miss, row index -1, changes nothing.
                        Point point = tableLayout.PointToClient(Cursor.Position);
                        QuickTableControls.HitTestInfo2 hitInfo = tableLayout.HitTest(point);

                        if (hitInfo.RowIndex != -1)
                        {
                            var draggedLevel2Cell = (Level2QuoteItem)tableLayout.Rows[hitInfo.RowIndex].Item;

                            double orderPrice = 0;

                            if (draggedLevel2Cell.Quote != null)
                            {
                                orderPrice = draggedLevel2Cell.Quote.Price;
                            }
                            else if (draggedLevel2Cell.OrderLevel != null)
                            {
                                orderPrice = draggedLevel2Cell.OrderLevel.Price;
                            }

                            // A price of zero means neither a quote nor an order level was found,
                            // and no modification is sent.
                            if (orderPrice != 0)
                            {
                                ScalperControl.RunModifyOrdersAsync(new object[] { selectedOrders, orderPrice, null });
                            }
                        }
                        return;
                    }
                }

                DropOperation?.Invoke(args);
            }

            /// <summary>
            /// Resets column layouts in both tables; rows are not touched.
            /// </summary>
            public void ClearTables()
            {
                bidsTable.ResetAllColumns();
                asksTable.ResetAllColumns();
            }

            /// <summary>
            /// Value column headers are prefixed with the instrument's Exp2 text. Nothing changes
            /// while the instrument is null.
            /// </summary>
            public void UpdateTableTitles()
            {
                if (bidsTable != null && instrument != null)
                {
                    bidsTable.SetColumnHeader(LevelItemColumn.Value, instrument.Exp2 + " " + Charting.Localization2.Translate("panel.level2.value"));
                    bidsTable.SetColumnHeader(LevelItemColumn.TotalValue, instrument.Exp2 + " " + Charting.Localization2.Translate("panel.level2.Total value"));
                }

                if (asksTable != null && instrument != null)
                {
                    asksTable.SetColumnHeader(LevelItemColumn.Value, instrument.Exp2 + " " + Charting.Localization2.Translate("panel.level2.value"));
                    asksTable.SetColumnHeader(LevelItemColumn.TotalValue, instrument.Exp2 + " " + Charting.Localization2.Translate("panel.level2.Total value"));
                }
            }

            public void SetColumnVisibility(LevelItemColumn type, bool isHidden)
            {
                if (bidsTable != null)
                {
                    bidsTable.SetColumnHidden(type, isHidden);
                }

                if (asksTable != null)
                {
                    asksTable.SetColumnHidden(type, isHidden);
                }
            }

            /// <summary>
            /// Called from the timer thread after every rebuild and from resize. Scroll bar changes
            /// are posted with BeginInvoke, so they run on the UI thread. It returns before the
            /// handle exists, and errors are swallowed.
            /// </summary>
            public void UpdateDepthBar(bool waitForTableRedraw = false)
            {
                try
                {
                    if (!Created)
                    {
                        return;
                    }

                    bool showScroll = false;
                    // The row count is one more than the larger of the two tables' scroll offsets.
                    // Offsets of 12 and 7 give 13.
                    int istCount = Math.Max(asksTable.MaxScrollOffset, bidsTable.MaxScrollOffset) + 1;

                    if (parentPanel != null)
                    {
                        showScroll = parentPanel.VertScrollVisible;
                    }

                    // Show or Hide is posted only when the tracked visibility differs.
                    // scrollBarVisible follows the bar through OnScrollBarVisibleChanged.
                    if (showScroll)
                    {
                        if (!scrollBarVisible)
                        {
                            scrollBar.BeginInvoke(new RefreshHandler(scrollBar.Show));
                        }
                    }
                    else
                    {
                        if (scrollBarVisible)
                        {
                            scrollBar.BeginInvoke(new RefreshHandler(scrollBar.Hide));
                        }
                    }

                    // The range is reposted only when the count changed. scrollMaximum changes
                    // only after the posted call runs, so repeated calls before then post again.
                    if (scrollMaximum != istCount)
                    {
                        // BeginInvoke needs a window handle. Until the scroll bar has one, the
                        // panel itself posts the call.
                        Control control = scrollBar;
                        if (!scrollBar.Created)
                        {
                            control = this;
                        }
                        if (istCount > 0)
                        {
                            // Keeps the current position, capped at the new count. Position 20
                            // with 13 rows posts 13.
                            int value = scrollBar.Value;
                            if (value > istCount)
                            {
                                value = istCount;
                            }

                            control.BeginInvoke(new Action(() => ApplyRowCountSettings(value, istCount)));
                        }
                        else
                        {
                            control.BeginInvoke(new Action(() => ApplyRowCountSettings(0, 0)));
                        }
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// The order entry symbol changes first, then the instrument. Click state is reset and
            /// the unspread quote is republished for the new instrument.
            /// </summary>
            public void SetInstrument(IInstrument ins)
            {
                if (orderEntryPanel != null)
                {
                    orderEntryPanel.SetSymbol(ins);
                }

                Instrument2 = ins;
                NeedsRedraw = true;
                LastQuoteSource = "";
                LastClickedPrice = -1.0;
                PublishLastQuotePrice();
            }

            /// <summary>
            /// The all-lookup account is ignored. A real account also triggers a redraw while
            /// IsRefreshPending is set, because merged orders depend on the account.
            /// </summary>
            public void SetAccount(Account account)
            {
                if (Account.IsAllLookupAccount(account))
                {
                    return;
                }

                if (orderEntryPanel != null)
                {
                    orderEntryPanel.SetAccount(account);
                }

                if (IsRefreshPending)
                {
                    NeedsRedraw = true;
                }
            }

            /// <summary>
            /// Only for a CachedInstrument that uses unspread prices in order entry. It publishes
            /// the last quote's bid through SymbolPriceClicked with location Bids.
            /// </summary>
            public void PublishLastQuotePrice()
            {
                if (instrument is CachedInstrument && ((CachedInstrument)instrument).UseUnsprededPriceInMarketDepthOE)
                {
                    // With no quote yet, the publish is deferred. OnOrderEntryQuoteReceived
                    // retries it when the first Quote1Message arrives.
                    if (instrument.LastQuote == null)
                    {
                        pendingUnspreadPrice = true;
                        return;
                    }

                    PriceClickArgs args = new PriceClickArgs(0.0);
                    args.UnspreadBid = instrument.LastQuote.Bid;
                    args.UnspreadAsk = instrument.LastQuote.Bid;
                    args.Location = PriceClickArgs.ClickLocation.Bids;

                    if (SymbolPriceClicked != null)
                    {
                        SymbolPriceClicked(this, args);
                    }
                }
            }

            /// <summary>
            /// Re-applies top panel permissions, repopulates order entry and queues a rebuild.
            /// </summary>
            public void ReloadData()
            {
                if (topPanel != null)
                {
                    topPanel.ApplyPermissions();
                }

                if (orderEntryPanel != null)
                {
                    orderEntryPanel.Populate();
                }

                NeedsRedraw = true;
            }

            /// <summary>
            /// Re-themes the child panels, resets the fixed brushes, refills all layer and
            /// highlight brushes from the current theme colours, and recreates the three GDI
            /// brushes used for histogram painting. It ends by queuing a rebuild, so existing rows
            /// pick up the new brushes.
            /// </summary>
            public void ThemeChanged()
            {
                if (topPanel != null)
                {
                    topPanel.ThemeChanged();
                }

                if (orderEntryPanel != null)
                {
                    orderEntryPanel.ThemeChanged();
                }

                if (footerPanel != null)
                {
                    footerPanel.ThemeChanged();
                }

                ApplyDefaultTableParamaeters();

                var colors = AppContext2.Instance.ThemeColors.Colors;

                FocusedItemColor = colors.MarketDepth_focused_item_color;
                FocusedItemForeColor = colors.TableGridColor;

                var bidBackBrushes = layerBackBrushes[DepthSide.Bid];

                bidBackBrushes[0] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer0_Bids_BackColor);
                bidBackBrushes[1] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer1_Bids_BackColor);
                bidBackBrushes[2] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer2_Bids_BackColor);
                bidBackBrushes[3] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer3_Bids_BackColor);
                bidBackBrushes[4] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer4_Bids_BackColor);

                var askBackBrushes = layerBackBrushes[DepthSide.Ask];

                askBackBrushes[0] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer0_Offers_BackColor);
                askBackBrushes[1] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer1_Offers_BackColor);
                askBackBrushes[2] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer2_Offers_BackColor);
                askBackBrushes[3] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer3_Offers_BackColor);
                askBackBrushes[4] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer4_Offers_BackColor);

                var bidForeBrushes = layerForeBrushes[DepthSide.Bid];

                bidForeBrushes[0] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer0_Bids_ForeColor);
                bidForeBrushes[1] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer1_Bids_ForeColor);
                bidForeBrushes[2] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer2_Bids_ForeColor);
                bidForeBrushes[3] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer3_Bids_ForeColor);
                bidForeBrushes[4] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer4_Bids_ForeColor);

                var askForeBrushes = layerForeBrushes[DepthSide.Ask];

                askForeBrushes[0] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer0_Offers_ForeColor);
                askForeBrushes[1] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer1_Offers_ForeColor);
                askForeBrushes[2] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer2_Offers_ForeColor);
                askForeBrushes[3] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer3_Offers_ForeColor);
                askForeBrushes[4] = ThemeBrushFactory.FromColor(colors.MarketDepth_Layer4_Offers_ForeColor);

                TableBackColor = colors.MarketDepth_TableBackColor;

                // Growing and then restoring the width leaves the size unchanged, but it raises
                // the scroll bar's resize handling twice.
                if (scrollBar != null)
                {
                    scrollBar.Width += 1;
                    scrollBar.Width -= 1;
                }

                MostSaturatedAskBackBrush = ThemeBrushFactory.FromColor(colors.MostSaturatedAskForeColor);
                MostSaturatedAskForeBrush = ThemeBrushFactory.FromColor(colors.MostSaturatedAskBackColor);
                MostSaturatedBidBackBrush = ThemeBrushFactory.FromColor(colors.MostSaturatedBidForeColor);
                MostSaturatedBidForeBrush = ThemeBrushFactory.FromColor(colors.MostSaturatedBidBackColor);
                FocusedItemForeBrush = ThemeBrushFactory.FromColor(colors.MarketDepth_focused_item_fore_color);

                MostSaturatedAskForeColor = ThemeBrushFactory.FromColor(colors.MostSaturatedAskForeColor);
                MostSaturatedAskBackColor = ThemeBrushFactory.FromColor(colors.MostSaturatedAskBackColor);
                MostSaturatedBidForeColor = ThemeBrushFactory.FromColor(colors.MostSaturatedBidForeColor);
                MostSaturatedBidBackColor = ThemeBrushFactory.FromColor(colors.MostSaturatedBidBackColor);

                NewOrderForeColor = ThemeBrushFactory.FromColor(colors.HighLightNewOrderBackColor);
                NewOrderBackColor = ThemeBrushFactory.FromColor(colors.HighLightNewOrderForeColor);

                BidOrderBackBrush = ThemeBrushFactory.FromColor(colors.LimitOrderColorBack);
                BidOrderForeBrush = ThemeBrushFactory.FromColor(colors.LimitOrderColorFore);

                AskOrderBackBrush = ThemeBrushFactory.FromColor(colors.StopOrderColorBack);
                AskOrderForeBrush = ThemeBrushFactory.FromColor(colors.StopOrderColorFore);

                // The old GDI brushes are disposed before they are replaced, so repeated theme
                // changes do not keep old handles alive.
                rowBackBrush?.Dispose();
                sizeBarBrush?.Dispose();
                histogramForeBrush?.Dispose();
                rowBackBrush = new SolidBrush(colors.TableRowBackColor);

                sizeBarBrush = new SolidBrush(colors.ScalperSizeRendererSizeBarColor);

                histogramForeBrush = new SolidBrush(colors.MarketDepth_SizeHistogram_DefaultForeColor);

                quotePanel?.ThemeChanged();

                NeedsRedraw = true;
            }

            /// <summary>
            /// Re-translates the table names and headers. UpdateTableTitles runs again because the
            /// value headers include translated text.
            /// </summary>
            public void Localize()
            {
                if (bidsTable != null)
                {
                    bidsTable.Localize();
                    bidsTable.Text = Charting.Localization2.Translate("FLev2Panel.FBidsGridQ.TableName");
                }

                if (asksTable != null)
                {
                    asksTable.Localize();
                    asksTable.Text = Charting.Localization2.Translate("FLev2Panel.FAsksGridQ.TableName");
                }

                UpdateTableTitles();

                topPanel?.ApplyLocalization();
                orderEntryPanel?.Localize();

                footerPanel?.Localize();

                quotePanel?.Localize();
            }

            /// <summary>
            /// Forwards the modifier key state to both tables, so both react alike to held keys.
            /// </summary>
            public void ProcessKeys(Keys KeysPressed, bool keyDown)
            {
                bidsTable.SetModifierKeys(KeysPressed, keyDown);
                asksTable.SetModifierKeys(KeysPressed, keyDown);
            }

            /// <summary>
            /// Linear search with a 1e-9 tolerance. Returns the first matching index, or -1 when
            /// none matches.
            /// </summary>
            public int FindPriceLevel(double price)
            {
                for (int i = 0; i < PriceLevels.Count; i++)
                {
                    if (Math.Abs(PriceLevels[i] - price) < 0.000000001)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Adds a price only if no existing entry is within the tolerance.
            /// </summary>
            public void AddPriceLevel(double price)
            {
                if (FindPriceLevel(price) < 0)
                {
                    PriceLevels.Add(price);
                }
            }

            /// <summary>
            /// Removes only the first match within the tolerance.
            /// </summary>
            public void RemovePriceLevel(double price)
            {
                int indx = FindPriceLevel(price);

                if (indx >= 0)
                {
                    PriceLevels.RemoveAt(indx);
                }
            }

            /// <summary>
            /// Exact string match, so keys that differ only in case are kept separately.
            /// </summary>
            public void AddMarketMakerKey(string value)
            {
                if (!MarketMakerKeys.Contains(value))
                {
                    MarketMakerKeys.Add(value);
                }
            }

            /// <summary>
            /// Quote callback. It only flags a redraw and updates the footer, so a burst of quotes
            /// is folded into at most one rebuild per timer tick.
            /// </summary>
            public void newQuote(QuoteMessage message)
            {
                NeedsRedraw = true;

                footerPanel?.UpdateValues();
            }

            /// <summary>
            /// Compares server time ticks with the last time OnTradingDataChanged recorded. The
            /// threshold is 1,000,000 ticks, or 3,000,000 when doubled. The current ticks are
            /// returned either way.
            /// </summary>
            public bool IsRefreshDue(bool doubled, out long now)
            {
                now = Utils.ServerUtcTime.Ticks;
                if ((now - lastUpdateTicks) > (doubled ? 3000000 : 1000000))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Switches order entry between lots and units, then feeds the top panel the last
            /// quote, every day bar and the cached prices again. Those last two come only when the
            /// instrument's data cache has a level-2 book. Errors are swallowed.
            /// </summary>
            public void UpdateLotsDisplay(bool showLots)
            {
                try
                {
                    orderEntryPanel?.UpdateLots(showLots);

                    NeedsRedraw = true;

                    Quote1Message quote1 = null;

                    if (Instrument2 != null && topPanel != null)
                    {
                        quote1 = Instrument2.GetLastQuote(QuoteValid.Any);

                        topPanel.newQuote(quote1);

                        Level2Book dataCache = ((CachedInstrument)Instrument2)?.DataCache != null ? ((CachedInstrument)Instrument2).DataCache.GetLevel2Book() : null;

                        if (dataCache != null)
                        {
                            foreach (InstrumentDayBarMessage infoMessage in Instrument2.InstrumentDayInfo.GetAll())
                            {
                                topPanel.newQuote(infoMessage);
                            }

                            var p = dataCache.GetPrices(Instrument2?.InstrumentDescription);
                            if (p != null)
                            {
                                topPanel.newQuote(p);
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Updates the footer, the top panel's mouse trading state and the order entry ticker.
            /// Errors are swallowed.
            /// </summary>
            public void RefreshTimerTick()
            {
                try
                {
                    footerPanel?.UpdateValues();
                    topPanel?.UpdateMouseTradingState();
                    orderEntryPanel?.Tick();
                }
                catch
                {
                }
            }

            public void UpdateGraphics2()
            {
                orderEntryPanel?.UpdateGraphics();
            }

            /// <summary>
            /// Called every fourth timer tick. It flushes pending top panel updates and refreshes
            /// the footer.
            /// </summary>
            public void RefreshStatus()
            {
                if (topPanel != null)
                {
                    topPanel.FlushPendingUpdates();
                }

                footerPanel?.UpdateValues();
            }

            /// <summary>
            /// Produces a Level2 element with Asks and Bids children, each holding one table's
            /// layout, plus MDTopPanelSett when the top panel has settings. If saving fails, the
            /// error is logged and the element holds what was added so far.
            /// </summary>
            public XmlElement SaveSettings(bool isCommon = true)
            {
                XmlElement xml = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Level2");

                try
                {
                    XmlElement asksNode = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Asks");
                    asksNode.AppendChild(asksTable.SaveLayout(isCommon));
                    xml.AppendChild(asksNode);

                    XmlElement bidsNode = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Bids");
                    bidsNode.AppendChild(bidsTable.SaveLayout(isCommon));
                    xml.AppendChild(bidsNode);

                    if (topPanel != null && topPanel.XmlSettings != null)
                    {
                        XmlElement mdtopPanelSett = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("MDTopPanelSett");
                        mdtopPanelSett.AppendChild(topPanel.XmlSettings);
                        xml.AppendChild(mdtopPanelSett);
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }

                return xml;
            }

            /// <summary>
            /// Reads Asks and Bids by name in any order and loads each one's first child as the
            /// layout. Top panel settings are applied only when applyOnlyTable is false. A
            /// malformed element is logged, and loading stops at that point.
            /// </summary>
            public void LoadSettings(XmlElement xml, bool applyOnlyTable)
            {
                try
                {
                    for (int i = 0; i < xml.ChildNodes.Count; i++)
                    {
                        if (xml.ChildNodes[i].NodeType == XmlNodeType.Element && xml.ChildNodes[i].Name == "Asks")
                        {
                            asksTable.LoadLayout((xml.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement);
                        }

                        if (xml.ChildNodes[i].NodeType == XmlNodeType.Element && xml.ChildNodes[i].Name == "Bids")
                        {
                            bidsTable.LoadLayout((xml.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement);
                        }

                        if (!applyOnlyTable)
                        {
                            if (xml.ChildNodes[i].NodeType == XmlNodeType.Element && xml.ChildNodes[i].Name == "MDTopPanelSett")
                            {
                                if ((xml.ChildNodes[i] as XmlElement).ChildNodes.Count > 0 && topPanel != null)
                                {
                                    topPanel.XmlSettings = (xml.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.Log(String.Concat("Level2Panel::XMLSettings::Set = ", ex.Message));
                }
            }

            /// <summary>
            /// Places a market order priced from the last quote's ask spread for the selected
            /// account. The size comes from the order entry value, divided by the lot size when the
            /// account is not tradable. Nothing is sent without a last quote, and the confirmation
            /// flag is passed as true.
            /// </summary>
            public void SubmitBuyAtAsk()
            {
                double orderSize = (double)orderEntryPanel.StopLossValue;

                if (!orderEntryPanel.IsAccountTradable)
                {
                    orderSize /= orderEntryPanel.SelectedSymbol.LotSize;
                }

                double price = 0;

                if (instrument.LastQuote != null)
                {
                    price = instrument.LastQuote.AskSpread(orderEntryPanel.SelectedAccount, instrument, true);

                    ScalperControl.PlaceOrder(
                        orderEntryPanel.OrderEntryState, instrument, orderEntryPanel.SelectedAccount, OrderTypeMarket
                        , price, SideSell, orderSize, orderEntryPanel.Duration, orderEntryPanel.OrderEntryState.ProductType
                        , 0, false, false, 0, OrderSide.Default, null, false, 0, OrderSide.Default, null, false, 0, 0, true);
                }
            }

            /// <summary>
            /// Mirrors SubmitBuyAtAsk, using the last quote's bid spread for the price.
            /// </summary>
            public void SubmitSellAtBid()
            {
                double orderSize = (double)orderEntryPanel.StopLossValue;

                if (!orderEntryPanel.IsAccountTradable)
                {
                    orderSize /= orderEntryPanel.SelectedSymbol.LotSize;
                }

                double price = 0;

                if (instrument.LastQuote != null)
                {
                    price = instrument.LastQuote.BidSpread(orderEntryPanel.SelectedAccount, instrument, true);

                    ScalperControl.PlaceOrder(
                        orderEntryPanel.OrderEntryState, instrument, orderEntryPanel.SelectedAccount, OrderTypeMarket
                        , price, SideBuy, orderSize, orderEntryPanel.Duration, orderEntryPanel.OrderEntryState.ProductType
                        , 0, false, false, 0, OrderSide.Default, null, false, 0, OrderSide.Default, null, false, 0, 0, true);
                }
            }

            /// <summary>
            /// Returns the session's market-maker names for the instrument when there are any.
            /// Otherwise it returns the distinct non-empty sources found across both books. The
            /// list is empty when no depth is available.
            /// </summary>
            public List<string> GetMarketMakers()
            {
                var ret = new List<string>();

                var marketMakers = global::Charting.UserSession.Current.DCache.GetMarketMakers(Instrument2);

                if (marketMakers?.Count > 0)
                {
                    return marketMakers.Names;
                }

                Charting3.QuoteCacheBase bidsRO;
                Charting3.QuoteCacheBase asksRO;

                if (GetDepthSides(out bidsRO, out asksRO))
                {
                    var bids = bidsRO.GetAllEntries();
                    var asks = asksRO.GetAllEntries();

                    ret = bids.Union(asks).Where(v => !string.IsNullOrEmpty(v.QuoteMessage.Source)).Select(v => v.QuoteMessage.Source).Distinct().ToList();
                }

                return ret;
            }

            /// <summary>
            /// After this call, the container supplies the rows and the instrument subscribe and
            /// unsubscribe helpers do nothing.
            /// </summary>
            public void SetL2Container(MarketDepth2 l2Container)
            {
                subscribeToInstrument = false;
                depthContainer = l2Container;
            }

            public QuickTableControls.IQuickTableHost GetTable()
            {
                return bidsTable;
            }

            /// <summary>
            /// Applies the same column set to both tables.
            /// </summary>
            public void ApplyColumns(List<QuickTableControls.QuickTableColumn> columns)
            {
                bidsTable.ApplyColumns(columns);
                asksTable.ApplyColumns(columns);
            }

            /// <summary>
            /// Runs on the thread pool. timerBusy drops a tick that starts while the previous one
            /// is still running. A rebuild runs only when a change was flagged, and the status
            /// refresh runs when the counter passes 3, which is every fourth tick, about 800 ms at
            /// a 200 ms period.
            /// </summary>
            private void OnRefreshTimer(object state)
            {
                if (timerBusy)
                {
                    return;
                }

                timerBusy = true;
                timerTicks++;

                if (NeedsRedraw)
                {
                    // The flag is cleared before the rebuild, so a change flagged during the
                    // rebuild sets it again and is drawn on the next tick.
                    NeedsRedraw = false;
                    RebuildOrderBook();
                }

                if (timerTicks > 3)
                {
                    timerTicks = 0;
                    RefreshStatus();
                }

                timerBusy = false;
            }

            /// <summary>
            /// Reacts only to items of the current instrument. The timestamp used by IsRefreshDue
            /// moves only when more than 1,000,000 ticks have passed since it was last set, so
            /// within a burst it keeps the earlier value. A redraw is always requested.
            /// </summary>
            private void OnTradingDataChanged(TradeHistory.DataCache2 sender, ITradeItem baseOrderPosition)
            {
                if (baseOrderPosition != null && CachedInstrument.AreSameInstrument(baseOrderPosition.Symbol, instrument))
                {
                    long now = Utils.ServerUtcTime.Ticks;
                    if ((now - lastUpdateTicks) > 1000000)
                    {
                        lastUpdateTicks = now;
                    }

                    NeedsRedraw = true;
                }
            }

            /// <summary>
            /// Completes a publish deferred by PublishLastQuotePrice once a Quote1Message arrives.
            /// The flag is cleared first, so the publish runs once.
            /// </summary>
            private void OnOrderEntryQuoteReceived(object sender, QuoteMessage message)
            {
                if (message is Quote1Message && pendingUnspreadPrice)
                {
                    pendingUnspreadPrice = false;
                    PublishLastQuotePrice();
                }
            }

            /// <summary>
            /// Tracks visibility so that UpdateDepthBar posts Show or Hide only on a real change.
            /// </summary>
            private void OnScrollBarVisibleChanged(object sender, EventArgs e)
            {
                scrollBarVisible = scrollBar.Visible;
            }

            /// <summary>
            /// Both tables take the same first row, so they scroll together.
            /// </summary>
            private void OnScrollBarValueChanged(object sender, EventArgs e)
            {
                bidsTable.SetFirstItemIndex(scrollBar.Value);
                asksTable.SetFirstItemIndex(scrollBar.Value);
            }

            /// <summary>
            /// The bids table takes half the width, for example 200 of 400 pixels. The Fill-docked
            /// asks table takes the rest.
            /// </summary>
            private void OnTablesPanelResize(object sender, EventArgs e)
            {
                if (bidsTable != null)
                {
                    bidsTable.Width = tablesPanel.Width / 2;
                }
                UpdateDepthBar(false);
                quotePanel.AlignToParentBottom();
            }

            /// <summary>
            /// Custom painting for Qty cells of quote rows in Histogram mode only. It fills the row
            /// background, draws a bar whose length follows the row's cumulative volume, draws the
            /// text, and marks the event handled so the table skips its own drawing.
            /// </summary>
            private void OnCellPainting(object sender, TableDrawEventArgs ev)
            {
                if (DisplayMode != DepthMode.Histogram)
                {
                    return;
                }

                if (ev.Column != LevelItemColumn.Qty)
                {
                    return;
                }

                LevelItem level2Item = ev.Item as LevelItem;
                if (level2Item == null)
                {
                    return;
                }

                QuickTable ftrModel = (QuickTable)sender;

                var b = ftrModel == asksTable;
                var c = b ? askVolumeTotal : bidVolumeTotal;

                ev.Graphics.FillRectangle(rowBackBrush, ev.RowBounds);

                if (c != 0)
                {
                    if (ev.RowBounds.Width != 0)
                    {
                        // Bar width is the cumulative volume divided by the side's stored total,
                        // times the row width. For example, 500 of 1000 in an 80-pixel row gives
                        // 40 pixels. A zero total or zero width draws no bar.
                        var a = (int)(level2Item.CumulativeVolume / c * ev.RowBounds.Width);
                        Rectangle rect;

                        // With IsRightAlignedAsks set, bars in the bid table grow from the right
                        // edge. Ask bars, and bid bars otherwise, grow from the left.
                        if (IsRightAlignedAsks && !b)
                        {
                            rect = new Rectangle(ev.RowBounds.X + (ev.RowBounds.Width - a), ev.RowBounds.Y, a, ev.RowBounds.Height);
                        }
                        else
                        {
                            rect = new Rectangle(ev.RowBounds.X, ev.RowBounds.Y, a, ev.RowBounds.Height);
                        }
                        ev.Graphics.FillRectangle(sizeBarBrush, rect);
                    }
                }

                if (histogramForeBrush != null)
                {
                    ComboBoxHelper.DrawString(
                        ev.Graphics, ev.Text, ftrModel.Font, histogramForeBrush, ev.TextBounds, ev.Alignment);
                }

                ev.Handled = true;
            }

            /// <summary>
            /// A visibility change in one table is copied to the other, so both show the same
            /// columns.
            /// </summary>
            private void OnColumnVisibilityChanged(object sender, TableRowEventArgs e)
            {
                var top = (sender == bidsTable) ? asksTable : bidsTable;
                if (top != null)
                {
                    top.SetColumnVisible(e.Column, e.Visible);
                }
            }

            /// <summary>
            /// Both widths from a column resize are copied to the other table, which then refreshes
            /// its column widths.
            /// </summary>
            private void OnColumnSizeChanged(object sender, TableColumnEventArgs e)
            {
                var top = (sender == bidsTable) ? asksTable : bidsTable;
                if (top != null)
                {
                    top.SetColumnWidth(e.FirstColumn, e.FirstWidth);
                    top.SetColumnWidth(e.SecondColumn, e.SecondWidth);
                    top.RefreshColumnWidths();
                }
            }

            /// <summary>
            /// Copies a column move to the other table, keeping the column order identical.
            /// </summary>
            private void OnColumnDisplayIndexChanged(object sender, TableSelectionEventArgs e)
            {
                var top = (sender == bidsTable) ? asksTable : bidsTable;
                if (top != null)
                {
                    top.MoveColumn(e.Column, e.DisplayIndex);
                }
            }

            /// <summary>
            /// Ignored in read-only mode or when no row is hovered. PopUpOrderWindow acts only when
            /// trading is off and the code below only when it is on, so exactly one path runs per
            /// click.
            /// </summary>
            private void OnTableMouseClick(object sender, MouseEventArgs e)
            {
                if (Utils.IsReadOnlyMode)
                {
                    return;
                }

                QuickTable grid = (QuickTable)sender;
                BaseLevelItem hoveredItem = grid.HoveredItem;
                if (hoveredItem == null)
                {
                    return;
                }

                PopUpOrderWindow(grid);

                if (!IsTradingEnabled)
                {
                    return;
                }

                // Only the left button counts as a buy; any other button places the other side.
                ProcessHoveredItemClick(hoveredItem, e.Button == MouseButtons.Left);
            }

            /// <summary>
            /// Only the first dragged object decides the effect, because every branch inside the
            /// loop returns. An order row while trading is enabled gets Move. An object whose exact
            /// runtime type is in DragAllowedTypes gets Copy, and subclasses do not match. An empty
            /// array also gets Copy. With no data or no allowed types, the effect is None.
            /// </summary>
            private void OnTableDragEnter(object sender, DragEventArgs e)
            {
                object[] array = null;
                if (e.Data.GetDataPresent(typeof(object[])))
                {
                    array = (object[])e.Data.GetData(typeof(object[]));
                }
                else if (e.Data.GetDataPresent(typeof(string)))
                {
                    array = new object[1] { e.Data.GetData(typeof(string)) };
                }

                if (array != null && DragAllowedTypes != null)
                {
                    object[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        object obj = array2[i];
                        bool flag = true;
                        if (obj is Level2QuoteItem && ((Level2QuoteItem)obj).OrderLevel != null && IsTradingEnabled)
                        {
                            e.Effect = DragDropEffects.Move;
                            return;
                        }

                        Type[] array3 = DragAllowedTypes;
                        foreach (Type type in array3)
                        {
                            if (obj.GetType() == type)
                            {
                                flag = false;
                            }
                        }

                        if (flag)
                        {
                            e.Effect = DragDropEffects.None;
                            return;
                        }

                        e.Effect = DragDropEffects.Copy;
                        return;
                    }

                    e.Effect = DragDropEffects.Copy;
                    return;
                }

                e.Effect = DragDropEffects.None;
            }

            /// <summary>
            /// String data is checked before an object array. A null payload of either kind is
            /// ignored.
            /// </summary>
            private void OnTableDragDrop(object sender, DragEventArgs e)
            {
                if (e.Data.GetDataPresent(typeof(string)))
                {
                    object data = e.Data.GetData(typeof(string));
                    if (data != null)
                    {
                        ProcessDroppedObjects(new object[1] { data }, sender);
                        return;
                    }
                }
                else if (e.Data.GetDataPresent(typeof(object[])))
                {
                    object[] array = (object[])e.Data.GetData(typeof(object[]));
                    if (array != null)
                    {
                        ProcessDroppedObjects(array, sender);
                    }
                }
            }

            /// <summary>
            /// Keeps the quote panel aligned to the bottom after a resize.
            /// </summary>
            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);
                quotePanel.AlignToParentBottom();
            }

            /// <summary>
            /// One wheel notch, a Delta of 120, moves one row, and scrolling up lowers the value. A
            /// result outside 0 to scrollMaximum is ignored.
            /// </summary>
            protected override void OnMouseWheel(MouseEventArgs e)
            {
                base.OnMouseWheel(e);
                try
                {
                    int num = e.Delta / 120;
                    int num2 = scrollBar.Value - num;

                    if (num2 > -1 && num2 <= scrollMaximum)
                    {
                        scrollBar.Value = num2;
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Stops the timer with Change(-1, -1) and then disposes it. It removes the seven
            /// account event subscriptions added in the constructor and the instrument
            /// subscription. When disposing, it also clears the instrument and disposes the GDI
            /// brushes. All errors are swallowed so that base.Dispose still runs.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (refreshTimer != null)
                    {
                        refreshTimer.Change(-1, -1);
                        refreshTimer.Dispose();
                    }

                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderOpened -= OnTradingDataChanged;
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionOpened -= OnTradingDataChanged;
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionModified -= OnTradingDataChanged;
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderChanged -= OnTradingDataChanged;
                    global::Charting.UserSession.Current.DCache.RemovePositionEvent -= OnTradingDataChanged;
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionClosed -= OnTradingDataChanged;
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderRemoved -= OnTradingDataChanged;

                    UnsubscribeOnInsturmentEvents(instrument);

                    if (disposing)
                    {
                        Instrument2 = null;
                        rowBackBrush?.Dispose();
                        sizeBarBrush?.Dispose();
                        histogramForeBrush?.Dispose();
                    }

                    if (topPanel != null)
                    {
                        topPanel.ReleaseResources();
                    }

                    if (orderEntryPanel != null)
                    {
                        orderEntryPanel.QuoteReceived -= OnOrderEntryQuoteReceived;
                    }

                    base.Dispose(disposing);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Alpha is 25 + 230 × (size − minVolume) / deltaVolume, capped at 255. Sizes 100 to
            /// 500 with size 300 give 140. A span of zero gives NaN, which falls back to 25.
            /// </summary>
            public static Color GetVolumeColor(Color MostSaturatedBidBackColor, Color MostSaturatedAskBackColor, bool isBidTable, double minVolume, double deltaVolume, double size)
            {
                Color color = isBidTable ? MostSaturatedBidBackColor : MostSaturatedAskBackColor;

                var b = (size - minVolume) / deltaVolume;

                int num = Double.IsNaN(b) ? 25 : 25 + (int)(230 * b);

                num = Math.Min(num, 255);

                // A negative span, as when the FixedVolume maximum is below the smallest size,
                // gives a fully opaque colour.
                num = deltaVolume < 0 ? 255 : num;

                return Color.FromArgb(num, (int)color.R, (int)color.G, (int)color.B);
            }
        }
}
