/*
 * Shows an instrument's market depth as two grids side by side, bids docked left and asks filling
 * the rest, with a shared scroll bar, a top panel, an order-entry panel and a status bar. newQuote
 * and the order-event handler do no table work themselves; they set a dirty flag, and a
 * thread-pool timer firing every 200 ms rebuilds the tables through RefreshLevel2Data when that
 * flag is set and runs RecalculateAll on every fourth tick it handles, so bursts of updates
 * coalesce into one rebuild. RefreshLevel2Data fetches both depth sides through TryGetDepth, and
 * FillTable merges in the user's own orders, computes running size and average price and colours
 * rows by the selected ColoringMethod. Column layout and filters changed in one grid are copied to
 * the other, with the kom field stopping the copy from echoing back. With QuickTradingEnabled on,
 * clicks and drags on the grids place, cancel or move orders instead of selecting a price.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace AccountsUi
{
	public partial class Level2Panel2 : Panel, IQuoteListener, Localization.IThemedComponent, Localization.ILocalizedComponent, Theming.IContentControl
	{
		/// <summary>
		/// Assigned once in the constructor from the theming helper; the setter is private so the
		/// value stays fixed for the panel's lifetime.
		/// </summary>
		public string Guid
		{
			get
			{
				return this.kmy;
			}
			private set
			{
				this.kmy = value;
			}
		}

		/// <summary>
		/// The flag is read again by SyncColumns, which reverses display order when it copies the
		/// layout between the grids, so with the flag on the two grids mirror each other around
		/// their shared edge.
		/// </summary>
		public bool ColumnsRightAligned
		{
			get
			{
				return this.kng;
			}
			set
			{
				this.kng = value;
				// Only the ask grid's column alignment is written here; the bid grid's columns are
				// left as they are.
				for (int i = 0; i < this.knc.tableColumns.Count; i++)
				{
					this.knc.tableColumns[i].apvg = (this.kng ? DataGridViewContentAlignment.MiddleLeft : DataGridViewContentAlignment.MiddleRight);
				}
				// Pushes the bid grid's layout onto the ask grid so the mirrored display order
				// matches the new flag.
				this.SyncColumns(this.knb, 0);
			}
		}

		/// <summary>
		/// The constructor sets this only after both grids exist, because the setter dereferences
		/// them without null checks.
		/// </summary>
		public Font TableFont
		{
			get
			{
				return this.knh;
			}
			set
			{
				// The same font goes to both grids and each is refreshed through skx, as this
				// class does after other changes to grid content.
				this.knh = value;
				this.knb.Font = this.knh;
				this.knc.Font = this.knh;
				this.knb.skx();
				this.knc.skx();
			}
		}

		/// <summary>
		/// Stores the flag and copies it to the apsn setting of both grids.
		/// </summary>
		public bool ShowRowHighlight
		{
			get
			{
				return this.kni;
			}
			set
			{
				this.kni = value;
				this.knb.apsn = value;
				this.knc.apsn = value;
				if (value)
				{
					this.knb.apsn = true;
					this.knc.apsn = true;
				}
			}
		}

		/// <summary>
		/// Swapping the instrument runs in a fixed order: drop the old subscription, rebuild the
		/// kno depth flags from the new route, clear the grids, store the instrument, point the
		/// status bar at it, subscribe, mark dirty and retitle the value columns. During
		/// construction this runs before the grids exist, which is why ClearTables and
		/// UpdateColumnHeaders check for null grids. Any exception is logged and swallowed, so the
		/// steps after the failing one are skipped.
		/// </summary>
		public Calendar.Instrument2 Instrument3
		{
			get
			{
				return this.knj;
			}
			set
			{
				try
				{
					// Unsubscribing before knj is overwritten is what releases the old instrument;
					// after the assignment the reference is gone.
					this.UnsubscribeInstrument(this.knj);
					// kno is reset so flag bits from the previous instrument's route do not carry
					// over; FillTable passes it to the depth lookup and to the sort comparer.
					this.kno = 0;
					Route rt = (value != null) ? ((Calendar.__n0ce9f1bb822788dcca55e969)value).DataCache.__n51702b6ec81595b96701775c().__n818449bd7e3af35ccc695cdb(value.RouteId) : null;
					// Bit 8 is added only when the route exists and its SortedMD value is present
					// and true.
					if (rt != null && rt.SortedMD != null && rt.SortedMD.Value)
					{
						this.kno |= (CoreTypes.__nadfa5c07ba25c06fe0a57487)8;
					}
					// Separated-source mode adds bits 4 and 2 together.
					if (Route.IsSeparatedSourceMode(value))
					{
						this.kno |= (CoreTypes.__nadfa5c07ba25c06fe0a57487)4;
						this.kno |= (CoreTypes.__nadfa5c07ba25c06fe0a57487)2;
					}
					// Rows from the old instrument are cleared before the new one is stored, so
					// the next fill starts from empty grids.
					this.ClearTables();
					this.knj = value;
					// The status bar is given the instrument before it becomes the subscribed one.
					this.koa.aqmo = this.knj;
					this.SubscribeInstrument(this.knj);
					this.MarkDirty();
					this.UpdateColumnHeaders();
				}
				catch (Exception ex)
				{
					// Errors are logged with a fixed context tag and not rethrown, so callers of
					// the setter never see them.
					Utils.__n78510eb8c502b5d74fec6973(ex, "Level2Panel::Instrument(set)");
				}
			}
		}

		/// <summary>
		/// Pushes the formatter into every Level2QuoteRow already in either grid; rows that
		/// FillTable fills later get it from knk on each pass.
		/// </summary>
		public PriceFormatter PriceFormat
		{
			get
			{
				return this.knk;
			}
			set
			{
				this.knk = value;
				// Guards against the setter running before both grids have been built.
				if (this.knb != null && this.knc != null)
				{
					QuickTables.QuickTable2[] array = new QuickTables.QuickTable2[]
					{
						this.knb,
						this.knc
					};
					for (int i = 0; i < array.Length; i++)
					{
						for (int j = 0; j < array[i].apsh.Count; j++)
						{
							QuickTables.TreeRow item = array[i].apsh[j];
							if (item.tfy is App.Assets.Level2QuoteRow)
							{
								((App.Assets.Level2QuoteRow)item.tfy).prg = this.knk;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as PriceFormat: the flag goes into the pri field of every existing quote
		/// row, and FillTable writes it again on each fill.
		/// </summary>
		public bool PriceIncludesSpread
		{
			get
			{
				return this.knl;
			}
			set
			{
				this.knl = value;
				if (this.knb != null && this.knc != null)
				{
					QuickTables.QuickTable2[] array = new QuickTables.QuickTable2[]
					{
						this.knb,
						this.knc
					};
					for (int i = 0; i < array.Length; i++)
					{
						for (int j = 0; j < array[i].apsh.Count; j++)
						{
							QuickTables.TreeRow item = array[i].apsh[j];
							if (item.tfy is App.Assets.Level2QuoteRow)
							{
								((App.Assets.Level2QuoteRow)item.tfy).pri = this.knl;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as PriceFormat: the decimal count goes into prh of every existing quote
		/// row, and FillTable writes it again on each fill.
		/// </summary>
		public int QuantityDecimals
		{
			get
			{
				return this.knm;
			}
			set
			{
				this.knm = value;
				if (this.knb != null && this.knc != null)
				{
					QuickTables.QuickTable2[] array = new QuickTables.QuickTable2[]
					{
						this.knb,
						this.knc
					};
					for (int i = 0; i < array.Length; i++)
					{
						for (int j = 0; j < array[i].apsh.Count; j++)
						{
							QuickTables.TreeRow item = array[i].apsh[j];
							if (item.tfy is App.Assets.Level2QuoteRow)
							{
								((App.Assets.Level2QuoteRow)item.tfy).prh = this.knm;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null when there is no order-entry panel; otherwise whatever account that panel
		/// has selected, which decides whose orders are merged into the depth and what depth is
		/// fetched.
		/// </summary>
		private com.TalnoNor.Trading.cache.Account CurrentAccount
		{
			get
			{
				if (this.kna == null)
				{
					return null;
				}
				return this.kna.GetSelectedAccount();
			}
		}

		/// <summary>
		/// Columns 9 and 10 of both grids get the instrument's Exp2 text in front of their
		/// localized titles; nothing happens while a grid or the instrument is missing.
		/// </summary>
		public void UpdateColumnHeaders()
		{
			if (this.knb != null && this.knj != null)
			{
				// sir is set before the header texts change and spe is called after, on each grid.
				this.knb.sir = true;
				this.knb.tableColumns[9].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.value");
				this.knb.tableColumns[10].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.Total value");
				this.knb.spe();
			}
			if (this.knc != null && this.knj != null)
			{
				this.knc.sir = true;
				this.knc.tableColumns[9].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.value");
				this.knc.tableColumns[10].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.Total value");
				this.knc.spe();
			}
		}

		/// <summary>
		/// With waitForTableRedraw set, the ask grid is asked through soy to call back into
		/// RefreshGrids(false) and both grids are refreshed; the scroll-bar work then happens in
		/// that callback. Without it, the scroll bar is shown or hidden to follow the parent's kzv
		/// flag and its range is reset only when the computed maximum differs from the cached knw.
		/// All scroll-bar changes go through BeginInvoke because this is reached from the timer
		/// thread. Every exception is swallowed.
		/// </summary>
		public void RefreshGrids(bool waitForTableRedraw = false)
		{
			try
			{
				if (this.Created)
				{
					// Nothing is done before the panel's handle exists, since BeginInvoke needs
					// one.
					if (waitForTableRedraw)
					{
						this.knc.soy(delegate(QuickTables.QuickTable2 qt)
						{
							this.RefreshGrids(false);
						}, true);
						this.knb.skx();
						this.knc.skx();
					}
					else
					{
						// Without a parent panel the scroll bar is treated as not always visible
						// and gets hidden if it is showing.
						bool alwaysVisible = false;
						if (this.kok != null)
						{
							alwaysVisible = this.kok.kzv;
						}
						// One scroll range serves both grids, taken from the deeper grid; for
						// example MaxScrollValue 3 on bids and 7 on asks gives a maximum of 8.
						int maximum = Math.Max(this.knc.MaxScrollValue, this.knb.MaxScrollValue) + 1;
						if (alwaysVisible)
						{
							// kof mirrors the scroll bar's Visible state through
							// OnScrollBarVisibleChanged, so Show or Hide is queued only when the
							// state needs to change.
							if (!this.kof)
							{
								this.knx.BeginInvoke(new Localization.ActionCallback(this.knx.Show));
							}
						}
						else if (this.kof)
						{
							this.knx.BeginInvoke(new Localization.ActionCallback(this.knx.Hide));
						}
						// knw starts at -1, so the first pass always pushes a range.
						if (this.knw != maximum)
						{
							Control ctrl = this.knx;
							// If the scroll bar has no handle yet, the call is queued on the panel
							// instead, which runs on the same UI thread.
							if (!this.knx.Created)
							{
								ctrl = this;
							}
							// The current position is clamped to the new maximum, so with maximum
							// 8 a value of 10 becomes 8.
							if (maximum > 0)
							{
								int value = this.knx.Value;
								if (value > maximum)
								{
									value = maximum;
								}
								ctrl.BeginInvoke(new Level2Panel2.blk(this.SetScrollBarRange), new object[]
								{
									value,
									maximum
								});
							}
							else
							{
								ctrl.BeginInvoke(new Level2Panel2.blk(this.SetScrollBarRange), new object[]
								{
									0,
									0
								});
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke. A non-positive maximum collapses the bar to
		/// value 1 with maximum 1 and caches 1 in knw; otherwise the maximum is set before the
		/// value and cached for the next comparison in RefreshGrids.
		/// </summary>
		private void SetScrollBarRange(int value, int maximum)
		{
			if (maximum <= 0)
			{
				this.knx.Value = 1;
				this.knx.__n09f81da38b17346f8f227ee6(1);
				this.knw = 1;
				return;
			}
			this.knx.__n09f81da38b17346f8f227ee6(maximum);
			this.knw = maximum;
			this.knx.Value = value;
		}

		public Trading.PositionInfo.StatusBarControl StatusBar
		{
			get
			{
				return this.koa;
			}
		}

		/// <summary>
		/// The flag is kept even while the status bar is missing, but it is applied only to a
		/// status bar that exists.
		/// </summary>
		public bool StatusBarVisible
		{
			get
			{
				return this.kob;
			}
			set
			{
				this.kob = value;
				if (this.koa != null)
				{
					this.koa.Visible = this.kob;
				}
			}
		}

		/// <summary>
		/// Besides showing or hiding the order-entry panel, the top panel's toolbar icons are
		/// refreshed so they reflect the new state.
		/// </summary>
		public bool OrderPanelVisible
		{
			get
			{
				return this.koc;
			}
			set
			{
				this.koc = value;
				if (this.kna != null)
				{
					this.kna.Visible = this.koc;
				}
				if (this.kmz != null)
				{
					this.kmz.UpdateToolbarIcons();
				}
			}
		}

		/// <summary>
		/// Builds the controls and subscriptions and starts the refresh timer. The statements are
		/// ordered so that the status bar exists before Instrument3 is set, the parent is stored
		/// before the grids are created, and both grids exist before the font, alignment and theme
		/// setters run.
		/// </summary>
		public Level2Panel2(Calendar.Instrument2 instr, MarketDepthPanel parent)
		{
			// Defaults: right-aligned (mirrored) columns, row highlight on, click notifications on
			// (knp), status bar and order panel visible, and own orders merged into the depth
			// (kor).
			this.kng = true;
			this.kni = true;
			this.knp = true;
			this.knw = -1;
			this.kob = true;
			this.koc = true;
			// FillTable stops after this many depth entries per side.
			this.kon = 10000;
			// MaxValue baselines mean no quote counts as newer than the previous fill, so the
			// first fill never highlights a row.
			this.kop = DateTime.MaxValue;
			this.koq = DateTime.MaxValue;
			this.kor = true;
			this.kos = new List<double>();
			this.kot = new List<string>();
			this.kpd = new Dictionary<OrderSide, Color[]>
			{
				{
					OrderSide.Buy,
					new Color[5]
				},
				{
					OrderSide.Sell,
					new Color[5]
				}
			};
			this.kpe = new Dictionary<OrderSide, Color[]>
			{
				{
					OrderSide.Buy,
					new Color[5]
				},
				{
					OrderSide.Sell,
					new Color[5]
				}
			};
			this.kpf = new Dictionary<OrderSide, SolidBrush[]>
			{
				{
					OrderSide.Buy,
					new SolidBrush[5]
				},
				{
					OrderSide.Sell,
					new SolidBrush[5]
				}
			};
			this.kpg = new Dictionary<OrderSide, SolidBrush[]>
			{
				{
					OrderSide.Buy,
					new SolidBrush[5]
				},
				{
					OrderSide.Sell,
					new SolidBrush[5]
				}
			};
			this.kpt = ColoringMethod.Histogram;
			// With FixedVolume colouring this factor times the lot size replaces the measured
			// maximum, e.g. 200 × 100 = 20000.
			this.kpu = 200.0;
			// Interval compared against tick differences in OnOrderChanged and IsRefreshDue.
			this.kpx = 1000000L;
			this.kqb = "";
			this.kqc = -1.0;
			this.kqe = Point.Empty;
			this.kqf = -1;
			this.Guid = Theming.__nc679344472d2efbcaa94ddb9.__n46b18fd18f62ed904b902fcd();
			// knz fills the panel and holds the grid panel kny plus the status bar docked at its
			// bottom.
			this.knz = new Panel();
			this.knz.Dock = DockStyle.Fill;
			this.knz.TabStop = false;
			base.Controls.Add(this.knz);
			this.kny = new Panel();
			this.kny.Dock = DockStyle.Fill;
			this.kny.Resize += this.OnGridPanelResize;
			this.kny.TabStop = false;
			this.knz.Controls.Add(this.kny);
			this.koa = new Trading.PositionInfo.StatusBarControl(null);
			this.koa.Size = new Size(base.Width, 27);
			this.koa.Dock = DockStyle.Bottom;
			this.knz.Controls.Add(this.koa);
			// Set before the grids exist; the Instrument3 setter and its helpers skip grid work
			// while they are null.
			this.Instrument3 = instr;
			// The parent must be stored before CreateTable runs, because each table receives it
			// through smq.
			this.kok = parent;
			// The bid grid is docked left at a placeholder width; OnGridPanelResize later sets it
			// to half the grid panel.
			this.knb = this.CreateTable();
			this.knb.Width = 100;
			this.knb.Dock = DockStyle.Left;
			this.knb.AllowDrop = true;
			this.knb.Name = "FBidsGridQ";
			this.knb.DragDrop += this.OnGridDragDrop;
			this.knb.DragEnter += this.OnGridDragEnter;
			this.knb.TabStop = false;
			// The ask grid fills whatever space the left-docked bid grid and the right-docked
			// scroll bar leave.
			this.knc = this.CreateTable();
			this.knc.AllowDrop = true;
			this.knc.Name = "FAsksGridQ";
			this.knc.Dock = DockStyle.Fill;
			this.knc.DragDrop += this.OnGridDragDrop;
			this.knc.DragEnter += this.OnGridDragEnter;
			this.knc.TabStop = false;
			// The scroll bar starts hidden with minimum and step set to 1 and drives both grids
			// through OnScrollBarValueChanged.
			this.knx = new AppContext2.__n5e341935ca31ac1564f267df();
			this.knx.Dock = DockStyle.Right;
			this.knx.__n9e91c0c45a8b87aa834e2b20(new EventHandler(this.OnScrollBarValueChanged));
			this.knx.__n4e47049c8e0879c8e01dcd61(1);
			this.knx.__ne775746977b8dc62268015e5(1);
			this.knx.VisibleChanged += this.OnScrollBarVisibleChanged;
			this.knx.Visible = false;
			this.knx.TabStop = false;
			// The fill-docked ask grid is added first so WinForms docks the scroll bar and the bid
			// grid before it and the ask grid takes the remaining space.
			this.kny.Controls.AddRange(new Control[]
			{
				this.knc,
				this.knb,
				this.knx
			});
			// The top panel and the order-entry panel sit outside knz, docked at the panel's top
			// and bottom.
			this.kmz = new OrderEntry.MdTopPanel(false, -1, -1);
			this.kmz.Dock = DockStyle.Top;
			base.Controls.Add(this.kmz);
			this.kna = new OrderEntry2.MarketDepthOrderEntry(AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02());
			this.kna.Dock = DockStyle.Bottom;
			// QuoteReceived lets a click-price notification that was deferred for lack of a quote
			// fire once the first quote arrives.
			this.kna.QuoteReceived += this.OnQuoteReceived;
			base.Controls.Add(this.kna);
			// Same defaults that ApplyDefaultTableParameters restores: yellow for listed prices,
			// red for listed market-maker keys, light blue selection and black text.
			this.koy = Color.Yellow;
			this.koz = Color.Red;
			this.kpc = Color.LightBlue;
			this.kpa = Color.Black;
			this.kpb = Color.Black;
			// Both setters dereference the grids, so they can run only after both tables are
			// created.
			this.TableFont = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;
			this.ColumnsRightAligned = true;
			// Applies the palette to child panels, layer colours, brushes and highlight colours
			// before the first fill.
			this.ThemeChanged();
			this.knx.SubscribeForParentContainerMouseEvents(null);
			// Seven order events are routed to OnOrderChanged; Dispose removes the same seven
			// handlers, so a new subscription here needs a matching removal there.
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nb965f0886b25bae4051d323f(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n39cc01ae48947ce2cf2ff991(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__ndc4b4fe1440bd2489916fe29(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n54430646a62fdd7a4ad856dc(new AppContext2.OrderEventHandler(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nf4200125d37d2c834a82fb9b(new AppContext2.OrderEventHandler(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n626258c47216449f2cf76a46(new AppContext2.OrderEventHandler(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n49a215bc806cfc04581f01aa(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
			// First tick after 100 ms, then one every 200 ms, on thread-pool threads rather than
			// the UI thread.
			this.kmx = new System.Threading.Timer(new TimerCallback(this.OnTimerTick));
			// Dispose stops and releases this timer before anything else.
			this.kmx.Change(100, 200);
		}

		/// <summary>
		/// Timer callback: koe makes a tick that arrives while the previous one is still running
		/// return at once. A pending dirty flag triggers a rebuild, and on every fourth tick
		/// handled the totals, highlight fading and child panels are recalculated, roughly every
		/// 800 ms.
		/// </summary>
		private void OnTimerTick(object obj)
		{
			// Skipped ticks do not advance the kod counter, so slow rebuilds stretch the
			// recalculation interval.
			if (!this.koe)
			{
				this.koe = true;
				this.kod++;
				if (this.kpy)
				{
					// The flag is cleared before the rebuild, so a MarkDirty arriving during
					// RefreshLevel2Data schedules another rebuild on a later tick instead of being
					// lost.
					this.kpy = false;
					this.RefreshLevel2Data();
				}
				// kod counts 1, 2, 3, 4; at 4 it resets to 0 and RecalculateAll runs.
				if (this.kod > 3)
				{
					this.kod = 0;
					this.RecalculateAll();
				}
				this.koe = false;
			}
		}

		/// <summary>
		/// Only orders whose instrument matches the displayed one mark the panel dirty; the rebuild
		/// happens on the next timer tick. kpw is updated only when more than kpx ticks have passed
		/// since its last update, and IsRefreshDue reads it.
		/// </summary>
		private void OnOrderChanged(DataCache sender, Calendar.Order order)
		{
			// A null order or an order for another instrument is ignored.
			if (order != null && Calendar.NumberFormat.__n8ebf538347f40bb3130aa1cb(order.__n62d729e887ecb3c3c72bf706, this.knj))
			{
				long ticks = Utils.__n9974e059938eb57de1800c8c().Ticks;
				if (ticks - this.kpw > this.kpx)
				{
					this.MarkDirty();
					this.kpw = ticks;
					return;
				}
				this.MarkDirty();
			}
		}

		/// <summary>
		/// Fires the deferred click-price notification at most once: knn is cleared before
		/// NotifyClickPrice runs, and only a Quote1Message triggers it.
		/// </summary>
		private void OnQuoteReceived(object sender, QuoteMessage message)
		{
			if (message is Quote1Message && this.knn)
			{
				this.knn = false;
				this.NotifyClickPrice();
			}
		}

		/// <summary>
		/// Keeps kof in step with the scroll bar so RefreshGrids can tell whether Show or Hide is
		/// needed.
		/// </summary>
		private void OnScrollBarVisibleChanged(object sender, EventArgs e)
		{
			this.kof = this.knx.Visible;
		}

		/// <summary>
		/// Both grids scroll to the same row index, keeping bid and ask levels side by side.
		/// </summary>
		private void OnScrollBarValueChanged(object sender, EventArgs e)
		{
			this.knb.ScrollTo(this.knx.Value);
			this.knc.ScrollTo(this.knx.Value);
		}

		/// <summary>
		/// The bid grid takes half of the grid panel's width; the fill-docked ask grid gets the
		/// rest, and the scroll range is recomputed for the new size.
		/// </summary>
		private void OnGridPanelResize(object sender, EventArgs e)
		{
			if (this.knb != null)
			{
				this.knb.Width = this.kny.Width / 2;
			}
			this.RefreshGrids(false);
		}

		/// <summary>
		/// Refreshes both grids' theme and restores the default highlight colours used by
		/// FillTable: koy for prices in LastTradePrices, koz for keys in MarketMakerKeys, and kpa
		/// and kpb as their text colours. Errors are logged and swallowed.
		/// </summary>
		public void ApplyDefaultTableParameters()
		{
			try
			{
				this.knc.ThemeChanged();
				this.knb.ThemeChanged();
				this.koy = Color.Yellow;
				this.koz = Color.Red;
				this.kpc = Color.LightBlue;
				this.kpa = Color.Black;
				this.kpb = Color.Black;
			}
			catch (Exception ex)
			{
				Utils.__n78510eb8c502b5d74fec6973(ex, "Level2Panel::ApplyDefaultTableParamaeters");
			}
		}

		/// <summary>
		/// Child panels are themed first, then the default table colours are restored, then palette
		/// colours are copied into the five bid and ask layers, brushes are rebuilt and the
		/// highlight colours are set. MarkDirty at the end makes the next tick repaint the rows in
		/// the new colours.
		/// </summary>
		public void ThemeChanged()
		{
			if (this.kmz != null)
			{
				this.kmz.ThemeChanged();
			}
			if (this.kna != null)
			{
				this.kna.ThemeChanged();
			}
			if (this.koa != null)
			{
				this.koa.ThemeChanged();
			}
			// The defaults are reapplied here, so colours set earlier through HighlightBackColor,
			// WarningBackColor, TextColor or TextForeColor are replaced on every theme change.
			this.ApplyDefaultTableParameters();
			this.GridLineColor = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_focused_item_color;
			// kpd holds five background colours per side and kpe five text colours; FillTable
			// picks one by price layer 0 to 4.
			Color[] array = this.kpd[OrderSide.Buy];
			array[0] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Bids_BackColor;
			array[1] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Bids_BackColor;
			array[2] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Bids_BackColor;
			array[3] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Bids_BackColor;
			array[4] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Bids_BackColor;
			Color[] array2 = this.kpd[OrderSide.Sell];
			array2[0] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Offers_BackColor;
			array2[1] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Offers_BackColor;
			array2[2] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Offers_BackColor;
			array2[3] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Offers_BackColor;
			array2[4] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Offers_BackColor;
			Color[] array3 = this.kpe[OrderSide.Buy];
			array3[0] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Bids_ForeColor;
			array3[1] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Bids_ForeColor;
			array3[2] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Bids_ForeColor;
			array3[3] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Bids_ForeColor;
			array3[4] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Bids_ForeColor;
			Color[] array4 = this.kpe[OrderSide.Sell];
			array4[0] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Offers_ForeColor;
			array4[1] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Offers_ForeColor;
			array4[2] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Offers_ForeColor;
			array4[3] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Offers_ForeColor;
			array4[4] = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Offers_ForeColor;
			// Brushes are rebuilt after the colour arrays are filled so they match the new
			// colours.
			this.RebuildBrushes();
			this.knc.apso = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_TableBackColor;
			this.knb.apso = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_TableBackColor;
			if (this.knx != null)
			{
				// Growing and shrinking the width by one pixel makes the scroll bar redo its
				// layout with the new theme.
				this.knx.Width = this.knx.Width + 1;
				this.knx.Width = this.knx.Width - 1;
			}
			// kph, kpi, kpj and kpk are the ask text, ask back, bid text and bid back colours used
			// by Volume and Time colouring; kpq, kpp, kps and kpr get the same palette values for
			// Histogram colouring.
			this.kph = (this.kpq = AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedAskForeColor);
			this.kpi = (this.kpp = AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedAskBackColor);
			this.kpj = (this.kps = AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedBidForeColor);
			this.kpk = (this.kpr = AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedBidBackColor);
			this.kpm = AppContext2.ThemeManager.Current2().ThemePalette.HighLightNewOrderBackColor;
			this.kpl = AppContext2.ThemeManager.Current2().ThemePalette.HighLightNewOrderForeColor;
			this.LimitOrderBackColor = AppContext2.ThemeManager.Current2().ThemePalette.LimitOrderColorBack;
			this.LimitOrderForeColor = AppContext2.ThemeManager.Current2().ThemePalette.LimitOrderColorFore;
			this.StopOrderBackColor = AppContext2.ThemeManager.Current2().ThemePalette.StopOrderColorBack;
			this.StopOrderForeColor = AppContext2.ThemeManager.Current2().ThemePalette.StopOrderColorFore;
			this.ScalperSizeBarColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperSizeRendererSizeBarColor;
			if (this.knc != null)
			{
				// Column 2 is the size column that OnPaintCell draws histogram bars into, so its
				// text colour comes from the histogram palette entry.
				this.knc.tableColumns[2].apvf = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_SizeHistogram_DefaultForeColor;
			}
			if (this.knb != null)
			{
				this.knb.tableColumns[2].apvf = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_SizeHistogram_DefaultForeColor;
			}
			// The new colours appear only after the next tick rebuilds the rows.
			this.MarkDirty();
		}

		/// <summary>
		/// ChangeOptionParams sets this together with StrikePrice and PutCall before resubscribing
		/// the instrument.
		/// </summary>
		public DateTime ExpirationDate
		{
			get
			{
				return this.kog;
			}
			set
			{
				this.kog = value;
			}
		}

		public int PutCall
		{
			get
			{
				return this.koh;
			}
			set
			{
				this.koh = value;
			}
		}

		public decimal StrikePrice
		{
			get
			{
				return this.koi;
			}
			set
			{
				this.koi = value;
			}
		}

		/// <summary>
		/// Each 120-unit wheel notch moves one row, and wheel-up (positive delta) moves towards the
		/// top: delta 240 turns value 5 into 3. A move landing outside 0 to knw is dropped rather
		/// than clamped, so at value 1 a two-notch scroll up does nothing.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			try
			{
				// Integer division drops partial notches, so a high-resolution wheel reporting 60
				// per event moves nothing.
				int steps = e.Delta / 120;
				int newValue = this.knx.Value - steps;
				if (newValue > -1 && newValue <= this.knw)
				{
					this.knx.Value = newValue;
				}
			}
			catch
			{
			}
		}

		public bool ShowOwnOrders
		{
			get
			{
				return this.koj;
			}
			set
			{
				this.koj = value;
			}
		}

		/// <summary>
		/// The same event mask is passed to SubscribeListener and UnsubscribeListener so the pair
		/// matches; a null instrument is skipped.
		/// </summary>
		private void SubscribeInstrument(Calendar.Instrument2 instr)
		{
			if (instr != null)
			{
				instr.SubscribeListener(this, (AppContext2.QuoteEvent)34);
			}
		}

		private void UnsubscribeInstrument(Calendar.Instrument2 instr)
		{
			if (instr != null)
			{
				instr.UnsubscribeListener(this, (AppContext2.QuoteEvent)34);
			}
		}

		/// <summary>
		/// Teardown order: stop the timer so no tick touches disposed controls, drop the seven
		/// order-event handlers added in the constructor, unsubscribe from the instrument, clear
		/// the instrument when disposing, detach the top panel and unhook the order panel's quote
		/// event. Exceptions are swallowed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Change(-1, -1) disables further callbacks before the timer itself is disposed.
				if (this.kmx != null)
				{
					this.kmx.Change(-1, -1);
					this.kmx.Dispose();
					this.kmx = null;
				}
				// Each removal here pairs with a subscription in the constructor; removing a
				// freshly created delegate works because delegates with the same target and method
				// compare equal.
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n3d3eb41831ad6a67fd944048(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n3d057ca1be55770cbc9c46e3(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__ncf095f6ed0c145205af79d88(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nbb22018178b4541cd2ded11a(new AppContext2.OrderEventHandler(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__ne9e7630c9a50fa0046a459d4(new AppContext2.OrderEventHandler(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n1c8d844f25108fa445024d37(new AppContext2.OrderEventHandler(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nac2b63d93a2c5d02f2bc5946(new Action<DataCache, Calendar.Order>(this.OnOrderChanged));
				// Unsubscribes explicitly, since the Instrument3 = null below runs only when
				// disposing is true.
				this.UnsubscribeInstrument(this.knj);
				if (disposing)
				{
					// Runs the full Instrument3 setter with null, which clears both grids and
					// retitles nothing.
					this.Instrument3 = null;
				}
				if (this.kmz != null)
				{
					this.kmz.Detach();
					this.kmz = null;
				}
				if (this.kna != null)
				{
					this.kna.QuoteReceived -= this.OnQuoteReceived;
				}
				this.kok = null;
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The order-entry panel gets the symbol before the panel switches instrument. The selected
		/// key and price are reset to "" and -1, then the click-price notification is sent for the
		/// new instrument.
		/// </summary>
		public void SetInstrument(Calendar.Instrument2 ins)
		{
			if (this.kna != null)
			{
				this.kna.SetSymbol(ins);
			}
			this.Instrument3 = ins;
			this.MarkDirty();
			// kqb and kqc are the values OnCellClick records; -1 means no price selected.
			this.kqb = "";
			this.kqc = -1.0;
			this.NotifyClickPrice();
		}

		/// <summary>
		/// Acts only for NumberFormat instruments with UseUnsprededPriceInMarketDepthOE set.
		/// Without a last quote it sets knn and returns, and OnQuoteReceived retries on the first
		/// quote; otherwise it raises PriceClicked with a zero click price and both unspread prices
		/// set to the last bid, on the bid side.
		/// </summary>
		public void NotifyClickPrice()
		{
			if (this.knj is Calendar.NumberFormat && ((Calendar.NumberFormat)this.knj).UseUnsprededPriceInMarketDepthOE)
			{
				// knn is the pending flag that OnQuoteReceived clears before retrying.
				if (this.knj.LastQuote == null)
				{
					this.knn = true;
					return;
				}
				// Only the unspread fields carry the bid here; the main price passed to the
				// constructor stays 0.0.
				ClickPriceEventArgs value = new ClickPriceEventArgs(0.0);
				value.aovy = new double?(this.knj.LastQuote.Bid);
				value.aovz = new double?(this.knj.LastQuote.Bid);
				value.aowa = ClickPriceEventArgs.OrderEventSide.Bid;
				if (this.ClickSymbolPrice != null)
				{
					this.ClickSymbolPrice(this, value);
				}
			}
		}

		/// <summary>
		/// Acts only when the displayed instrument's FullName contains the given symbol. The option
		/// fields are updated and the same instrument is reassigned through the Instrument3 setter
		/// so the subscription, route flags and grids are rebuilt with them. Errors are logged.
		/// </summary>
		public void ChangeOptionParams(string symbol, int expYear, int expMonth, int expDay, decimal strikePrice, int putCall)
		{
			try
			{
				// Contains matches substrings, so a short symbol also matches longer full names
				// that include it.
				if (this.knj != null && this.knj.FullName.Contains(symbol))
				{
					this.UnsubscribeInstrument(this.knj);
					this.ExpirationDate = new DateTime(expYear, expMonth, expDay);
					this.StrikePrice = strikePrice;
					this.PutCall = putCall;
					// knj is nulled before the reassignment so the setter's own unsubscribe call
					// receives null and skips the instrument already unsubscribed above.
					Calendar.Instrument2 instr = this.knj;
					this.knj = null;
					this.Instrument3 = instr;
				}
			}
			catch (Exception ex)
			{
				Utils.__n78510eb8c502b5d74fec6973(ex, "Level2Panel::changeOptionParams");
			}
		}

		/// <summary>
		/// The "All" pseudo-account is ignored entirely, including the order-entry panel.
		/// </summary>
		public void SetAccount(string account)
		{
			if (account == "All")
			{
				return;
			}
			if (this.kna != null)
			{
				this.kna.SetAccount(account);
			}
			// The account changes whose orders are merged into the depth, so a rebuild is needed
			// only while own-order merging (kor) is on.
			if (this.kor)
			{
				this.MarkDirty();
			}
		}

		/// <summary>
		/// Refreshes the top panel's option buttons and repopulates the order-entry panel, then
		/// schedules a grid rebuild.
		/// </summary>
		public void ReloadPanels()
		{
			if (this.kmz != null)
			{
				this.kmz.RefreshOptionButtons();
			}
			if (this.kna != null)
			{
				this.kna.PopulatePanel();
			}
			this.MarkDirty();
		}

		/// <summary>
		/// Lock-free add and remove: each pass combines or removes the handler against a snapshot
		/// and CompareExchange stores it only if the field still holds that snapshot; otherwise the
		/// loop retries with the newer value, so concurrent subscribers do not overwrite each
		/// other. The events below use the same pattern.
		/// </summary>
		public event TableUpdatedHandler TableUpdated
		{
			add
			{
				TableUpdatedHandler handler = this.OnUpdateTable;
				TableUpdatedHandler previous;
				do
				{
					previous = handler;
					TableUpdatedHandler combined = (TableUpdatedHandler)Delegate.Combine(previous, value);
					handler = Interlocked.CompareExchange<TableUpdatedHandler>(ref this.OnUpdateTable, combined, previous);
				}
				while (handler != previous);
			}
			remove
			{
				TableUpdatedHandler handler = this.OnUpdateTable;
				TableUpdatedHandler previous;
				do
				{
					previous = handler;
					TableUpdatedHandler combined = (TableUpdatedHandler)Delegate.Remove(previous, value);
					handler = Interlocked.CompareExchange<TableUpdatedHandler>(ref this.OnUpdateTable, combined, previous);
				}
				while (handler != previous);
			}
		}

		public event EventHandler PriceClicked
		{
			add
			{
				EventHandler clickSymbolPrice = this.ClickSymbolPrice;
				EventHandler eventHandler;
				do
				{
					eventHandler = clickSymbolPrice;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
					clickSymbolPrice = Interlocked.CompareExchange<EventHandler>(ref this.ClickSymbolPrice, value2, eventHandler);
				}
				while (clickSymbolPrice != eventHandler);
			}
			remove
			{
				EventHandler clickSymbolPrice = this.ClickSymbolPrice;
				EventHandler eventHandler;
				do
				{
					eventHandler = clickSymbolPrice;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
					clickSymbolPrice = Interlocked.CompareExchange<EventHandler>(ref this.ClickSymbolPrice, value2, eventHandler);
				}
				while (clickSymbolPrice != eventHandler);
			}
		}

		public event EventHandler GridHeaderMenuClicked
		{
			add
			{
				EventHandler gridHeaderContextMenuClick = this.GridHeaderContextMenuClick;
				EventHandler eventHandler;
				do
				{
					eventHandler = gridHeaderContextMenuClick;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
					gridHeaderContextMenuClick = Interlocked.CompareExchange<EventHandler>(ref this.GridHeaderContextMenuClick, value2, eventHandler);
				}
				while (gridHeaderContextMenuClick != eventHandler);
			}
			remove
			{
				EventHandler gridHeaderContextMenuClick = this.GridHeaderContextMenuClick;
				EventHandler eventHandler;
				do
				{
					eventHandler = gridHeaderContextMenuClick;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
					gridHeaderContextMenuClick = Interlocked.CompareExchange<EventHandler>(ref this.GridHeaderContextMenuClick, value2, eventHandler);
				}
				while (gridHeaderContextMenuClick != eventHandler);
			}
		}

		/// <summary>
		/// Only knb is checked because both grids are created together in the constructor; smz and
		/// skx run on each grid.
		/// </summary>
		public void ClearTables()
		{
			if (this.knb == null)
			{
				return;
			}
			this.knb.smz();
			this.knc.smz();
			this.knb.skx();
			this.knc.skx();
		}

		public void ReservedHook()
		{
		}

		/// <summary>
		/// Builds one grid with the settings shared by bids and asks. Column-change events go to
		/// SyncColumns and filter changes to SyncFilter so the two grids stay alike, and paint,
		/// mouse and click events go to the panel's handlers. WatchlistRow items can be dropped
		/// onto it.
		/// </summary>
		private QuickTables.QuickTable2 CreateTable()
		{
			QuickTables.QuickTable2 table = new QuickTables.QuickTable2();
			AppContext2.SessionSettings settings = AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02();
			table.sdc = QuickTables.GridSizeMode.Fill;
			table.scp = true;
			table.apsi = false;
			table.scs = false;
			table.apsj = true;
			table.apsf = 16;
			table.shk = true;
			table.sig = false;
			table.scb = true;
			// Three column events and aptt all feed SyncColumns, which copies this grid's layout
			// to the other one.
			table.apuc += this.SyncColumns;
			table.apud += this.SyncColumns;
			table.apue += this.SyncColumns;
			table.aptt += this.OnColumnsChanged;
			table.apsg = QuickTables.SelectionMode.Row;
			table.apuh += this.OnPaintCell;
			table.MouseMove += this.OnGridMouseMove;
			table.apui += this.OnPaintQuickTrading;
			table.apuf += this.OnCellClick;
			table.shr = new CancelEventHandler(this.OnContextMenuOpening);
			// The grid receives a Level2QuoteRow built from the current session settings together
			// with the parent panel.
			table.smq(new App.Assets.Level2QuoteRow(settings), this.kok);
			table.DropTypes.Add(typeof(AccountsPanel.WatchlistRow));
			table.ItemDropped += this.OnItemDropped;
			table.aptu += this.SyncFilter;
			table.TabStop = false;
			table.MouseClick += this.OnGridMouseClick;
			table.CursorProcessing += this.GetCursor;
			table.AllowTotal = false;
			// Five empty rows are created up front; FillTable adds more when the depth is deeper.
			this.AddRows(table, 5);
			// apsj is on while the first rows are added and turned off afterwards.
			table.apsj = false;
			table.sjb = true;
			table.snt(table.tableColumns[1], table.tableColumns[2], true);
			return table;
		}

		/// <summary>
		/// Copies a filter applied in one grid to the other. kom holds the grid being updated, so
		/// when that grid raises its own filter event the nested call returns at once instead of
		/// copying back. The finally block clears kom and schedules a rebuild whether or not smw
		/// threw.
		/// </summary>
		private void SyncFilter(QuickTables.QuickTable2 table, List<Calendar.__n43fafa32fcbddcfcad8b864c> comparers, bool useOrRules)
		{
			if (table == null)
			{
				return;
			}
			try
			{
				// A call coming from the grid currently being updated is the echo of this copy and
				// is ignored.
				if (this.kom == table)
				{
					return;
				}
				// The target is whichever grid did not raise the event.
				this.kom = (this.knb == table) ? this.knc : this.knb;
				this.kom.smw(comparers, useOrRules);
			}
			catch (Exception)
			{
			}
			finally
			{
				// kom is cleared in finally so a failed copy cannot leave column and filter
				// syncing blocked.
				this.kom = null;
				this.MarkDirty();
			}
		}

		/// <summary>
		/// Changes the cursor only in quick-trading mode and when the Utils check returns false:
		/// over a row that holds one of the user's orders (pqy set) the scalper cursor is shown;
		/// elsewhere the grid's cursor is returned unchanged.
		/// </summary>
		private Cursor GetCursor(QuickTables.QuickTable2 table, Point pt, Cursor cur, QuickTables.GridHitInfo info)
		{
			// tby is -1 when the pointer is not over a row.
			if (!this.kqh || Utils.__na54de5d0249635545e1b463e())
			{
				return cur;
			}
			QuickTables.TreeRow row = null;
			if (info.tby != -1)
			{
				row = table.apsh[info.tby];
			}
			if (row != null)
			{
				App.Assets.Level2QuoteRow quoteRow = row.tfy as App.Assets.Level2QuoteRow;
				// pqy is set only on rows FillTable fills from own orders and is nulled on quote
				// rows, so it marks order rows.
				if (quoteRow != null && quoteRow.pqy != null)
				{
					cur = App.Scalper.ScalperControl.acud;
				}
			}
			return cur;
		}

		/// <summary>
		/// kol holds the pressed key only while it is down; OnPaintQuickTrading compares it with
		/// Shift to choose the labels. In quick-trading mode both grids refresh their hover state
		/// so the labels update without a mouse move.
		/// </summary>
		public void UpdateModifierKeys(Keys KeysPressed, bool keyDown)
		{
			this.kol = (keyDown ? KeysPressed : Keys.None);
			if (this.kqh)
			{
				this.knb.RefreshMouseHover();
				this.knc.RefreshMouseHover();
			}
		}

		/// <summary>
		/// A dropped watchlist row is forwarded as a SymbolRequested request with its description;
		/// other senders and a missing subscriber are ignored.
		/// </summary>
		private void OnItemDropped(object sender, EventArgs e)
		{
			AccountsPanel.WatchlistRow watchlistRow = sender as AccountsPanel.WatchlistRow;
			if (watchlistRow != null && this.NeedSetSymbol != null)
			{
				this.NeedSetSymbol(watchlistRow.Description);
			}
		}

		public event Action<LorbeVik.Cache.Instruments.InstrumentDescription> SymbolRequested
		{
			add
			{
				Action<LorbeVik.Cache.Instruments.InstrumentDescription> action = this.NeedSetSymbol;
				Action<LorbeVik.Cache.Instruments.InstrumentDescription> action2;
				do
				{
					action2 = action;
					Action<LorbeVik.Cache.Instruments.InstrumentDescription> value2 = (Action<LorbeVik.Cache.Instruments.InstrumentDescription>)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange<Action<LorbeVik.Cache.Instruments.InstrumentDescription>>(ref this.NeedSetSymbol, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<LorbeVik.Cache.Instruments.InstrumentDescription> action = this.NeedSetSymbol;
				Action<LorbeVik.Cache.Instruments.InstrumentDescription> action2;
				do
				{
					action2 = action;
					Action<LorbeVik.Cache.Instruments.InstrumentDescription> value2 = (Action<LorbeVik.Cache.Instruments.InstrumentDescription>)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange<Action<LorbeVik.Cache.Instruments.InstrumentDescription>>(ref this.NeedSetSymbol, value2, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// Appends count rows, each with its own Level2QuoteRow.
		/// </summary>
		private void AddRows(QuickTables.QuickTable2 quick, int count)
		{
			for (int i = 0; i < count; i++)
			{
				quick.snh(new App.Assets.Level2QuoteRow(AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02()));
			}
			// tfn is cleared on every row, existing ones included; FillTable sets it again for
			// each row it fills on the next pass.
			for (int j = 0; j < quick.apsh.Count; j++)
			{
				quick.apsh[j].tfn = false;
			}
		}

		/// <summary>
		/// Copies column settings, visibility and display order from one grid to the other. kom is
		/// set to the target while copying so the target's own column events, which call back here,
		/// are skipped. When columns are mirrored (kng), display index d becomes Count - 1 - d:
		/// with 12 columns index 2 becomes 9. Exceptions are swallowed.
		/// </summary>
		private void SyncColumns(QuickTables.QuickTable2 table, int index)
		{
			try
			{
				// A call raised by the grid being written to is the echo of this copy and is
				// ignored.
				if (this.kom != table)
				{
					QuickTables.QuickTable2 other = (table == this.knb) ? this.knc : this.knb;
					if (other != null)
					{
						this.kom = other;
						for (int i = 0; i < table.tableColumns.Count; i++)
						{
							other.tableColumns[i].sws = table.tableColumns[i].sws;
							if (other.tableColumns[i].Visible != table.tableColumns[i].swz)
							{
								other.tableColumns[i].Visible = table.tableColumns[i].swz;
							}
							// The copied Visible state is read from the source column's swz while
							// sws is copied across directly.
							int displayIndex = table.tableColumns[i].DisplayIndex;
							if (this.kng)
							{
								displayIndex = table.tableColumns.Count - 1 - displayIndex;
							}
							other.tableColumns[i].DisplayIndex = displayIndex;
						}
						// kom is cleared before ski and skx run on the target, so events those
						// calls raise are synced normally.
						this.kom = null;
						other.ski();
						other.skx();
					}
				}
			}
			catch
			{
			}
		}

		private void OnColumnsChanged(object sender, EventArgs e)
		{
			this.SyncColumns(sender as QuickTables.QuickTable2, 0);
		}

		/// <summary>
		/// Rebuilds both grids from the current depth when koo is not set: fetches both sides,
		/// groups the current account's orders for this instrument once, fills bids then asks from
		/// that shared grouping and queues a scroll refresh after the grids redraw. Runs on the
		/// timer thread; errors are logged.
		/// </summary>
		public void RefreshLevel2Data()
		{
			if (this.koo)
			{
				return;
			}
			try
			{
				CoreTypes.__n30cfc917af4075c83add32a2 lev2Collect;
				CoreTypes.__n30cfc917af4075c83add32a2 lev2Collect2;
				if (this.TryGetDepth(out lev2Collect, out lev2Collect2))
				{
					// One grouping feeds both FillTable calls; FillTable keeps only the orders
					// whose side code matches its grid.
					List<CoreTypes.__neebed2c2946db1052bb08753> collection = App.Scalper.ScalperControl.GroupOrders(this.CurrentAccount, this.knj, (Calendar.Order o) => -1.0, -1.0, null, null);
					this.FillTable(this.knb, lev2Collect, collection, true);
					this.FillTable(this.knc, lev2Collect2, collection, false);
					// true makes RefreshGrids wait for the ask grid's redraw before recomputing
					// the scroll range.
					this.RefreshGrids(true);
				}
			}
			catch (Exception ex)
			{
				Utils.__n78510eb8c502b5d74fec6973(ex, "Level2Panel::RefreshLevel2Data");
			}
		}

		/// <summary>
		/// Writes one side of the book into a grid. The depth entries come from the depth object
		/// using kno, are aggregated unless DisplayMode is Individual, and optionally get the
		/// user's own orders merged and re-sorted. Each entry then fills the next row: quote rows
		/// get running totals, a price layer and colours, order rows get the limit or stop colours.
		/// Rows left over are hidden and the newest quote time is kept for next pass's new-quote
		/// highlighting.
		/// </summary>
		private void FillTable(QuickTables.QuickTable2 list, CoreTypes.__n30cfc917af4075c83add32a2 lev2Collect, List<CoreTypes.__neebed2c2946db1052bb08753> currentOrdersInfo, bool isBid)
		{
			OrderSide colorGroupKey = isBid ? OrderSide.Buy : OrderSide.Sell;
			int precision = this.Instrument3.getPrecision();
			// kno carries the route flags computed in the Instrument3 setter.
			List<CoreTypes.__n6b09cf02c6a21444ea61a998> quotes = lev2Collect.__ndd73caaa8f2fe49f9f6ad158(this.kno);
			// In aggregated modes the depth entries are combined by the helper according to the
			// current display mode.
			if (this.DisplayMode != CoreTypes.__nfd044128c52a49a3071bfb7d.Individual)
			{
				quotes = CoreTypes.__n30cfc917af4075c83add32a2.__n542ca4c693f251fa81dc638a(quotes, this.kpv, false, null, -1.0, -1);
			}
			double maxSize = 0.0;
			// minSize starts from the first entry so the minimum search below works; an empty list
			// gives 0.
			double minSize = (quotes.Count != 0) ? quotes[0].__n3026f0ec9dfdf11b1ac7d707.Size : 0.0;
			// Merging copies the list first so the depth object's own list is left untouched.
			if (this.kor && currentOrdersInfo != null)
			{
				// Errors while merging are swallowed, leaving whatever was already added,
				// unsorted.
				quotes = new List<CoreTypes.__n6b09cf02c6a21444ea61a998>(quotes.ToArray());
				try
				{
					for (int i = 0; i < currentOrdersInfo.Count; i++)
					{
						CoreTypes.__neebed2c2946db1052bb08753 group = currentOrdersInfo[i];
						for (int j = 0; j < group.__n6044c740ebe7568fceaef531.Count; j++)
						{
							Calendar.Order order = group.__n6044c740ebe7568fceaef531[j];
							int side = order.__n4b35ac66e29bc2c151444cfb();
							// Side code 10000 is the one merged into the bid grid and 10001 into
							// the ask grid; orders with any other code are skipped.
							if ((isBid && side == 10000) || (!isBid && side == 10001))
							{
								CoreTypes.__neebed2c2946db1052bb08753 single = new CoreTypes.__neebed2c2946db1052bb08753();
								single.__n6044c740ebe7568fceaef531 = new List<Calendar.Order> { order };
								single.__n839e392a0e8e215c2e5b2e65 = order.__ncccea34b396a3fbc2113dda3();
								single.__n28d3e54eac3a40a6eb5beca3 = group.__n28d3e54eac3a40a6eb5beca3;
								// Orders from the first list are flagged true, which gives their
								// rows LimitOrderBackColor and LimitOrderForeColor; the second
								// list below is flagged false and gets the Stop colours.
								single.__nf6cd4295cda2909a6b3aec80 = true;
								quotes.Add(new CoreTypes.__n856a37fd1aa405b946917f8b(single));
							}
						}
						for (int j = 0; j < group.__n30daa477aeee4c8bdea069a1.Count; j++)
						{
							Calendar.Order order = group.__n30daa477aeee4c8bdea069a1[j];
							int side = order.__n4b35ac66e29bc2c151444cfb();
							if ((isBid && side == 10000) || (!isBid && side == 10001))
							{
								CoreTypes.__neebed2c2946db1052bb08753 single = new CoreTypes.__neebed2c2946db1052bb08753();
								single.__n6044c740ebe7568fceaef531 = new List<Calendar.Order> { order };
								single.__n839e392a0e8e215c2e5b2e65 = order.Amount;
								single.__n28d3e54eac3a40a6eb5beca3 = group.__n28d3e54eac3a40a6eb5beca3;
								// Orders from the second list take their size from Amount, whereas
								// the first list uses the order's own size method.
								single.__nf6cd4295cda2909a6b3aec80 = false;
								quotes.Add(new CoreTypes.__n856a37fd1aa405b946917f8b(single));
							}
						}
					}
					// The comparer sorts by this grid's side and the kno flags so merged orders
					// land among the price levels.
					if (quotes.Count > 0)
					{
						quotes.Sort(new CoreTypes.__nd6bcfdd3d7d54ec47ae91dfd(isBid, this.kno));
					}
				}
				catch
				{
				}
			}
			double cumulativeSize = 0.0;
			double averagePrice = 0.0;
			double previousSize = 0.0;
			double previousAverage = 0.0;
			int layer = -1;
			double lastPrice = double.NaN;
			int rowIndex = 0;
			bool isBidTable = list == this.knb;
			// Grows the grid to fit every entry; rows are never removed here, surplus rows are
			// hidden at the end.
			if (quotes.Count > list.apsh.Count)
			{
				this.AddRows(list, quotes.Count - list.apsh.Count);
			}
			DateTime newestTime = DateTime.MinValue;
			DateTime oldestTime = DateTime.MaxValue;
			// The size range feeds ColorByVolume for Volume and FixedVolume and the bar scale for
			// Histogram.
			if (this.kpt == ColoringMethod.Volume || this.kpt == ColoringMethod.FixedVolume || this.kpt == ColoringMethod.Histogram)
			{
				for (int i = 0; i < quotes.Count; i++)
				{
					if (quotes[i].__n3026f0ec9dfdf11b1ac7d707 != null)
					{
						maxSize = ((quotes[i].__n3026f0ec9dfdf11b1ac7d707.Size > maxSize) ? quotes[i].__n3026f0ec9dfdf11b1ac7d707.Size : maxSize);
						minSize = ((quotes[i].__n3026f0ec9dfdf11b1ac7d707.Size < minSize) ? quotes[i].__n3026f0ec9dfdf11b1ac7d707.Size : minSize);
					}
				}
				// FixedVolume keeps the measured minimum but replaces the maximum with kpu lots,
				// so colour saturation no longer depends on the deepest level.
				if (this.kpt == ColoringMethod.FixedVolume)
				{
					maxSize = this.kpu * (double)this.Instrument3.LotSize;
				}
			}
			// The time range is needed for Time colouring and for new-quote highlighting in
			// Individual mode with knf set.
			if (this.kpt == ColoringMethod.Time || (this.DisplayMode == CoreTypes.__nfd044128c52a49a3071bfb7d.Individual && this.knf))
			{
				for (int j = 0; j < quotes.Count; j++)
				{
					if (quotes[j].__n3026f0ec9dfdf11b1ac7d707 != null)
					{
						DateTime quoteTime = ((QuoteMessage)quotes[j].__n3026f0ec9dfdf11b1ac7d707).cTime;
						newestTime = ((quoteTime > newestTime) ? quoteTime : newestTime);
						oldestTime = ((quoteTime < oldestTime) ? quoteTime : oldestTime);
					}
				}
			}
			// With highlighting off the baselines return to MaxValue, so switching it back on does
			// not highlight every row at once.
			if (this.DisplayMode != CoreTypes.__nfd044128c52a49a3071bfb7d.Individual || !this.knf)
			{
				this.kop = DateTime.MaxValue;
				this.koq = DateTime.MaxValue;
			}
			TimeSpan timeRange = newestTime - oldestTime;
			double sizeRange = maxSize - minSize;
			// At most kon entries (10000 by default) are written per side.
			for (int k = 0; k < quotes.Count; k++)
			{
				if (k >= this.kon)
				{
					break;
				}
				CoreTypes.__n6b09cf02c6a21444ea61a998 item = quotes[k];
				Quote2Message lev2Quote = item.__n3026f0ec9dfdf11b1ac7d707;
				// Own-order entries fill a row without touching the running size or average.
				if (item is CoreTypes.__n856a37fd1aa405b946917f8b)
				{
					CoreTypes.__n856a37fd1aa405b946917f8b orderItem = (CoreTypes.__n856a37fd1aa405b946917f8b)item;
					QuickTables.TreeRow row = list.apsh[rowIndex];
					row.tfn = true;
					row.tfv = false;
					((AccountsPanel.ItemBase)list.apsh[k].tfy).goy = true;
					App.Assets.Level2QuoteRow rowItem = (App.Assets.Level2QuoteRow)row.tfy;
					rowItem.Quote = null;
					rowItem.pqy = orderItem.__n72d58df69e74d2a18f383895;
					rowItem.prc = rowIndex;
					rowItem.prd = 0.0;
					rowItem.prg = this.knk;
					rowItem.Instrument = this.knj;
					rowItem.pre = "";
					rowItem.prf = ((CoreTypes.__n6b09cf02c6a21444ea61a998)orderItem).__n6f9b6d54429c61a0939920b2();
					row.updateItem(rowItem);
					// The true flag set during merging selects the limit colours and false the
					// stop colours.
					row.BackColour = (orderItem.__n72d58df69e74d2a18f383895.__nf6cd4295cda2909a6b3aec80 ? this.LimitOrderBackColor : this.StopOrderBackColor);
					row.tfk = (orderItem.__n72d58df69e74d2a18f383895.__nf6cd4295cda2909a6b3aec80 ? this.LimitOrderForeColor : this.StopOrderForeColor);
					row.ApplyColours(row.BackColour, row.tfk);
					rowIndex++;
				}
				else
				{
					// Only entries with QuoteType 0 and a real price add to the totals; other
					// entries carry the previous running values unchanged.
					if (lev2Quote.QuoteType == 0 && !double.IsNaN(lev2Quote.Price))
					{
						cumulativeSize += lev2Quote.Size;
						// Volume-weighted running average: levels (10.0, 100) then (10.1, 300)
						// give 10.0 after the first and (10.0×100 + 10.1×300) / 400 = 10.075 after
						// the second.
						averagePrice = (previousAverage * previousSize + lev2Quote.Price * lev2Quote.Size) / (previousSize + lev2Quote.Size);
					}
					item.__nfa525f53505af07399e0ec26(cumulativeSize);
					item.__n664bd1ee8d0ab7d6c0c21fe8(averagePrice);
					previousAverage = averagePrice;
					previousSize = cumulativeSize;
					QuickTables.TreeRow row = list.apsh[rowIndex];
					row.tfv = false;
					App.Assets.Level2QuoteRow quoteRow = (App.Assets.Level2QuoteRow)row.tfy;
					quoteRow.pqy = null;
					double price = lev2Quote.Price;
					// A new layer starts when the price differs from the previous level by at
					// least PointSize after rounding both to the instrument's precision, or when
					// either price is NaN. With PointSize 0.01, prices 10.00, 10.00, 10.01 get
					// layers 0, 0, 1.
					if (double.IsNaN(lastPrice) || double.IsNaN(price) || Math.Abs((decimal)Math.Round(lastPrice, precision) - (decimal)Math.Round(price, precision)) >= (decimal)this.Instrument3.PointSize)
					{
						lastPrice = price;
						// Layers cycle 0 to 4: after 4 the value drops to -1 and the increment
						// makes it 0, keeping it a valid index into the five-entry colour arrays.
						layer = ((layer == 4) ? -1 : layer);
						layer++;
					}
					if (row.IsColoured)
					{
						row.ClearColours();
					}
					string mMkey = lev2Quote.MMkey;
					// Colour priority: a price listed in LastTradePrices wins, then a listed
					// market-maker key, then the colouring method.
					if (this.IndexOfPrice(price) >= 0)
					{
						row.BackColour = this.koy;
						row.ForeColour = this.kpa;
					}
					else if (this.kot.Contains(mMkey))
					{
						row.BackColour = this.koz;
						row.ForeColour = this.kpb;
					}
					else if (this.kpt == ColoringMethod.Volume || this.kpt == ColoringMethod.FixedVolume)
					{
						// Background alpha grows with size between minSize and minSize +
						// sizeRange; text colour comes from the side's saturated text colour.
						row.BackColour = Level2Panel2.ColorByVolume(this.kpk, this.kpi, isBidTable, minSize, sizeRange, item.__n3026f0ec9dfdf11b1ac7d707.Size);
						row.ForeColour = (isBidTable ? this.kpj : this.kph);
					}
					else if (this.kpt == ColoringMethod.Time)
					{
						// Alpha grows with the quote's age above the oldest quote: with times 0 to
						// 1000 ms, a quote at 500 ms gets 25 + 230 × 0.5 = 140. If all quotes
						// share one time the ratio is 0/0 = NaN and alpha is 25.
						Color baseColor = isBidTable ? this.kpk : this.kpi;
						TimeSpan age = ((QuoteMessage)item.__n3026f0ec9dfdf11b1ac7d707).cTime - oldestTime;
						double ratio = age.TotalMilliseconds / timeRange.TotalMilliseconds;
						Color color = Color.FromArgb(Math.Min(double.IsNaN(ratio) ? 25 : (25 + (int)(230.0 * ratio)), 255), (int)baseColor.R, (int)baseColor.G, (int)baseColor.B);
						row.BackColour = color;
						row.ForeColour = (isBidTable ? this.kpj : this.kph);
					}
					else if (this.kpt == ColoringMethod.Conditions)
					{
						// Condition colouring starts from the layer colours with the size (2) and
						// source (6) cells reset, then applies source and volume conditions. Their
						// order follows the parent's kzd flag, and where both write whole-row
						// colours the one applied second wins.
						row.tfs[6].ForegroundColor = Color.Empty;
						row.tfs[6].BackgroundColor = Color.Empty;
						row.tfs[2].ForegroundColor = Color.Empty;
						row.tfs[2].BackgroundColor = Color.Empty;
						row.tfi = this.kpd[colorGroupKey][layer];
						row.tfj = this.kpf[colorGroupKey][layer];
						row.tfk = this.kpe[colorGroupKey][layer];
						row.tfl = this.kpg[colorGroupKey][layer];
						string source = item.__n3026f0ec9dfdf11b1ac7d707.Source;
						double size = item.__n3026f0ec9dfdf11b1ac7d707.Size;
						if (this.kok.kzd)
						{
							this.ApplySourceColors(row, source);
							this.ApplyVolumeColors(row, size);
						}
						else
						{
							this.ApplyVolumeColors(row, size);
							this.ApplySourceColors(row, source);
						}
					}
					else if (this.kpt == ColoringMethod.Histogram)
					{
						// Histogram mode stores this side's maximum for OnPaintCell, which draws
						// column 2 as a bar; every other cell gets the side's histogram colours.
						row.BackColour = Color.Empty;
						if (isBid)
						{
							this.knd = maxSize;
						}
						else
						{
							this.kne = maxSize;
						}
						for (int l = 0; l < row.tfs.Count; l++)
						{
							if (l != 2)
							{
								row.tfs[l].BackgroundColor = (isBid ? this.kpr : this.kpp);
								row.tfs[l].ForegroundColor = (isBid ? this.kps : this.kpq);
							}
						}
					}
					else
					{
						// Any other colouring method uses the plain layer colours.
						row.tfi = this.kpd[colorGroupKey][layer];
						row.tfj = this.kpf[colorGroupKey][layer];
						row.tfk = this.kpe[colorGroupKey][layer];
						row.tfl = this.kpg[colorGroupKey][layer];
					}
					// A quote newer than the newest one seen on this grid's previous fill is
					// highlighted; its normal colours are saved in prl and prm and prj = 1 lets
					// FadeHighlights restore them two recalculation passes later.
					if (this.DisplayMode == CoreTypes.__nfd044128c52a49a3071bfb7d.Individual && this.knf && ((QuoteMessage)item.__n3026f0ec9dfdf11b1ac7d707).cTime > (isBidTable ? this.kop : this.koq))
					{
						quoteRow.prl = row.BackColour;
						quoteRow.prm = row.ForeColour;
						row.BackColour = this.kpm;
						row.ForeColour = this.kpl;
						quoteRow.prj = 1;
					}
					else
					{
						quoteRow.prl = row.BackColour;
						quoteRow.prm = row.ForeColour;
					}
					quoteRow.Quote = lev2Quote;
					quoteRow.prc = rowIndex;
					quoteRow.prd = item.__n1c5e9a65daae0340b1451e46();
					quoteRow.Instrument = this.knj;
					quoteRow.pre = mMkey;
					quoteRow.prf = item.__n6f9b6d54429c61a0939920b2();
					quoteRow.prg = this.knk;
					quoteRow.prh = this.knm;
					quoteRow.pri = this.knl;
					// The row is flagged (goy) when the grid's scc check returns false, and then
					// handed to scc, before tfn is copied from goy.
					if (!list.scc.__na028a3d35114253dabb814f3())
					{
						quoteRow.goy = true;
					}
					list.scc.__n4d254688c619dcec7bcd12e8(quoteRow);
					row.tfn = quoteRow.goy;
					row.RefreshAllCells(quoteRow);
					row.updateItem(quoteRow);
					rowIndex++;
				}
			}
			// Rows past the last filled one are unflagged and marked with tfv instead of being
			// removed, so they can be reused next pass.
			for (int m = rowIndex; m < list.apsh.Count; m++)
			{
				((AccountsPanel.ItemBase)list.apsh[m].tfy).goy = false;
				list.apsh[m].tfn = false;
				list.apsh[m].tfv = true;
			}
			// The newest time is saved per grid and becomes the highlight threshold of the next
			// fill.
			if (this.DisplayMode == CoreTypes.__nfd044128c52a49a3071bfb7d.Individual && this.knf)
			{
				if (isBidTable)
				{
					this.kop = newestTime;
					return;
				}
				this.koq = newestTime;
			}
		}

		/// <summary>
		/// The first volume condition that matches wins. With the parent's kzc set it colours the
		/// whole row, otherwise only the size cell (column 2). When the session setting checked
		/// here is on, volume is compared in lots: size 500 with LotSize 100 is tested as 5.
		/// </summary>
		private void ApplyVolumeColors(QuickTables.TreeRow row, double volume)
		{
			// Without an instrument the divisor is 1, so the raw size is compared.
			if (AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1())
			{
				volume /= ((this.Instrument3 != null) ? ((double)this.Instrument3.LotSize) : 1.0);
			}
			for (int i = 0; i < this.kok.VolumeConditions.Count; i++)
			{
				com.TalnoNor.Trading.gui.panel.Condition<double> condition = this.kok.VolumeConditions[i];
				if (Utils.__n937f575c50f3ed3d298659d2(volume, condition.Value, condition.ComparingSymbol, -1))
				{
					// Whole-row colours go into the row's tfi to tfl fields, the same ones layer
					// colouring writes.
					if (this.kok.kzc)
					{
						row.tfi = condition.BackColor;
						row.tfj = condition.BackColorBrush;
						row.tfk = condition.TextColor;
						row.tfl = condition.ForeColorBrush;
						return;
					}
					QuickTables.GridStyle style = row.tfs[2];
					style.suy = condition.BackColor;
					style.suz = condition.BackColorBrush;
					style.sva = condition.TextColor;
					style.svb = condition.ForeColorBrush;
					return;
				}
			}
		}

		/// <summary>
		/// Applies only in Individual mode, where each row keeps a single source. The first
		/// matching source condition wins; with the parent's kzd set it colours the whole row,
		/// otherwise only the source cell (column 6).
		/// </summary>
		private void ApplySourceColors(QuickTables.TreeRow row, string source)
		{
			if (this.DisplayMode != CoreTypes.__nfd044128c52a49a3071bfb7d.Individual)
			{
				return;
			}
			for (int i = 0; i < this.kok.kza.Count; i++)
			{
				com.TalnoNor.Trading.gui.panel.Condition<string> condition = this.kok.kza[i];
				if (Utils.__n937f575c50f3ed3d298659d2(source, condition.Value, condition.ComparingSymbol))
				{
					if (this.kok.kzd)
					{
						row.tfi = condition.BackColor;
						row.tfj = condition.BackColorBrush;
						row.tfk = condition.TextColor;
						row.tfl = condition.ForeColorBrush;
						return;
					}
					QuickTables.GridStyle style = row.tfs[6];
					style.suy = condition.BackColor;
					style.suz = condition.BackColorBrush;
					style.sva = condition.TextColor;
					style.svb = condition.ForeColorBrush;
					return;
				}
			}
		}

		/// <summary>
		/// Scales alpha with size from 25 at minVolume towards 255 at minVolume + deltaVolume: min
		/// 100, delta 400, size 300 gives ratio 0.5 and alpha 140. The RGB channels come from the
		/// side's saturated background colour.
		/// </summary>
		public static Color ColorByVolume(Color MostSaturatedBidBackColor, Color MostSaturatedAskBackColor, bool isBidTable, double minVolume, double deltaVolume, double size)
		{
			Color color = isBidTable ? MostSaturatedBidBackColor : MostSaturatedAskBackColor;
			// With deltaVolume 0 and size equal to minVolume this is 0/0 = NaN, which maps to
			// alpha 25.
			double ratio = (size - minVolume) / deltaVolume;
			int alpha = double.IsNaN(ratio) ? 25 : (25 + (int)(230.0 * ratio));
			alpha = Math.Min(alpha, 255);
			// A negative range gives full alpha; FixedVolume produces one when kpu lots is below
			// the smallest size.
			alpha = ((deltaVolume < 0.0) ? 255 : alpha);
			return Color.FromArgb(alpha, (int)color.R, (int)color.G, (int)color.B);
		}

		public int MaxRows
		{
			get
			{
				return 10;
			}
		}

		/// <summary>
		/// Rows whose price matches an entry here get HighlightBackColor and TextColor in
		/// FillTable; the list is returned directly, so changes through it take effect on the next
		/// rebuild.
		/// </summary>
		public List<double> LastTradePrices
		{
			get
			{
				return this.kos;
			}
		}

		/// <summary>
		/// Returns the first index within 1e-9 of the price, or -1; 10.1 and 10.1000000001 count as
		/// equal.
		/// </summary>
		public int IndexOfPrice(double price)
		{
			for (int i = 0; i < this.kos.Count; i++)
			{
				// A tolerance is used instead of == so prices from separate computations still
				// match.
				if (Math.Abs(this.kos[i] - price) < 1E-09)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Adds the price only if no entry lies within the IndexOfPrice tolerance, so
		/// near-duplicates are rejected; returns whether it was added.
		/// </summary>
		public bool AddPrice(double price)
		{
			if (this.IndexOfPrice(price) < 0)
			{
				this.kos.Add(price);
				return true;
			}
			return false;
		}

		public bool RemovePrice(double price)
		{
			int index = this.IndexOfPrice(price);
			if (index >= 0)
			{
				this.kos.RemoveAt(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rows whose MMkey appears here get WarningBackColor and TextForeColor, unless the price
		/// is also listed in LastTradePrices.
		/// </summary>
		public List<string> MarketMakerKeys
		{
			get
			{
				return this.kot;
			}
		}

		/// <summary>
		/// Keys match exactly and case-sensitively, as string equality in List.Contains does; a
		/// duplicate is refused and false returned.
		/// </summary>
		public bool AddMarketMakerKey(string value)
		{
			if (!this.kot.Contains(value))
			{
				this.kot.Add(value);
				return true;
			}
			return false;
		}

		public Color LimitOrderBackColor
		{
			get
			{
				return this.kou;
			}
			set
			{
				this.kou = value;
			}
		}

		public Color LimitOrderForeColor
		{
			get
			{
				return this.kov;
			}
			set
			{
				this.kov = value;
			}
		}

		public Color StopOrderBackColor
		{
			get
			{
				return this.kow;
			}
			set
			{
				this.kow = value;
			}
		}

		public Color StopOrderForeColor
		{
			get
			{
				return this.kox;
			}
			set
			{
				this.kox = value;
			}
		}

		/// <summary>
		/// Applied by FillTable to rows whose price is in LastTradePrices; ThemeChanged resets it
		/// to yellow.
		/// </summary>
		public Color HighlightBackColor
		{
			get
			{
				return this.koy;
			}
			set
			{
				this.koy = value;
			}
		}

		/// <summary>
		/// Applied by FillTable to rows whose market-maker key is listed; ThemeChanged resets it to
		/// red.
		/// </summary>
		public Color WarningBackColor
		{
			get
			{
				return this.koz;
			}
			set
			{
				this.koz = value;
			}
		}

		public Color TextColor
		{
			get
			{
				return this.kpa;
			}
			set
			{
				this.kpa = value;
			}
		}

		public Color TextForeColor
		{
			get
			{
				return this.kpb;
			}
			set
			{
				this.kpb = value;
			}
		}

		/// <summary>
		/// Both grids share one line colour; the getter reads the bid grid. OnPaintCell also uses
		/// it for the hover outline, which is skipped when it is Color.Empty.
		/// </summary>
		public Color GridLineColor
		{
			get
			{
				return this.knb.apsw;
			}
			set
			{
				this.knb.apsw = (this.knc.apsw = value);
			}
		}

		public Color HeaderBackColor
		{
			get
			{
				return this.knb.apsu;
			}
			set
			{
				this.knc.apsu = value;
				this.knb.apsu = value;
			}
		}

		public Color TableBackColor
		{
			get
			{
				return this.knb.apso;
			}
			set
			{
				this.knc.apso = value;
				this.knb.apso = value;
			}
		}

		public Color SelectionColor
		{
			get
			{
				return this.kpc;
			}
			set
			{
				this.kpc = value;
			}
		}

		/// <summary>
		/// Creates a brush for each layer colour of both sides. The layer colour properties below
		/// change only the colour arrays, so after setting them this must run before brushes match,
		/// because FillTable reads colours and brushes separately.
		/// </summary>
		public void RebuildBrushes()
		{
			foreach (KeyValuePair<OrderSide, Color[]> keyValuePair in this.kpd)
			{
				for (int i = 0; i < keyValuePair.Value.Length; i++)
				{
					this.kpf[keyValuePair.Key][i] = new SolidBrush(keyValuePair.Value[i]);
				}
			}
			foreach (KeyValuePair<OrderSide, Color[]> keyValuePair2 in this.kpe)
			{
				for (int j = 0; j < keyValuePair2.Value.Length; j++)
				{
					this.kpg[keyValuePair2.Key][j] = new SolidBrush(keyValuePair2.Value[j]);
				}
			}
		}

		/// <summary>
		/// Changes only the colour array; RebuildBrushes must run before the layer brush follows.
		/// The other layer properties below behave the same way.
		/// </summary>
		public Color BidBackColorLayer0
		{
			get
			{
				return this.kpd[OrderSide.Buy][0];
			}
			set
			{
				this.kpd[OrderSide.Buy][0] = value;
			}
		}

		public Color BidBackColorLayer1
		{
			get
			{
				return this.kpd[OrderSide.Buy][1];
			}
			set
			{
				this.kpd[OrderSide.Buy][1] = value;
			}
		}

		public Color BidBackColorLayer2
		{
			get
			{
				return this.kpd[OrderSide.Buy][2];
			}
			set
			{
				this.kpd[OrderSide.Buy][2] = value;
			}
		}

		public Color BidBackColorLayer3
		{
			get
			{
				return this.kpd[OrderSide.Buy][3];
			}
			set
			{
				this.kpd[OrderSide.Buy][3] = value;
			}
		}

		public Color BidBackColorLayer4
		{
			get
			{
				return this.kpd[OrderSide.Buy][4];
			}
			set
			{
				this.kpd[OrderSide.Buy][4] = value;
			}
		}

		public Color AskBackColorLayer0
		{
			get
			{
				return this.kpd[OrderSide.Sell][0];
			}
			set
			{
				this.kpd[OrderSide.Sell][0] = value;
			}
		}

		public Color AskBackColorLayer1
		{
			get
			{
				return this.kpd[OrderSide.Sell][1];
			}
			set
			{
				this.kpd[OrderSide.Sell][1] = value;
			}
		}

		public Color AskBackColorLayer2
		{
			get
			{
				return this.kpd[OrderSide.Sell][2];
			}
			set
			{
				this.kpd[OrderSide.Sell][2] = value;
			}
		}

		public Color AskBackColorLayer3
		{
			get
			{
				return this.kpd[OrderSide.Sell][3];
			}
			set
			{
				this.kpd[OrderSide.Sell][3] = value;
			}
		}

		public Color AskBackColorLayer4
		{
			get
			{
				return this.kpd[OrderSide.Sell][4];
			}
			set
			{
				this.kpd[OrderSide.Sell][4] = value;
			}
		}

		public Color BidForeColorLayer0
		{
			get
			{
				return this.kpe[OrderSide.Buy][0];
			}
			set
			{
				this.kpe[OrderSide.Buy][0] = value;
			}
		}

		public Color BidForeColorLayer1
		{
			get
			{
				return this.kpe[OrderSide.Buy][1];
			}
			set
			{
				this.kpe[OrderSide.Buy][1] = value;
			}
		}

		public Color BidForeColorLayer2
		{
			get
			{
				return this.kpe[OrderSide.Buy][2];
			}
			set
			{
				this.kpe[OrderSide.Buy][2] = value;
			}
		}

		public Color BidForeColorLayer3
		{
			get
			{
				return this.kpe[OrderSide.Buy][3];
			}
			set
			{
				this.kpe[OrderSide.Buy][3] = value;
			}
		}

		public Color BidForeColorLayer4
		{
			get
			{
				return this.kpe[OrderSide.Buy][4];
			}
			set
			{
				this.kpe[OrderSide.Buy][4] = value;
			}
		}

		public Color AskForeColorLayer0
		{
			get
			{
				return this.kpe[OrderSide.Sell][0];
			}
			set
			{
				this.kpe[OrderSide.Sell][0] = value;
			}
		}

		public Color AskForeColorLayer1
		{
			get
			{
				return this.kpe[OrderSide.Sell][1];
			}
			set
			{
				this.kpe[OrderSide.Sell][1] = value;
			}
		}

		public Color AskForeColorLayer2
		{
			get
			{
				return this.kpe[OrderSide.Sell][2];
			}
			set
			{
				this.kpe[OrderSide.Sell][2] = value;
			}
		}

		public Color AskForeColorLayer3
		{
			get
			{
				return this.kpe[OrderSide.Sell][3];
			}
			set
			{
				this.kpe[OrderSide.Sell][3] = value;
			}
		}

		public Color AskForeColorLayer4
		{
			get
			{
				return this.kpe[OrderSide.Sell][4];
			}
			set
			{
				this.kpe[OrderSide.Sell][4] = value;
			}
		}

		/// <summary>
		/// The brush built here paints the histogram bars in OnPaintCell, so the colour must be set
		/// through this property for the bars to follow it.
		/// </summary>
		public Color ScalperSizeBarColor
		{
			get
			{
				return this.kpo;
			}
			set
			{
				this.kpo = value;
				this.kpn = new SolidBrush(this.kpo);
			}
		}

		/// <summary>
		/// A real change clears both grids and schedules a rebuild; assigning the current mode does
		/// nothing.
		/// </summary>
		public CoreTypes.__nfd044128c52a49a3071bfb7d DisplayMode
		{
			get
			{
				return this.kpv;
			}
			set
			{
				if (this.kpv != value)
				{
					this.kpv = value;
					this.knc.smz();
					this.knb.smz();
					this.MarkDirty();
				}
			}
		}

		public bool NeedsRedraw
		{
			get
			{
				return this.kpy;
			}
		}

		/// <summary>
		/// Quote listener callback: it only sets the dirty flag and refreshes the status bar's abuf
		/// display; the timer does the grid rebuild.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			this.MarkDirty();
			if (this.koa != null)
			{
				this.koa.abuf();
			}
		}

		/// <summary>
		/// True when more than kpx ticks have passed since kpw was last stored, or three times that
		/// when doubled: with kpx 1,000,000 the doubled threshold is 3,000,000. now returns the
		/// current tick reading to the caller.
		/// </summary>
		public bool IsRefreshDue(bool doubled, out long now)
		{
			now = Utils.__n9974e059938eb57de1800c8c().Ticks;
			return now - this.kpw > (doubled ? (this.kpx * 3L) : this.kpx);
		}

		/// <summary>
		/// Switches the order-entry panel's lot display, schedules a grid rebuild and feeds the top
		/// panel the last quote, the day bars and the instrument prices again so it redraws with
		/// the new setting. Errors are swallowed.
		/// </summary>
		public void SetShowLots(bool showLots)
		{
			try
			{
				if (this.kna != null)
				{
					this.kna.UpdateLots(showLots);
				}
				this.MarkDirty();
				Quote1Message quote1Message = null;
				if (this.Instrument3 != null && this.kmz != null)
				{
					// Replay happens only when both the instrument and the top panel exist.
					quote1Message = this.Instrument3.GetLastQuote(0);
					this.kmz.newQuote(quote1Message);
					// The day bars and instrument prices are replayed only when the instrument's
					// data cache supplies a book.
					AppContext2.Level2Book dataCache = (this.Instrument3 != null && ((Calendar.__n0ce9f1bb822788dcca55e969)this.Instrument3).DataCache != null) ? ((AppContext2.Level2Book)((Calendar.__n0ce9f1bb822788dcca55e969)this.Instrument3).DataCache.__n4d6e2a57ceead00b4505786a()) : null;
					if (dataCache != null)
					{
						foreach (InstrumentDayBarMessage message in this.Instrument3.InstrumentDayInfo.__n12353b56ec6524e968fb3b23())
						{
							this.kmz.newQuote(message);
						}
						InstrumentPricesMessage instrumentPricesMessage = dataCache.__n178df0b26da660d0c00fca55((this.Instrument3 != null) ? this.Instrument3.InstrumentDescription : null);
						if (instrumentPricesMessage != null)
						{
							this.kmz.newQuote(instrumentPricesMessage);
						}
					}
				}
			}
			catch
			{
			}
		}

		public void MarkDirty()
		{
			this.kpy = true;
		}

		/// <summary>
		/// A null list makes OnGridDragEnter refuse every drag.
		/// </summary>
		public Type[] AcceptedDragTypes
		{
			get
			{
				return this.kpz;
			}
			set
			{
				this.kpz = value;
			}
		}

		/// <summary>
		/// Decides the drop effect from the first dragged item alone, because every branch inside
		/// the loop returns on its first pass. An own-order row in quick-trading mode gets Move;
		/// otherwise the item must be of one of the accepted types exactly, giving Copy, or None.
		/// </summary>
		private void OnGridDragEnter(object sender, DragEventArgs e)
		{
			object[] array = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				array = (object[])e.Data.GetData(typeof(object[]));
			}
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				array = new object[]
				{
					e.Data.GetData(typeof(string))
				};
			}
			// A string payload is wrapped in a one-element array so it is checked like an object[]
			// payload.
			if (array != null && this.kpz != null)
			{
				foreach (object obj in array)
				{
					bool rejected = true;
					App.Assets.Level2QuoteRow quoteRow;
					// Own-order rows can be dragged to move the order regardless of the accepted
					// types.
					if ((quoteRow = (obj as App.Assets.Level2QuoteRow)) != null && quoteRow.pqy != null && this.QuickTradingEnabled)
					{
						e.Effect = DragDropEffects.Move;
						return;
					}
					// The type comparison is exact, so subclasses of an accepted type are refused.
					foreach (Type type in this.kpz)
					{
						if (obj.GetType() == type)
						{
							rejected = false;
						}
					}
					if (rejected)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					e.Effect = DragDropEffects.Copy;
					return;
				}
				// Reached only for an empty array, which is accepted as Copy.
				e.Effect = DragDropEffects.Copy;
				return;
			}
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// A string payload is checked before object[]; either is passed on to ProcessDroppedItems
		/// with the grid that received the drop.
		/// </summary>
		private void OnGridDragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				object data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					this.ProcessDroppedItems(new object[]
					{
						data
					}, sender);
					return;
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				object[] array = (object[])e.Data.GetData(typeof(object[]));
				if (array != null)
				{
					this.ProcessDroppedItems(array, sender);
					return;
				}
			}
		}

		/// <summary>
		/// The first dragged own-order row in quick-trading mode moves that order to the price of
		/// the row under the cursor and ends processing, so ItemsDropped is not raised for that
		/// drop. Otherwise every item is passed to ItemsDropped.
		/// </summary>
		protected void ProcessDroppedItems(object[] args, object sender)
		{
			foreach (object obj in args)
			{
				App.Assets.Level2QuoteRow draggedRow;
				if ((draggedRow = (obj as App.Assets.Level2QuoteRow)) != null && draggedRow.pqy != null && this.QuickTradingEnabled)
				{
					CoreTypes.__neebed2c2946db1052bb08753 orderGroup = draggedRow.pqy;
					List<Calendar.Order> list = new List<Calendar.Order>();
					// Only the first order of the dragged group is moved, and none when the Utils
					// check returns true.
					if (orderGroup.__n6044c740ebe7568fceaef531.Count > 0 && !Utils.__na54de5d0249635545e1b463e())
					{
						list.Add(orderGroup.__n6044c740ebe7568fceaef531[0]);
					}
					QuickTables.QuickTable2 table = (QuickTables.QuickTable2)sender;
					Point p = table.PointToClient(Cursor.Position);
					// The drop target is found from the current cursor position, not from the drag
					// event's coordinates.
					QuickTables.GridHitInfo hitInfo = table.spk(p);
					if (hitInfo.tby != -1)
					{
						App.Assets.Level2QuoteRow targetRow = (App.Assets.Level2QuoteRow)table.apsh[hitInfo.tby].tfy;
						double price = 0.0;
						// The target price comes from the row's quote or, for an order row, from
						// its group's price; a row with neither leaves 0 and nothing is sent.
						if (targetRow.Quote != null)
						{
							price = targetRow.Quote.Price;
						}
						else if (targetRow.pqy != null)
						{
							price = targetRow.pqy.__n28d3e54eac3a40a6eb5beca3;
						}
						// The order call runs on a pool thread with the order list and target
						// price.
						if (price != 0.0)
						{
							AppContext2.ThreadPoolHelper.__n19e8843cf4bd126d51be3a15(new WaitCallback(App.Scalper.ScalperControl.StartCancelOrdersAsync), new object[]
							{
								list,
								price,
								null
							});
						}
					}
					return;
				}
			}
			// Items reach subscribers unchanged; nothing happens without a subscriber.
			if (this.kqa != null)
			{
				this.kqa(args);
			}
		}

		/// <summary>
		/// Unlike the other events this one combines handlers directly, and removal is skipped
		/// while no handler is set.
		/// </summary>
		public event Localization.__n0bf6d335e1f3f8dfaf516803.__n938d7a29acbded729059edab ItemsDropped
		{
			add
			{
				this.kqa = (Localization.__n0bf6d335e1f3f8dfaf516803.__n938d7a29acbded729059edab)Delegate.Combine(this.kqa, value);
			}
			remove
			{
				if (this.kqa != null)
				{
					this.kqa = (Localization.__n0bf6d335e1f3f8dfaf516803.__n938d7a29acbded729059edab)Delegate.Remove(this.kqa, value);
				}
			}
		}

		/// <summary>
		/// Refreshes the status bar, the top panel's mouse-trading button and the order-entry
		/// panel; errors are swallowed.
		/// </summary>
		public void RefreshIndicators()
		{
			try
			{
				if (this.koa != null)
				{
					this.koa.abuf();
				}
				if (this.kmz != null)
				{
					this.kmz.RefreshMouseTradingButton();
				}
				if (this.kna != null)
				{
					this.kna.Tick();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Called from the timer every fourth handled tick. It steps the new-quote highlights, then
		/// refreshes grid totals and the child panels.
		/// </summary>
		public void RecalculateAll()
		{
			// Fading runs only while new-quote highlighting is active, the same condition
			// FillTable uses to start highlights.
			if (this.DisplayMode == CoreTypes.__nfd044128c52a49a3071bfb7d.Individual && this.knf)
			{
				this.FadeHighlights(this.knb);
				this.FadeHighlights(this.knc);
			}
			if (this.knc != null)
			{
				this.knc.RefreshTotals();
			}
			if (this.knb != null)
			{
				this.knb.RefreshTotals();
			}
			if (this.kna != null)
			{
				this.kna.RecalculateTotal();
			}
			if (this.kmz != null)
			{
				this.kmz.FlushPendingUpdates();
			}
			if (this.koa != null)
			{
				this.koa.abug();
			}
		}

		/// <summary>
		/// Saves the ask grid's columns, then the bid grid's, under the same file name.
		/// </summary>
		public void ExportTables(string fileName)
		{
			if (this.knc != null)
			{
				this.knc.SaveColumns(fileName);
			}
			if (this.knb != null)
			{
				this.knb.SaveColumns(fileName);
			}
		}

		/// <summary>
		/// Steps the new-quote highlight on rows marked tfn: prj 1 drops to 0 on one pass and on
		/// the next pass the colours saved in prl and prm come back and prj becomes -1, which ends
		/// the cycle. Errors are swallowed.
		/// </summary>
		private void FadeHighlights(QuickTables.QuickTable2 table)
		{
			if (table == null)
			{
				return;
			}
			try
			{
				for (int i = 0; i < table.apsh.Count; i++)
				{
					if (table.apsh[i].tfn)
					{
						App.Assets.Level2QuoteRow quoteRow = table.apsh[i].tfy as App.Assets.Level2QuoteRow;
						if (quoteRow == null)
						{
							return;
						}
						// prj is 1 for rows highlighted in the last fill and -1 once restored;
						// only those two values and 0 occur in this class.
						if (quoteRow.prj > 0)
						{
							quoteRow.prj--;
						}
						else if (quoteRow.prj == 0)
						{
							table.apsh[i].BackColour = quoteRow.prl;
							table.apsh[i].ForeColour = quoteRow.prm;
							quoteRow.prj = -1;
						}
					}
				}
				table.skx();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Set from cell 0 of the last clicked quote row; SetInstrument resets it to "".
		/// </summary>
		public string SelectedKey
		{
			get
			{
				return this.kqb;
			}
		}

		public double SelectedPrice
		{
			get
			{
				return this.kqc;
			}
		}

		/// <summary>
		/// Without an instrument the price is printed with four decimals, so the unset value -1
		/// shows as -1.0000.
		/// </summary>
		public string SelectedPriceFormatted
		{
			get
			{
				if (this.knj == null)
				{
					return this.kqc.ToString("f4");
				}
				return this.knj.formatPrice(this.kqc, true);
			}
		}

		/// <summary>
		/// Selects a price from a clicked quote row and notifies the order-entry side: the key and
		/// price are recorded, event data is built from the instrument, clicked row and top row,
		/// order type 10030 is selected when allowed and PriceClicked is raised when knp is set. In
		/// quick-trading mode clicks are handled by OnGridMouseClick instead.
		/// </summary>
		private void OnCellClick(QuickTables.QuickTable2 list, int columnIndex, int rowIndex)
		{
			// Header clicks (row -1) and missing order panels are ignored.
			if (this.kna == null || rowIndex == -1 || this.QuickTradingEnabled)
			{
				return;
			}
			QuickTables.TreeRow row = list.apsh[rowIndex];
			list.srm(row);
			if (((App.Assets.Level2QuoteRow)row.tfy).Quote == null)
			{
				return;
			}
			// The price is parsed from the text shown in cell 1, so it carries whatever rounding
			// the display applies.
			double price = Utils.__n0a9c3b40b91fb1b33cbe14bb(row.tfs[1].sup.ToString());
			if (row != null)
			{
				this.kqb = row.tfs[0].sup.ToString();
				this.kqc = price;
				this.MarkDirty();
			}
			try
			{
				string fullName = (this.knj != null) ? this.knj.FullName : null;
				ClickPriceEventArgs value = null;
				if (fullName != null)
				{
					value = new ClickPriceEventArgs(price);
					// aovx holds value 1 of the grid's top row, the best level of that side.
					value.aovx = (double)list.apsh[0].tfy.getValue(1);
					value.aowa = ((list == this.knb) ? ClickPriceEventArgs.OrderEventSide.Bid : ((list == this.knc) ? ClickPriceEventArgs.OrderEventSide.Ask : ClickPriceEventArgs.OrderEventSide.None));
					// Unspread prices come from the clicked row and the top row, with 0 when a row
					// has no quote.
					if (this.knj.UseUnsprededPriceInMarketDepthOE)
					{
						App.Assets.Level2QuoteRow clickedRow = row.tfy as App.Assets.Level2QuoteRow;
						if (clickedRow != null)
						{
							value.aovy = (clickedRow.Quote != null) ? clickedRow.Quote.NonSpreadPrice : new double?(0.0);
						}
						App.Assets.Level2QuoteRow topRow = list.apsh[0].tfy as App.Assets.Level2QuoteRow;
						if (topRow != null)
						{
							value.aovz = (topRow.Quote != null) ? topRow.Quote.NonSpreadPrice : new double?(0.0);
						}
					}
				}
				// The order-entry panel switches to type 10030 only if the current account allows
				// it for this instrument.
				if (this.IsLimitOrderAllowed())
				{
					this.kna.SelectOrderTypeItem(10030);
				}
				// knp is true from the constructor; the event needs built data and at least one
				// subscriber.
				if (this.knp && value != null && this.ClickSymbolPrice != null)
				{
					this.ClickSymbolPrice(this, value);
				}
			}
			catch
			{
			}
			this.kna.Refresh();
		}

		/// <summary>
		/// False without an account or instrument; otherwise asks the order-type list for the
		/// current account and instrument whether it includes 10030.
		/// </summary>
		private bool IsLimitOrderAllowed()
		{
			return this.CurrentAccount != null && this.Instrument3 != null && Panels.OrderEntryBase.PopulateOrderTypes(new List<com.TalnoNor.Trading.cache.Account> { this.CurrentAccount }, this.Instrument3, null, null).Contains(10030);
		}

		/// <summary>
		/// Two overlays are drawn. In Histogram mode column 2 gets a bar sized by the row's quote
		/// size against its side's maximum from the last fill. Outside quick trading, cells linked
		/// to the hovered cell of the hovered quote row get an outline in the grid line colour.
		/// </summary>
		private void OnPaintCell(Graphics gr, QuickTables.CellPaintEventArgs ev)
		{
			QuickTables.QuickTable2 table = ev.tfa;
			if (this.kpt == ColoringMethod.Histogram && ev.tfc == 2)
			{
				App.Assets.Level2QuoteRow quoteRow = ev.tfb as App.Assets.Level2QuoteRow;
				if (quoteRow != null)
				{
					bool isAskTable = table == this.knc;
					double maxSize = isAskTable ? this.kne : this.knd;
					if (maxSize != 0.0 && ev.tez.suq.Width != 0)
					{
						// Bar width is QuoteSize / max × cell width: size 50 against a maximum of
						// 200 in an 80-pixel cell gives 20 pixels. A zero maximum or zero-width
						// cell draws nothing.
						Rectangle rectangle = new Rectangle(ev.tez.suq.X, ev.tez.suq.Y, (int)(quoteRow.QuoteSize / maxSize * (double)ev.tez.suq.Width), ev.tez.suq.Height);
						// In mirrored layout the bid bar is anchored to the cell's right edge, x +
						// 80 - 20 in the example above, so bars grow away from the centre on both
						// grids.
						if (this.ColumnsRightAligned && !isAskTable)
						{
							rectangle = new Rectangle(ev.tez.suq.X + (ev.tez.suq.Width - rectangle.Width), ev.tez.suq.Y, rectangle.Width, ev.tez.suq.Height);
						}
						gr.FillRectangle(this.kpn, rectangle);
					}
				}
			}
			// kqd maps a hovered column to the columns outlined with it: hovering column 1
			// outlines 1, column 2 outlines 1 and 2, column 5 outlines 1 and 5. Other columns
			// outline nothing.
			if (!this.QuickTradingEnabled && table.shi != null && ((App.Assets.Level2QuoteRow)ev.tfb).Quote != null && table.shi.tby != -1 && table.shi.tby == table.apsh.IndexOf(((AccountsPanel.ItemBase)ev.tfb).gpf) && table.shi.tbx != -1 && Level2Panel2.kqd.ContainsKey(table.shi.tbx) && Level2Panel2.kqd[table.shi.tbx].Contains(ev.tfc) && table.apsw != Color.Empty)
			{
				using (Pen pen = new Pen(table.apsw))
				{
					gr.DrawRectangle(pen, ev.tez.suq.X + 1, ev.tez.suq.Y + 1, ev.tez.suq.Width - 2, ev.tez.suq.Height - 2);
				}
			}
		}

		/// <summary>
		/// Draws buy and sell labels at the stored mouse position while quick trading is on, the
		/// Utils check returns false and the pointer is over a row. The strings come from Localize,
		/// so they are null until it has run.
		/// </summary>
		private void OnPaintQuickTrading(Graphics graphics, QuickTables.QuickTable2 quickTable)
		{
			if (this.QuickTradingEnabled && !Utils.__na54de5d0249635545e1b463e() && quickTable.shi != null && quickTable.shi.tby >= 0)
			{
				string buyLabel;
				string sellLabel;
				// Holding Shift switches to the stop labels when type 10073 is allowed for the
				// instrument and the application-state check returns false; the Utils flag then
				// picks the stop-limit pair. Otherwise the limit labels are shown.
				if (this.kol == Keys.Shift && this.Instrument3.IsAllowOrderType(10073) && !__n2ce5d75d535f5d0c291427cf.ApplicationState.__n5b6059cfb8fd497322c7745a())
				{
					if (Utils.__n2101b23d31ffb98f38913fbb)
					{
						buyLabel = this.knr;
						sellLabel = this.knt;
					}
					else
					{
						buyLabel = this.knq;
						sellLabel = this.kns;
					}
				}
				else
				{
					buyLabel = this.knu;
					sellLabel = this.knv;
				}
				App.Scalper.ScalperControl.DrawPriceLabels(graphics, buyLabel, sellLabel, this.kqe);
			}
		}

		/// <summary>
		/// Keeps kqe, the label anchor used by OnPaintQuickTrading, current. Negative coordinates
		/// are ignored.
		/// </summary>
		private void OnGridMouseMove(object sender, MouseEventArgs e)
		{
			QuickTables.QuickTable2 table = sender as QuickTables.QuickTable2;
			if (table != null && e.X >= 0 && e.Y >= 0)
			{
				// In quick-trading mode the grid repaints on every move so the labels follow the
				// pointer.
				if (this.QuickTradingEnabled && !Utils.__na54de5d0249635545e1b463e())
				{
					this.kqe = e.Location;
					table.skx();
					return;
				}
				// Outside quick trading the anchor is cleared, and the grid repaints only when it
				// was previously set, so stale labels disappear once.
				Point previous = this.kqe;
				this.kqe = Point.Empty;
				if (previous != this.kqe)
				{
					table.skx();
				}
			}
		}

		public void ForceResize()
		{
			this.OnResize(null);
		}

		/// <summary>
		/// The height is recorded in kqf only while TableUpdated has subscribers; base handling
		/// runs in every case.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (base.Height != this.kqf && this.OnUpdateTable != null)
			{
				this.kqf = base.Height;
			}
			base.OnResize(e);
		}

		/// <summary>
		/// Getter builds a Level2 element holding the ask grid's XML under Asks, the bid grid's
		/// under Bids, the top panel's layout under MDTopPanelSett when it has one, and the ask
		/// grid's alert settings. Errors are logged and the element built so far is returned.
		/// </summary>
		public virtual XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlElement = Localization.XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("Level2");
				try
				{
					XmlElement xmlElement2 = Localization.XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("Asks");
					xmlElement2.AppendChild(this.knc.TableXml);
					xmlElement.AppendChild(xmlElement2);
					XmlElement xmlElement3 = Localization.XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("Bids");
					xmlElement3.AppendChild(this.knb.TableXml);
					xmlElement.AppendChild(xmlElement3);
					if (this.kmz != null && this.kmz.LayoutXml != null)
					{
						XmlElement xmlElement4 = Localization.XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("MDTopPanelSett");
						xmlElement4.AppendChild(this.kmz.LayoutXml);
						xmlElement.AppendChild(xmlElement4);
					}
					// Alert settings are written from the ask grid alone.
					xmlElement.AppendChild(this.knc.scc.__na1e83acfd4661d394e05a0d8(false));
				}
				catch (Exception e)
				{
					Utils.__n78510eb8c502b5d74fec6973(e);
				}
				return xmlElement;
			}
			// Setter matches child elements by name and hands the first child of each to the
			// matching grid or panel; unknown elements are ignored. Errors are logged with the
			// exception message.
			set
			{
				try
				{
					for (int i = 0; i < value.ChildNodes.Count; i++)
					{
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Asks")
						{
							this.knc.TableXml = (value.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement;
						}
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Bids")
						{
							this.knb.TableXml = (value.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement;
						}
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "MDTopPanelSett" && (value.ChildNodes[i] as XmlElement).ChildNodes.Count > 0 && this.kmz != null)
						{
							this.kmz.LayoutXml = ((value.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement);
						}
						// Alerts were saved from the ask grid alone, so the one element is loaded
						// into both grids and both get the ask grid's resulting alert list.
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Alerts")
						{
							XmlElement xmlSettings = value.ChildNodes[i] as XmlElement;
							this.knc.scc.__n28d4227156be89a0dc8c4af0(xmlSettings, false);
							this.knc.SetAlerts(this.knc.scc.__nf50c1d8a29e1ce4f3fdf21fc);
							this.knb.scc.__n28d4227156be89a0dc8c4af0(xmlSettings, false);
							this.knb.SetAlerts(this.knc.scc.__nf50c1d8a29e1ce4f3fdf21fc);
						}
					}
				}
				catch (Exception arg)
				{
					Utils.__n78510eb8c502b5d74fec6973("Level2Panel::XMLSettings::Set = " + arg.Message, new object[0]);
				}
			}
		}

		/// <summary>
		/// Re-localizes both grids, their value-column titles and table names, and the child
		/// panels, then caches the quick-trading label strings that OnPaintQuickTrading draws.
		/// </summary>
		public void Localize()
		{
			if (this.knb != null)
			{
				this.knb.Localize();
				if (this.knj != null)
				{
					this.knb.tableColumns[9].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.value");
					this.knb.tableColumns[10].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.Total value");
				}
				this.knb.sjp = Localization.Localizer.__n8d65d341c7c2363f50df522e("FLev2Panel.FBidsGridQ.TableName");
			}
			if (this.knc != null)
			{
				this.knc.Localize();
				if (this.knj != null)
				{
					this.knc.tableColumns[9].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.value");
					this.knc.tableColumns[10].HeaderText = this.knj.Exp2 + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.level2.Total value");
				}
				this.knc.sjp = Localization.Localizer.__n8d65d341c7c2363f50df522e("FLev2Panel.FAsksGridQ.TableName");
			}
			if (this.kmz != null)
			{
				this.kmz.UpdateTooltips();
			}
			if (this.kna != null)
			{
				this.kna.Localize();
			}
			if (this.koa != null)
			{
				this.koa.Localize();
			}
			// knq and kns are the stop labels, knr and knt the stop-limit labels, knu and knv the
			// limit labels, as OnPaintQuickTrading selects them.
			this.knq = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.quickTrading.Buy stop");
			this.knr = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.quickTrading.Buy stop limit");
			this.kns = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.quickTrading.Sell stop");
			this.knt = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.quickTrading.Sell stop limit");
			this.knu = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.quickTrading.Buy limit");
			this.knv = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.quickTrading.Sell limit");
		}

		/// <summary>
		/// Also read by OnGridMouseClick: when true, quick-trading clicks place type 10073, or
		/// 10033 when the Utils flag is set, instead of 10030.
		/// </summary>
		public bool ShowQuickLabels
		{
			get
			{
				return this.kqg;
			}
			set
			{
				this.kqg = value;
			}
		}

		/// <summary>
		/// Row selection is switched off in both grids while quick trading is on, since clicks then
		/// place or cancel orders.
		/// </summary>
		public bool QuickTradingEnabled
		{
			get
			{
				return this.kqh;
			}
			set
			{
				this.kqh = value;
				if (this.knb != null)
				{
					this.knb.apsg = (this.kqh ? QuickTables.SelectionMode.None : QuickTables.SelectionMode.Row);
				}
				if (this.knc != null)
				{
					this.knc.apsg = (this.kqh ? QuickTables.SelectionMode.None : QuickTables.SelectionMode.Row);
				}
			}
		}

		/// <summary>
		/// Places a type 10030 order on side 10001 at the price AskSpread returns for the order
		/// panel's account, sized by the order panel quantity and duration. Nothing is sent while
		/// the instrument has no last quote.
		/// </summary>
		public void PlaceAskSpreadOrder()
		{
			double quantity = (double)this.kna.aixt;
			double spread = 0.0;
			if (this.knj.LastQuote != null)
			{
				spread = this.knj.LastQuote.AskSpread(this.kna.GetAccount(), this.knj);
				App.Scalper.ScalperControl.PlaceOrder(this.kna.OrderProcessor, this.knj, this.kna.GetAccount(), 10030, spread, 10001, quantity, this.kna.Duration, this.kna.OrderProcessor.__n03edf7b580e819c67cc4b68d, 0.0, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, true);
			}
		}

		public void PlaceBidSpreadOrder()
		{
			double quantity = (double)this.kna.aixt;
			double spread = 0.0;
			if (this.knj.LastQuote != null)
			{
				spread = this.knj.LastQuote.BidSpread(this.kna.GetAccount(), this.knj);
				App.Scalper.ScalperControl.PlaceOrder(this.kna.OrderProcessor, this.knj, this.kna.GetAccount(), 10030, spread, 10000, quantity, this.kna.Duration, this.kna.OrderProcessor.__n03edf7b580e819c67cc4b68d, 0.0, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, true);
			}
		}

		/// <summary>
		/// Sends the order's id in a one-element list to CancelOrdersCallback on a pool thread; a
		/// null order is ignored.
		/// </summary>
		private void CancelOrder(Calendar.Order orderToCancel)
		{
			if (orderToCancel == null)
			{
				return;
			}
			List<string> obj = new List<string>
			{
				orderToCancel.Id
			};
			AppContext2.ThreadPoolHelper.__n19e8843cf4bd126d51be3a15(new WaitCallback(this.CancelOrdersCallback), obj);
		}

		/// <summary>
		/// Accepts only a string list and requires an instrument, whose data cache receives the ids
		/// tagged as placed from market depth.
		/// </summary>
		private void CancelOrdersCallback(object obj)
		{
			if (obj is List<string> && this.knj != null)
			{
				((Calendar.__n0ce9f1bb822788dcca55e969)this.knj).DataCache.__nb9f1739d5499ff231174f641().__n2e18f428000cd970189c186e((List<string>)obj, null, null, PlacedFrom.MarketDepth);
			}
		}

		/// <summary>
		/// Quick-trading clicks on a grid row: a row holding own orders cancels the first one; a
		/// quote row places a new order at that row's price. Clicks outside rows, clicks outside
		/// quick-trading mode and clicks while the Utils check returns true do nothing.
		/// </summary>
		private void OnGridMouseClick(object sender, MouseEventArgs e)
		{
			if (Utils.__na54de5d0249635545e1b463e())
			{
				return;
			}
			QuickTables.GridHitInfo hitInfo = ((QuickTables.QuickTable2)sender).spk(e.Location);
			if (hitInfo.tby == -1)
			{
				return;
			}
			QuickTables.TreeRow row = ((QuickTables.QuickTable2)sender).apsh[hitInfo.tby];
			// The row is looked up before this check, but nothing uses it outside quick-trading
			// mode.
			if (!this.QuickTradingEnabled)
			{
				return;
			}
			App.Assets.Level2QuoteRow quoteRow = row.tfy as App.Assets.Level2QuoteRow;
			// Order rows take precedence, so clicking an order cancels instead of placing another.
			if (quoteRow != null && quoteRow.pqy != null && quoteRow.pqy.__n6044c740ebe7568fceaef531.Count > 0)
			{
				this.CancelOrder(quoteRow.pqy.__n6044c740ebe7568fceaef531[0]);
				return;
			}
			if (quoteRow != null && quoteRow.Quote != null)
			{
				int orderType = this.kqg ? 10073 : 10030;
				// The left button uses side code 10000 and any other button 10001, whichever grid
				// was clicked.
				int side = (e.Button == MouseButtons.Left) ? 10000 : 10001;
				double price = this.Instrument3.RoundPriceToNearestPointSize(quoteRow.Quote.Price);
				double stopPrice = 0.0;
				// Type 10033 uses the clicked price as the stop and offsets the limit by the Utils
				// factor times PipsSize, above for 10000 and below for 10001: price 1.2000, factor
				// 2 and pips 0.0001 give a 1.2002 limit for side 10000.
				if (this.kqg && Utils.__n2101b23d31ffb98f38913fbb)
				{
					orderType = 10033;
					if (side == 10000)
					{
						stopPrice = price;
						price += Utils.__n9a0269e6619b9b5f05d23bae * (double)this.Instrument3.PipsSize;
					}
					else
					{
						stopPrice = price;
						price -= Utils.__n9a0269e6619b9b5f05d23bae * (double)this.Instrument3.PipsSize;
					}
				}
				double quantity = (double)this.kna.aixt;
				// The order panel quantity is divided by LotSize when this session setting is off:
				// 500 with LotSize 100 becomes 5.
				if (!AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1())
				{
					quantity /= this.Instrument3.LotSize;
				}
				// The processor's state is saved, set to market depth for this order and restored
				// afterwards, so other order entry keeps its own origin.
				int savedState = this.kna.OrderProcessor.__nd629c9353528bd09ad90b313();
				// The order is sent only when the order service's check for this account,
				// instrument and type returns its success flag.
				if (AppContext2.OrderService.__n83f2955420d87f0760d6b7bb(new List<com.TalnoNor.Trading.cache.Account>
				{
					this.kna.GetAccount()
				}, this.knj, orderType, this.kna.OrderProcessor.__n03edf7b580e819c67cc4b68d, -1, -1, -1, false, false, false, true, null, true, false).__n3a2c61c7a8b7b2facc7d2322)
				{
					this.kna.OrderProcessor.__n1c2ff6577694a3eb91f9d997(PlacedFrom.MarketDepth);
					App.Scalper.ScalperControl.PlaceOrder(this.kna.OrderProcessor, this.knj, this.kna.GetAccount(), orderType, price, side, quantity, this.kna.Duration, this.kna.OrderProcessor.__n03edf7b580e819c67cc4b68d, stopPrice, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, !Utils.__n5d81162f309d81934d28dfce() && !__n4b6230ac19850b7b6cf162ae.ConfigLoader.__n605e10e143e9c702d5e9e24a());
					this.kna.OrderProcessor.__n255b38726e5fa2bb89580480(savedState);
				}
			}
		}

		/// <summary>
		/// The grid context menu is cancelled in quick-trading mode, where the right button places
		/// orders.
		/// </summary>
		private void OnContextMenuOpening(object sender, CancelEventArgs e)
		{
			if (this.QuickTradingEnabled)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Returns the bid and ask depth objects for the current instrument and account; false with
		/// both outputs null when there is no instrument or the lookup returns nothing.
		/// </summary>
		public bool TryGetDepth(out CoreTypes.__n30cfc917af4075c83add32a2 bids, out CoreTypes.__n30cfc917af4075c83add32a2 asks)
		{
			bids = null;
			asks = null;
			if (this.knj != null)
			{
				Calendar.MarketPairQuote lev2FromMarketData = Calendar.ProductLookup.__na477851476db54e43fc26a35(this.knj, this.CurrentAccount);
				if (lev2FromMarketData != null)
				{
					bids = lev2FromMarketData.__n6a842e8e64c5ba701983e4b0;
					asks = lev2FromMarketData.__ne002acd6048111f406373d5e;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Prefers the source list from the instrument's storage when it reports more than zero
		/// entries; otherwise collects the distinct non-empty source names across both depth sides,
		/// or an empty list when no depth is available.
		/// </summary>
		public List<string> GetLiquiditySources()
		{
			List<string> list = new List<string>();
			IOrderEntryView.__nbf364512d8c4fa67f729deb1 storage = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n83c9f448fafbf7f5480196c2(this.Instrument3);
			// A null storage counts as zero entries, which falls through to the depth scan.
			if (((storage != null) ? storage.__na05769f1798fec4f6722eba1() : 0) > 0)
			{
				return storage.__n6f0c0daacd278087c82a693c();
			}
			CoreTypes.__n30cfc917af4075c83add32a2 bids;
			CoreTypes.__n30cfc917af4075c83add32a2 asks;
			if (this.TryGetDepth(out bids, out asks))
			{
				IEnumerable<CoreTypes.__n6b09cf02c6a21444ea61a998> first = bids.__n9779c82b9aa88050959f0645();
				List<CoreTypes.__n6b09cf02c6a21444ea61a998> second = asks.__n9779c82b9aa88050959f0645();
				// Union removes duplicate entries and Distinct then removes repeated source names.
				list = (from v in first.Union(second)
				where !string.IsNullOrEmpty(v.__n3026f0ec9dfdf11b1ac7d707.Source)
				select v.__n3026f0ec9dfdf11b1ac7d707.Source).Distinct<string>().ToList<string>();
			}
			return list;
		}

		/// <summary>
		/// Fills kqd, the table OnPaintCell uses to decide which cells of the hovered row get
		/// outlined: 1 → {1}, 2 → {1, 2}, 5 → {1, 5}.
		/// </summary>
		static Level2Panel2()
		{
			Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
			dictionary.Add(1, new List<int>
			{
				1
			});
			List<int> list = new List<int>();
			list.Add(1);
			list.Add(2);
			dictionary.Add(2, list);
			List<int> list2 = new List<int>();
			list2.Add(1);
			list2.Add(5);
			dictionary.Add(5, list2);
			Level2Panel2.kqd = dictionary;
		}
	}
}
