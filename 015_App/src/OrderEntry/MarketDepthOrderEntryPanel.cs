/*
 * Builds a market-depth order entry panel that lays out its inherited controls in three equal
 * columns and adds its own buy, cancel-all and sell buttons beneath them. UpdateControls computes
 * every position from the current Width: first the order-type row, then the advanced field
 * controls that PopulateAdvancedControls builds into abgj, then the optional threshold control,
 * and finally the button row. ProcessIsTrading decides which buttons are enabled from the selected
 * account, symbol and active orders. Quotes are handled on the UI thread and re-raised through
 * QuoteReceived. Cancel-all collects the symbol's orders and hands them to a static worker that
 * sends one cancel request with every order ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using __na69090d0ad68153963f07a9b;
using __nf920d086f3f0288a0e5a62be;
using App = __nf920d086f3f0288a0e5a62be.__ndf92a6c683b12475d2265302;
using Localization = Resources.__nae19562219acea11b145b822;
using ToolTipContainer = __n51efacc570613adad23852d8.__n6832f73a7ee28651a2aa7c1e;
using FormMDFieldSettings = Resources.__n56e6c7a0ee1ffa5e0aadef0a;
using OrderEntryModeTypeFieldSettings = __na69090d0ad68153963f07a9b.__n6040597307eaa7d6754a6e9d;
using ItemSorter = ak.agv;
using AbStackPanel = ak.agu;
using LayoutSettings = aq.lj;
using LayoutType = aq.lk;

// ReSharper disable once CheckNamespace
namespace OrderEntry
{
	public partial class MarketDepthOrderEntryPanel : OrderEntryPanelBase
	{
		/// <summary>
		/// Raised with this panel as sender after base.newQuoteAction has processed the quote,
		/// always on the UI thread because newQuoteAction marshals there first.
		/// </summary>
		public event Action<object, QuoteMessage> QuoteReceived;

		/// <summary>
		/// The buttons are created here, after the base constructor, so any member that runs before
		/// this body sees abpn, abpp and abpo as null.
		/// </summary>
		public MarketDepthOrderEntryPanel(App app, SessionSettings sessionSettings) : base(app, sessionSettings)
		{
			avkb = false;

			avjv = false;
			abhx.Visible = false;

			avki = false;
			abgo.aeuh(false);

			abpn = new AdvancedStyle.AdvancedButton
			{
				IsTradingButton = true
			};
			abpn.Style = AdvancedStyle.AdvancedButtonStyle.BLUE;
			abpn.Text = Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.BuyButton");
			abpn.Name = "MD_OE_AVDVANCED_BUY_BUTTON_NAME";
			abpn.Click += OnBuyButtonClickAdvanced;

			Controls.Add(abpn);

			ToolTipContainer.__n1726a305706235c2965a0b20().__n34c23068858f923753f7df04(abpn, Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.tooltip.buyButton"));

			abpp = new AdvancedStyle.AdvancedButton
			{
				IsTradingButton = true
			};
			abpp.Text = Localization.__nc01d234140e9757b31c598f1("Panels.MarketDepth.CancelAll");
			abpp.Name = "MD_OE_AVDVANCED_CANCELL_ALL_BUTTON_NAME";
			abpp.Style = AdvancedStyle.AdvancedButtonStyle.RED;
			abpp.Click += OnCancelAllButtonClickAdvanced;

			Controls.Add(abpp);

			ToolTipContainer.__n1726a305706235c2965a0b20().__n34c23068858f923753f7df04(abpp, Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.tooltip.clxButton"));

			abpo = new AdvancedStyle.AdvancedButton
			{
				IsTradingButton = true
			};
			abpo.Style = AdvancedStyle.AdvancedButtonStyle.GREEN;
			abpo.Text = Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.SellButton");
			abpo.Name = "MD_OE_AVDVANCED_SELL_BUTTON_NAME";
			abpo.Visible = true;
			abpo.Click += OnSellButtonClickAdvanced;

			Controls.Add(abpo);

			ToolTipContainer.__n1726a305706235c2965a0b20().__n34c23068858f923753f7df04(abpo, Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.tooltip.sellButton"));

			MinimumSize = new Size(100, 0);
			DoubleBuffered = true;
			// The ReverseButtonsOrder setting is read once, for "en". An empty or missing value
			// leaves abpq null, so UpdateControls falls back to the Utils flag. Any non-empty
			// value other than exactly "true" sets it to false.
			string config = Localization.__n43ad9c822d5144cdaaac483b("marketDepthPanel.ReverseButtonsOrder", "en");
			if (!string.IsNullOrEmpty(config))
			{
				abpq = config == "true";
			}
			avkd = false;
			// UpdateControls needs the three buttons to exist, because it only places them when
			// abpn is non-null.
			ThemeChanged();
			UpdateControls();

			UpdateOrderInfoLabel(__nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3());
		}

		/// <summary>
		/// The buy and sell handlers differ only in the Operation value they set before calling
		/// abnm and abpe, so both go through the same order path.
		/// </summary>
		private void OnBuyButtonClickAdvanced(object sender, EventArgs e)
		{
			Operation = 10000;

			abnm();
			abpe(sender, e);
		}

		/// <summary>
		/// Cancels for the order context's current instrument and avkr. It does nothing when either
		/// of them is null.
		/// </summary>
		private void OnCancelAllButtonClickAdvanced(object sender, EventArgs e)
		{
			CancelAllOrders(avkq.__nc990b6ff1c95df9ed628c634(), avkr);
		}

		private void OnSellButtonClickAdvanced(object sender, EventArgs e)
		{
			Operation = 10001;

			abnm();
			abpe(sender, e);
		}

		protected override void InitializeMarginInfoControlState() { }

		/// <summary>
		/// Before the constructor body has run, the buttons are still null, so only the base
		/// localization is applied.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			if (abpn == null)
			{
				return;
			}

			abpn.Text = Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.BuyButton");
			abpp.Text = Localization.__nc01d234140e9757b31c598f1("Panels.MarketDepth.CancelAll");
			abpo.Text = Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.SellButton");

			ToolTipContainer.__n1726a305706235c2965a0b20().__n34c23068858f923753f7df04(abpn, Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.tooltip.buyButton"));
			ToolTipContainer.__n1726a305706235c2965a0b20().__n34c23068858f923753f7df04(abpp, Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.tooltip.clxButton"));
			ToolTipContainer.__n1726a305706235c2965a0b20().__n34c23068858f923753f7df04(abpo, Localization.__nc01d234140e9757b31c598f1("panel.Level2.oe.tooltip.sellButton"));

			abpr = Localization.__nc01d234140e9757b31c598f1("panel.newOrderEntry.amountLabel");
		}

		/// <summary>
		/// Buy and sell share the returned status. Cancel-all gets its own status, which is applied
		/// to the button but not returned.
		/// </summary>
		protected override ActionStatus ProcessIsTrading()
		{
			var ret = base.ProcessIsTrading();

			// A base result that already disallows trading is kept as is. Only an allowed result
			// is replaced by the per-account check below.
			if (ret.__n2058dfb7dedbf976bea0190f)
			{
				// -1 is passed as the quote type when no order-entry mode settings (abgv) are
				// selected.
				var quoteTypeFilter = -1;
				if (abgv != null)
					quoteTypeFilter = abgv.__nc3c55c6ffc1498f39cd3700e();

				ret = __n66857d6d9dbab284c4139bb4.__n717f5319c999448efa7f6b46(new AccountsRequest(new List<Account> { SelectedAccount }, SelectedSymbol, quoteTypeFilter, avkq.__n1649d3a91fa6b58ea9f9679b()));
			}

			abpn.SetEnabilityByIsAllowed(ret.__n2058dfb7dedbf976bea0190f, ret.__n3b9d74f63b9616ab4460341d());
			abpo.SetEnabilityByIsAllowed(ret.__n2058dfb7dedbf976bea0190f, ret.__n3b9d74f63b9616ab4460341d());

			// Queried before the null check on SelectedSymbol. Its result is only used when a
			// symbol is selected.
			bool isHaveActiveOrders = __nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n0c16b7f504f77f8094174f3e.__nd52709778a7771ce6b76fe72().__nf663dcb7c808d54a67bc84af(SelectedSymbol, SelectedAccount);
			ActionStatus cancelAllowStatus;
			// Checked in order: a missing symbol, then no active orders, and only then the
			// permission for the cancel-all function on this symbol and account.
			if (SelectedSymbol == null)
				cancelAllowStatus = ActionStatus.__n50382e3719f918734b557af0("Symbol have not selected");
			else if (!isHaveActiveOrders)
				cancelAllowStatus = ActionStatus.__n50382e3719f918734b557af0("Have not active orders");
			else
				cancelAllowStatus = __n66857d6d9dbab284c4139bb4.__n311e97fcb8279a3971c6bd79(SelectedSymbol, SessionOpeartions.FUNCTION_ID_CANCEL_ALL_ORDERS, SelectedAccount);

			abpp.SetEnabilityByIsAllowed(cancelAllowStatus.__n2058dfb7dedbf976bea0190f, cancelAllowStatus.__n3b9d74f63b9616ab4460341d());

			return ret;
		}
		/// <summary>
		/// Rebuilds the whole layout on each call. Every hidden control is hidden again first, so
		/// that visibility set by other code does not survive a relayout.
		/// </summary>
		public override void UpdateControls()
		{
			abid.Visible = avkw.avrz = false;
			abic.Visible = abie.Visible = false;
			abhz.Visible = abia.Visible = abiq.Visible = false;
			abio.Visible = false;
			abit.Visible = abir.Visible = false;
			abip.Visible = false;
			abik.Visible = false;
			abij.Visible = false;
			abil.Visible = false;
			abim.Visible = false;
			abin.Visible = false;

			if (abgk != null)
			{
				abgk.Visible = false;
			}

			// The width of one column, used for every control and button. Example: Width 300 gives
			// 97. The columns then start at x 1, 101 (97+4) and 202 (97+97+8).
			var partSize = (Width / 3) - 3;

			bool isMicexExist = cwAB.__n54f1c9f55f24d5190d7e76eb();

			int y = 0;

			#region Тип заявки и счет

			#region AccountPanel(счет клиента)
			int accountPanelX = 1;
			int accountPanelY = y + 2;
			// The account panel reserves 27 pixels only when cwAB reports true. Otherwise the
			// order-type row starts 2 pixels lower.
			int accountPanelHeight = isMicexExist ? 27 : 2;
			int accountPanelWidth = partSize;

			this.abhu.Bounds = new Rectangle(accountPanelX, accountPanelY, accountPanelWidth, 25);
			this.abhu.Visible = isMicexExist;

			#endregion


			#region ExpirationTypeBox(Тип заявки)

			int orderExpirationX = accountPanelX;
			int orderExpirationY = accountPanelY + accountPanelHeight;
			int orderExpirationWidth = partSize;
			int orderExpirationHeight = 25;

			this.abht.Bounds = new Rectangle(orderExpirationX, orderExpirationY, orderExpirationWidth, orderExpirationHeight);
			this.abht.Visible = true;

			#endregion

			#region OrderTypeBox(Дополнительно)

			int orderTypeX = orderExpirationWidth + 4;
			int orderTypeY = orderExpirationY;
			int orderTypeWidth = partSize;
			int orderTypeHeight = 25;

			this.abhv.Bounds = new Rectangle(orderTypeX, orderTypeY, orderTypeWidth, orderTypeHeight);
			this.abhv.Visible = true;

			#endregion

			#region Дополнительно
			int additionalSettingsX = orderExpirationWidth + orderTypeWidth + 8;
			int additionalSettingsY = orderExpirationY;
			int additionalSettingsWidth = partSize;
			int additionalSettingsHeight = 25;

			// When abhw is hidden, its third-column slot stays free and the threshold control
			// below takes it.
			if (avkm)
			{
				this.abhw.Bounds = new Rectangle(additionalSettingsX, additionalSettingsY, additionalSettingsWidth, additionalSettingsHeight);
				this.abhw.Visible = true;
			}
			else
			{
				this.abhw.Visible = false;
			}

			#endregion


			#endregion

			#region Поля ввода цен
			// Height of abiu is 28 pixels per row with three fields per row, counting one extra
			// slot. Example: if the count for abgj is 4, ceil(5/3) gives 2 rows and a height of
			// 57. With no mode settings it is one row.
			var controlRowsCount = (abgv != null ? (int)Math.Ceiling((__ne664d81714659a5786e04e15.__n0cabb07efea8ab209b216063(abgj) + 1d) / 3d) : 1);

			abiu.Bounds = new Rectangle(0,
				orderTypeY + orderTypeHeight + 2,
				Width,
				(28 * controlRowsCount + 1)
			);

			var partX = 0;
			var maxParts = 3;
			var gap = 4;
			var lastCategoryName = string.Empty;

			// Every control in abiu is one column wide. The column changes only when a control's
			// category differs from the previous one, wrapping after the third column. Starting
			// from partX 0, the categories A, A, B, C, D give the columns 1, 1, 2, 0, 1. A control
			// whose tag is neither agw nor string stays in the current column.
			for (var index = 0; index < abiu.__n3e7650ba7f34b25f2a4f94bf().Count; index++)
			{
				if ((abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag is ak.agw && ((ak.agw)abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag).rif.__n73c15b3e125a3fc154091344()
				!= lastCategoryName) ||
				(abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag is string && (string)abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag != lastCategoryName))
				{
					if (partX >= maxParts - 1)
					{
						partX = 0;
					}
					else
					{
						partX++;
					}
					lastCategoryName = abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag is ak.agw ? ((ak.agw)abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag).rif.__n73c15b3e125a3fc154091344() : (string)abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Tag;
				}

				abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Width = partSize;
				abiu.__n3e7650ba7f34b25f2a4f94bf()[index].Left = partX * (partSize + gap);
			}

			#endregion

			#region Порог(quantity > limit)

			// The threshold control is only shown when avko is set. Its place depends on avkm and
			// on which column the field loop ended in (partX).
			if (abgo != null)
			{
				if (avko)
				{
					abgo.Size = new Size(partSize, 25);
					if (!avkm)
					{
						abgo.Location = new Point(additionalSettingsX, additionalSettingsY);
					}
					else
					{
						// If the last field column was the third, the control goes below abiu at
						// the left edge. Otherwise it goes into the next column, at the top of the
						// lowest visible child.
						if (partX >= maxParts - 1)
						{
							abgo.Location = new Point(0, abiu.Bottom + 4);
						}
						else
						{
							var top = abiu.Top;
							var enumerable = abiu.__n3e7650ba7f34b25f2a4f94bf().OfType<System.Windows.Forms.Control>().Where(c => c.Visible);
							if (enumerable.Any())
							{
								top += enumerable.Max(c => c.Top);
							}

							abgo.Location = new Point((partX + 1) * (partSize + gap), top);
						}
					}

					abgo.aeue(0, partSize, 0, partSize);
					abgo.Visible = true;
					abgo.BringToFront();
				}
				else
				{
					abgo.Visible = false;
				}
			}

			#endregion

			#region Панель расчета объема

			//label
			var marginInfoPanelX = 1;
			var marginInfoPanelY = isMicexExist ? accountPanelY : orderExpirationY;
			var marginInfoPanelWidth = partSize;
			this.abib.Bounds = new Rectangle(marginInfoPanelX, marginInfoPanelY, marginInfoPanelWidth, 25);
			#endregion

			// The button row goes 8 pixels below the threshold control when it is visible and
			// placed under the fields (avkm). Otherwise it goes 4 pixels below abiu.
			y = ((abgo?.Visible ?? false) && avkm
				? abgo.Bottom + gap
				: abiu.Bottom) + gap;

			#region Кнопки

			if (abpn != null)
			{
				var buttonRect = new Rectangle(marginInfoPanelX, y, marginInfoPanelWidth, 26);
				var cancelButtonRect = new Rectangle(orderTypeX, y, marginInfoPanelWidth, 26);
				var reverseButtonRect = new Rectangle(additionalSettingsX, y, marginInfoPanelWidth, 26);

				// With reversal, buy takes the third column and sell the first. Cancel-all always
				// stays in the middle column.
				if (abpq.HasValue)
				{
					this.abpn.Bounds = !abpq.Value ? buttonRect : reverseButtonRect;
					this.abpo.Bounds = !abpq.Value ? reverseButtonRect : buttonRect;
				}
				else
				{
					this.abpn.Bounds = !Utils.__n387448a4c11c69070a372909 ? buttonRect : reverseButtonRect;
					this.abpo.Bounds = !Utils.__n387448a4c11c69070a372909 ? reverseButtonRect : buttonRect;
				}

				this.abpp.Bounds = cancelButtonRect;
			}

			#endregion
			y += 26;

			// The panel height ends at the bottom of the 26-pixel button row, so the height
			// follows whichever controls were placed.
			Height = y;
			UpdateOrderInfoLabel(__nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3());
			Refresh();
		}

		public override void UpdateLots(bool showLots)
		{
			base.UpdateLots(showLots);
			UpdateOrderInfoLabel(showLots);
		}

		/// <summary>
		/// Leaves the label unchanged when no symbol is selected or the position is zero or
		/// negative.
		/// </summary>
		private void UpdateOrderInfoLabel(bool showLots)
		{
			var instrument = SelectedSymbol;
			if (instrument == null)
				return;
			decimal currentPosition = (decimal)Utils.__n238f66000b7d901ff078c89f(__n42c1a03ab7d29deb85630439.__n4349062287033b9ce988ce4d(instrument, SelectedAccount, avkq.__n1649d3a91fa6b58ea9f9679b()), 0d);

			// The app-wide lots flag chooses between the raw position and the position multiplied
			// by LotSize. Example: position 3 with LotSize 10 gives 3 when the flag is set and 30
			// when it is not.
			if (currentPosition > 0)
				abib.awgc = __nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3() ? currentPosition : currentPosition * (decimal)instrument.LotSize;
		}

		/// <summary>
		/// Builds the field list for the current mode, adds fixed price columns, sorts it, and
		/// stores it in abgj before anything reads it. SetIcebergVolume, SetAdvancedControlLayout,
		/// abnk and abgk all use the new list.
		/// </summary>
		protected override void PopulateAdvancedControls()
		{
			var curOEModeSettings = abgv;
			if (curOEModeSettings == null)
				return;

			var curOETTypeParams = OrderTypeAdvancedParams;

			ArrayList actualProps = new ArrayList();

			if (curOEModeSettings != null && curOEModeSettings.__n6481a8eb802d63571038ba69.Count > 0)
			{
				for (int i = 0; i < curOEModeSettings.__n6481a8eb802d63571038ba69.Count; i++)
				{
					// Each configured field is looked up again by its __n73c15b3e125a3fc154091344
					// value with the current OrderTypeAdvancedParams, so the stored settings are
					// not the configured objects themselves.
					FormMDFieldSettings column = curOEModeSettings.__n42d41c70b39ccdbb67977bfc(((FormMDFieldSettings)curOEModeSettings.__n6481a8eb802d63571038ba69[i]).__n73c15b3e125a3fc154091344(), curOETTypeParams);
					actualProps.Add(column);
				}
			}
			// The extra price and stop-price columns are skipped entirely when this function check
			// returns true. Mode values not listed in the switch get no extra columns.
			if (!__nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n0c16b7f504f77f8094174f3e.__n7b18f472c684d4f95b580e37("FUNCTION_DISABLE_STATIC_MD_CONTROLS"))
			{
				switch (curOEModeSettings.__nc3c55c6ffc1498f39cd3700e())
				{
					case 10031:
						CreatePriceColumn(actualProps, curOETTypeParams);
						CreateStopPriceColumn(actualProps, curOETTypeParams);
						break;
					case 10030:
					case 10034:
						CreateStopPriceColumn(actualProps, curOETTypeParams);
						break;
					case 10073:
						CreatePriceColumn(actualProps, curOETTypeParams);
						break;
				}
			}

			// Sorting happens after the fixed columns are added, so their position in the list
			// comes from ItemSorter and not from the order in which they were added.
			actualProps.Sort(new ItemSorter());
			abgj = actualProps;
			SetIcebergVolume();
			SetAdvancedControlLayout();

			if (curOEModeSettings != null)
				abnk(curOEModeSettings.__nc3c55c6ffc1498f39cd3700e(), abgj);
			if (abgk != null)
				abgk.awal = abgj;
		}

		public override void newQuoteAction(QuoteMessage message)
		{
			// Calls from other threads are queued to the thread that owns ComboHelper.atdt and
			// return at once. The queued call then re-enters here on that thread.
			if (aq.ComboHelper.atdt.InvokeRequired)
			{
				aq.ComboHelper.atdt.BeginInvoke(new MethodInvoker(() => { newQuoteAction(message); }));
				return;
			}
			// Checked after marshaling, because the panel may have been disposed while the call
			// was waiting in the queue.
			if (Disposing || IsDisposed)
			{
				return;
			}
			base.newQuoteAction(message);

			QuoteReceived?.Invoke(this, message);
		}

		/// <summary>
		/// Takes the "Price" field from the settings of mode 10030 and adds nothing if that mode is
		/// not found. The flag set to false makes SetIcebergVolume clear the field's
		/// __n5ee2a6a98c9a41c759e1adc4 value.
		/// </summary>
		private void CreatePriceColumn(ArrayList actualProps, OrderEntryModeTypeFieldSettings orderTypeAdvancedParams)
		{
			var modeType = __nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n0c16b7f504f77f8094174f3e.__n5622df6f4c919d957b3d32a4.__n3574e0515173a85691756bf3(10030);
			if (modeType == null)
				return;

			var formMDFieldSettings = modeType.__n42d41c70b39ccdbb67977bfc("Price", orderTypeAdvancedParams);

			formMDFieldSettings.__nd919f7bbbf6ca80eb1d0ce83 = false;
			formMDFieldSettings.__n1158fa8e4e509e0029d628bb = 0;
			actualProps.Add(formMDFieldSettings);
		}

		/// <summary>
		/// Works like CreatePriceColumn, but takes "StopPrice" from mode 10073 and sets
		/// __n1158fa8e4e509e0029d628bb to 1 instead of 0.
		/// </summary>
		private void CreateStopPriceColumn(ArrayList actualProps, OrderEntryModeTypeFieldSettings orderTypeAdvancedParams)
		{
			var modeType = __nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n0c16b7f504f77f8094174f3e.__n5622df6f4c919d957b3d32a4.__n3574e0515173a85691756bf3(10073);
			if (modeType == null)
				return;

			var formMDFieldSettings = modeType.__n42d41c70b39ccdbb67977bfc("StopPrice", orderTypeAdvancedParams);

			formMDFieldSettings.__nd919f7bbbf6ca80eb1d0ce83 = false;
			formMDFieldSettings.__n1158fa8e4e509e0029d628bb = 1;
			actualProps.Add(formMDFieldSettings);
		}

		/// <summary>
		/// Лейаут панели параметров заявки
		/// </summary>
		private void SetAdvancedControlLayout()
		{
			var layout = new LayoutSettings
			{
				gel = 200,
				gem = 21,
				gen = 100,
				geo = 100,
				gek = LayoutType.FlowRight,
				ges = 4,
				geu = 1,
				gew = 25,
				gep = 3,
				gev = 4,
				gex = false,
				gey = true,
				geq = AnchorStyles.Left | AnchorStyles.Top
			};

			// abin and abib are taken out of abiu's collection before rfx runs and appended again
			// afterwards. That way rfx works on the collection without them, and they end up as
			// its last two entries.
			abiu.__n3e7650ba7f34b25f2a4f94bf().Remove(this.abin);
			abiu.__n3e7650ba7f34b25f2a4f94bf().Remove(this.abib);

			AbStackPanel.rfx(abiu, abgj, () =>
			{
				// The callback passed to rfx runs PopulateAdvancedControls again through rfy,
				// which rebuilds abgj and this layout.
				AbStackPanel.rfy(this.abiu, () => this.PopulateAdvancedControls());
			}, (c) => this.abnr(c),
				false, true, false, -1, layout, 10, 15);

			abiu.__n3e7650ba7f34b25f2a4f94bf().Add(this.abin);
			abiu.__n3e7650ba7f34b25f2a4f94bf().Add(this.abib);
		}

		/// <summary>
		/// For each field in abgj, the value is cleared when the field's flag is off and otherwise
		/// filled from abnq, using the field's name and the mode value (0 when abgv is null).
		/// </summary>
		private void SetIcebergVolume()
		{
			if (abgj == null)
			{
				return;
			}
			var marketDepthQuoteType = abgv?.__nc3c55c6ffc1498f39cd3700e() ?? 0;

			foreach (FormMDFieldSettings oeField in abgj)
			{
				if (!oeField.__nd919f7bbbf6ca80eb1d0ce83)
				{
					oeField.__n5ee2a6a98c9a41c759e1adc4 = null;
				}
				else
				{
					oeField.__n5ee2a6a98c9a41c759e1adc4 = abnq(oeField.__n73c15b3e125a3fc154091344(), marketDepthQuoteType);
				}
			}
		}

		/// <summary>
		/// Uses the same PlacedFrom value that the cancel-all worker sends with its request.
		/// </summary>
		public override void SetPlacedFrom()
		{
			avkq.BwIB(PlacedFrom.BID_TABLE_ORDER);
		}

		public ArrayList GetOrderList()
		{
			return avkq.__n7ecb50e477ecfe45368b822b();
		}

		/// <summary>
		/// Returns null when the form data read by GetDataFromForm fails the LQIB check. Otherwise
		/// it returns the order built by the order context.
		/// </summary>
		public __ne050614b570c77f862f14a9e CreateOrder()
		{
			GetDataFromForm();
			if (!avkq.LQIB(abgi, false))
			{
				return null;
			}

			return avkq.__na623836f5a8dca49c98e8b56();
		}

		protected override void Subscribe() { }

		protected override void Unsubscribe() { }

		protected override void InitializeMarketDataControl()
		{
		}

		/// <summary>
		/// Does nothing without both an account and an instrument. Orders are fetched with
		/// DONT_USE_CACHES and then handed, together with the instrument, to CancelAllOrdersWorker
		/// through __nd90993c2ccf56b898ae2596d. Exceptions are logged and not rethrown.
		/// </summary>
		private static void CancelAllOrders(Instrument instrument, Account acc)
		{
			try
			{
				if (acc == null || instrument == null)
				{
					return;
				}

				var orders = __nf920d086f3f0288a0e5a62be.AppContext.__ncd62758df94e5f052056185f().__n0c16b7f504f77f8094174f3e.__nd52709778a7771ce6b76fe72().__nb46e4080ff46556b7fc9eee9(instrument, acc, null, true, __na8301c20c78654c6bfaed0f1.DONT_USE_CACHES);

				var data = new object[] { orders, instrument };

				__nd54b8b275e9adbfa5f78503a.__nd90993c2ccf56b898ae2596d(CancelAllOrdersWorker, data);
			}
			catch (Exception e)
			{
				Utils.LogException(e, "StandartOrderEntryPanelForMD::CancelAllOrders");
			}
		}

		/// <summary>
		/// Expects exactly the two-element array built by CancelAllOrders, with a List&lt;Order&gt;
		/// first. It returns silently on any other shape.
		/// </summary>
		private static void CancelAllOrdersWorker(object obj)
		{
			var data = obj as object[];

			if (data == null || data.Length != 2)
			{
				return;
			}

			var orders = data[0] as List<Order>;
			var instrument = (Instrument)data[1];

			if (orders == null)
			{
				return;
			}

			try
			{
				if (instrument == null)
				{
					return;
				}
				// Every order is cast to BaseOrderPosition to get its ID. A failing cast ends up
				// in the catch below, and no cancel is sent.
				var orderIds = new List<string>();

				foreach (var order in orders)
				{
					orderIds.Add(((BaseOrderPosition)order).__nc3c55c6ffc1498f39cd3700e());
				}

				// With no orders, no request is sent. A missing data cache or update facade also
				// ends the call without logging.
				if (orders.Count > 0)
				{
					var cache = ((__nf05088e899adc5112ffc21fc)instrument).DataCache;
					if (cache == null)
					{
						return;
					}

					var updateFacade = cache.__nb852c383659dd3f5d85129d2();
					if (updateFacade == null)
					{
						return;
					}

					// All IDs go out in one request, tagged with abmd and BID_TABLE_ORDER.
					updateFacade.__nf2a83f8f8292e584628cd379(orderIds, abmd, null, PlacedFrom.BID_TABLE_ORDER);
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e, "StandartOrderEntryPanelForMD::CancelOrderCallback");
			}
		}
	}
}
