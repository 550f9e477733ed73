/*
 * Builds the trading-idea entry form on top of the shared order-entry panel: it hides most order
 * fields, adds an expiration picker, screenshot and attachment buttons, a title, a description and
 * a send button, and lays everything out in one column. UpdateControls, ThemeChanged and Localize
 * are each run once at the end of the constructor, and again whenever the base panel calls them.
 * ProcessIsTrading validates the form and enables the send button. SubmitOrder reads the form and
 * attached files on the UI thread, then submits the signal on a pool thread. Quote updates refresh
 * the current-price label, showing the ask when Operation equals 10000 and the bid otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountLookup;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderEntry;
using OrderEntry2;
using LorbeVik.Cache.Instruments;
using Ui2;

namespace App.TradingIdeas
{
	[ControlNameAttribute("TradingIdeaAnalystAdvancedOE")]
	partial class AnalystOEPanel : NewStyleOrderEntryPanel2
	{
		/// <summary>
		/// Returns the stored counterpartyAllowed flag instead of computing it.
		/// </summary>
		internal override bool CounterpartyIsAllowed
		{
			get
			{
				return counterpartyAllowed;
			}
		}

		/// <summary>
		/// The base panel gets the current user's TradingIdeas context and terminal, so this panel
		/// works against the trading-ideas data cache rather than the regular trading one.
		/// </summary>
		public
		AnalystOEPanel
		() :
		base
		(
			AppContext2.AppContext
			.CurrentUser()
			.TradingIdeas
		,
			AppContext2.AppContext
			.CurrentUser()
			.GetTerminal()
		)
		{
			IsComboSelected = false;
			notAvailableText = Localization
			.Localizer
			.GetString
			(
				"general.N_A"
			);

			// The side panel stays hidden here; UpdateControls subtracts its width only when it is
			// visible and the panel is inactive.
			sidePanel
			.Visible = false;

			// The numeric input wraps quantityControl's own InputBox and becomes the content of
			// the "Q" toggle, so the quantity is edited inside the toggle while quantityControl
			// itself is hidden in UpdateControls.
			quantityInput = new
			AppSettings.NumericInput
			(
				quantityControl
				.InputBox
			);

			quantityToggle = new
			ActivatingPanel
			();

			quantityToggle
			.ContentWidth = 0;

			quantityToggle
			.Name = "tpEnabilityControl"
			;

			quantityToggle
			.ActivationButton
			.Text = "Q";

			quantityToggle
			.ActivationButton
			.TooltipDirection =
			AppSettings.TooltipDirection2
			.RIGHT;

			quantityToggle
			.Content = quantityInput;

			// The toggle's border depends on the check state, the focus and the validity of the
			// input box, so each of these events re-runs UpdateQuantityToggleBorder.
			quantityToggle
			.ActivationButton
			.CheckedChanged += (a, b) =>
			{
				UpdateQuantityToggleBorder();
			};

			Controls
			.Add(quantityToggle
			);

			quantityControl
			.InputBox
			.GotFocus +=
			(a, b) =>
			{
				UpdateQuantityToggleBorder();
			};

			quantityControl
			.InputBox
			.LostFocus +=
			(a, b) =>
			{
				UpdateQuantityToggleBorder();
			};

			quantityControl
			.InputBox
			.CorrectValueStateChanged +=
			(a,b) =>
			{
				UpdateQuantityToggleBorder();
			};

			//указатели 
			//текущей 
			//цены
			currentPriceLabel =
			new
			AdvancedLabel()
			;

			Controls
			.Add
			(
				currentPriceLabel
			)
			;

			currentPriceValueLabel =
			new
			AdvancedLabel()
			;

			currentPriceValueLabel
			.Text = notAvailableText;

			Controls
			.Add
			(
				currentPriceValueLabel
			)
			;

			//указатели даты экспирации
			expirationLabel =
			new
			AdvancedLabel()
			;

			Controls
			.Add
			(
				expirationLabel
			)
			;

			// The picker uses DateTimePickerType.TO, and ToValue is the value that SubmitOrder and
			// ProcessIsTrading read.
			expirationPicker
			= new
			AdvancedDateTimePicker
			(
				true
			)
			{
				DateTimePickerType =
				DateTimePickerType
				.TO
			}
			;

			expirationPicker
			.Format =
			DateTimePickerFormat
			.Custom;

			expirationPicker
			.CustomFormat =
			"dd.MM.yyyy HH:mm"
			;

			//устанавливаем минимальное и максимальное значения календаря
			var
			now =
			AppContext2.AppContext
			.CurrentUser()
			.GetTerminal()
			.ConvertToServerTime
			(
				Utils
				.GetCurrentTime()
			,
				AppContext2.AppContext
				.CurrentUser()
				.TradingIdeas
				.DCache
			)
			;

			// The earliest selectable moment is the current time converted to server time through
			// the trading-ideas cache.
			expirationPicker
			.MinDate =
			now;

			// The latest selectable moment is 23:59 on 31 December of the following year; for
			// example, a current year N gives a maximum at the end of year N + 1.
			expirationPicker
			.MaxDate =
			new
			DateTime
			(
				now
				.Year
				+ 1
			,
				12
			,
				31
			,
				23
			,
				59
			,
				00
			)
			;

			// The default expiry is 23:59 today, built from the local clock rather than from the
			// server time used for MinDate.
			expirationPicker
			.ToValue =
			new DateTime
			(
				DateTime
				.Now
				.Year
			,
				DateTime
				.Now
				.Month
			,
				DateTime
				.Now
				.Day
			,
				23
			,
				59
			,
				00
			)
			;

			Controls
			.Add
			(
				expirationPicker
			)
			;

			// The screenshot and attachment buttons are created before rfnInit creates titleLabel;
			// ThemeChanged depends on this order, because a non-null titleLabel guarantees both
			// buttons exist.
			attachmentButton
			= new
			AddImageButton
			(
				40, 19, 23
			);

			attachmentButton
			.ImagePathChanged +=
			OnAttachmentButtonAction
			;

			Controls
			.Add
			(
				attachmentButton
			)
			;

			screenshotButton
			= new
			AddImageButton
			(
				40, 19, 23
			);

			screenshotButton
			.ImagePathChanged +=
			OnScreenshotButtonAction
			;

			Controls
			.Add
			(
				screenshotButton
			)
			;

			//элементы управления формы:
			//заголовок идеи
			//и описание
			rfnInit();

			// descriptionTextBox is created after titleLabel, which is why ThemeChanged reaches it
			// through a null-conditional call.
			descriptionTextBox =
			new
			AdvancedTextBox()
			{
				Multiline = true
			}
			;

			Controls
			.Add
			(
				descriptionTextBox
			)
			;

			//кнопка отправки идеи
			sendIdeaButton =
			new
			AdvancedButton()
			{
				AdvancedButtonStyle =
				AdvancedButtonStyle
				.Green
			}
			;

			sendIdeaButton
			.Width =
			280;

			// The send button goes through the overridden placeOrderButton_Click, which calls
			// SubmitOrder.
			sendIdeaButton
			.Click +=
			placeOrderButton_Click;

			Controls
			.Add
			(
				sendIdeaButton
			)
			;

			slTpPanel.StopLossEnabled = true;
			slTpPanel.TakeProfitEnabled = true;

			// The precision-profile message is shown unless the application state says it was
			// hidden; OnSymbolChanged applies the same rule again after each symbol change.
			slTpPanel.ShowPrecisionProfileMessage = !TradingIdeasCore.ApplicationState.IsPrecProfileMessageHidden();

			symbolSelector.SymbolChanged += OnSymbolChanged;

			leftSideRadioButton
			.CheckedChanged +=
			OnLeftSideCheckedChanged
			;

			rightSideRadioButton
			.CheckedChanged +=
			OnRightSideCheckedChanged
			;

			// These flags are set before the first UpdateControls, ThemeChanged and Localize
			// calls, so the first layout and texts already reflect them.
			headerVisible = false;

			IsAutoFill = false;

			UpdateControls
			()
			;

			ThemeChanged
			()
			;

			Localize()
			;

			IsNotifyEnabled = false;
		}

		/// <summary>
		/// Creates the title label, the title text box and the description label, and adds them to
		/// Controls; their bounds are set later in UpdateControls.
		/// </summary>
		void
		rfnInit()
		{
			//поле заголовка
			titleLabel =
			new
			AdvancedLabel()
			;

			Controls
			.Add
			(
				titleLabel
			)
			;

			titleTextBox =
			new
			AdvancedTextBox()
			{
				ForeColor = Color
				.Red
			}
			;

			Controls
			.Add
			(
				titleTextBox
			)
			;

			//label поля описания
			descriptionLabel =
			new
			AdvancedLabel()
			;

			Controls
			.Add
			(
				descriptionLabel
			)
			;
		}

		/// <summary>
		/// When no file is set, the handler opens the file picker; when the stored path no longer
		/// exists on disk, it does nothing; otherwise it passes the path to Process.Start.
		/// </summary>
		void
		OnAttachmentButtonAction
		(object sender, EventArgs e)
		{
			if
			(string
			.IsNullOrEmpty
			(attachmentButton
			.ImageFilePath
			))
			{
				SelectAttachmentFile()
				;

				return;
			}

			if
			(!File
			.Exists(attachmentButton
			.ImageFilePath
			))
			{
				return;
			}
			Process
			.Start(attachmentButton
			.ImageFilePath
			);
		}

		/// <summary>
		/// The file is checked in a fixed order: first the dialog result, then the size, then the
		/// format. ImageFilePath is set only when all checks pass. A file exactly 10485760 bytes
		/// long is accepted; one byte more shows the size error.
		/// </summary>
		void
		SelectAttachmentFile()
		{
			int
			maxFileSize =
			10485760
			;//10MB

			FileDialog
			ofd =
			new
			OpenFileDialog()
			{
				// The dialog starts in the last screenshot folder and offers only JPG, JPEG, PNG
				// and PDF filters. IsSupportedFileFormat still checks the chosen name, because the
				// filter does not stop other names from being entered.
				InitialDirectory =
				Localization
				.ApplicationInfo
				.LastScreenshotPath,

				Filter =
				"Image Files(*.jpg;*.jpeg;*.png)|*.jpg;*.jpeg;*.png|"
				+ "Document Files(*.pdf;)|*.pdf;"
			}
			;

			if
			(ofd
			.ShowDialog()
			!=
			DialogResult
			.OK)
			{
				return;
			}

			long
			fileSize =
			new
			FileInfo
			(
				ofd
				.FileName
			).Length;
			//защита по размеру файла
			if
			(fileSize
			>
			maxFileSize)
			{
				AdvancedMessageBox
				.ShowError
				(
					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.BigFileErrorMessage"
					),
					null
				)
				;

				return;
			}

			if
			(!TradingIdeasCore
			.ApplicationState
			.IsSupportedFileFormat
			(
				ofd
				.FileName
			))
			{
				AdvancedMessageBox
				.ShowError
				(
					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.FormatFileErrorMessage"
					),
					null
				)
				;

				return;
			}
			attachmentButton
			.ImageFilePath =
			ofd
			.FileName;
		}

		/// <summary>
		/// After a symbol change, stop loss and take profit are re-enabled and the price shows the
		/// N/A text until the next quote arrives through newQuoteAction.
		/// </summary>
		void
		OnSymbolChanged
		(object sender)
		{
			slTpPanel.StopLossEnabled = true;
			slTpPanel.TakeProfitEnabled = true;

			slTpPanel.ShowPrecisionProfileMessage = !TradingIdeasCore.ApplicationState.IsPrecProfileMessageHidden();

			currentPriceValueLabel.Text = notAvailableText;
			SelectInstrumentItem();
		}

		/// <summary>
		/// Both side buttons refresh the displayed price and the button colour, since both depend
		/// on Operation.
		/// </summary>
		void
		OnRightSideCheckedChanged
		(object sender, EventArgs e)
		{

			UpdateCurrentPrice()
			;
			UpdateSendButtonStyle()
			;
		}

		void
		OnLeftSideCheckedChanged
		(object sender, EventArgs e)
		{

			UpdateCurrentPrice()
			;
			UpdateSendButtonStyle()
			;
		}
		void
		OnScreenshotTaken
		(string fileName)
		{
			screenshotButton
			.ImageFilePath =
			fileName;
		}

		/// <summary>
		/// Detaches itself and clears screenshotForm, so the next click on the screenshot button
		/// creates a new chart window.
		/// </summary>
		void
		OnScreenshotFormClosing
		(object sender,
		FormClosingEventArgs e)
		{
			if
			(screenshotForm != null)
			{
				screenshotForm
				.FormClosing -= OnScreenshotFormClosing;

				screenshotForm = null;
			}
		}
		void
		OnScreenshotButtonAction
		(object sender, EventArgs e)
		{

			// A new chart window in screenshot mode opens when no screenshot is stored or its file
			// has disappeared. When the window raises ScreenShotTaken, the file name becomes the
			// button's path through OnScreenshotTaken. Otherwise the existing file is handed to
			// Process.Start.
			if
			(
				string
				.IsNullOrEmpty(screenshotButton
				.ImageFilePath
				)
				|| !File
				.Exists(screenshotButton
				.ImageFilePath
				)
			)
			{
				screenshotForm =
				new
				AnalystChartPanel();
				screenshotForm.ScreenShotTaken +=
				new
				Action<string>(OnScreenshotTaken);

				screenshotForm
				.IsScreenshotMode
				=  true;
				screenshotForm
				.FormClosing +=
				OnScreenshotFormClosing;

				// The window is shown before populate and symbol linking are called on it.
				RssManagement
				.WorkspaceRegistry
				.Current2
				.WindowHost
				.ShowWindow(screenshotForm, true, false);

				screenshotForm
				.populate();

                // The chart receives the currently selected instrument, so the screenshot is taken
                // of the same symbol the idea is about.
                if (SelectedSymbol != null)
                {
                    screenshotForm
                        .SymbolLinking_In
                        (SelectedSymbol?.InstrumentDescription, null);
                }
            }

			else
			{
				Process
				.Start(screenshotButton
				.ImageFilePath
				);

			}
		}

		/// <summary>
		/// After the base panel fills its controls, the entry-type combo is switched to a symbol
		/// entry.
		/// </summary>
		public override void Populate()
		{
			base
			.Populate()
			;

			SelectInstrumentItem()
			;
		}

		/// <summary>
		/// The account list holds only the terminal's selected account, which can be null.
		/// </summary>
		protected override List<object> GetAccountsListObj()
		{
			var accList =
			new List<object>();
			accList.Add
			(
				AppContext2.AppContext
				.CurrentUser()
				.GetTerminal()
				.SelectedAccount
			)
			;

			return accList;
		}

		/// <summary>
		/// Ensures entryTypeCombo holds at least one item whose value is a SymbolEntry, then
		/// selects the first such item and resets the order type to the default. Each combo item
		/// must carry an OrderType2 value, or the cast throws InvalidCastException. If the thematic
		/// lists hold no symbol entry, nothing is selected.
		/// </summary>
		void SelectInstrumentItem()
		{
			bool
			foundSymbol =
			false;

			for
			(
				int
				i =
				0;

				i
				<
				entryTypeCombo.Items.Count;

				i++
			)
			{
				if((Calendar.OrderType2)((Utils.ComboItem)entryTypeCombo.Items[i]).value is Calendar.SymbolEntry)
				{
					foundSymbol =
					true;

					break;
				}
			}

			//если
			//в выпадающем
			//списке нет
			//конкретного 
			//инструмента,
			if
			(!foundSymbol)
			{
				// Adds every SymbolEntry from the ordered thematic-list entries, using the entry's
				// key as a localization key for the display text.
				foreach
				(var
				itpair
				in
				AppContext2.AppContext
				.CurrentUser()
				.TradingIdeas
				.ThematicLists
				.GetOrderedEntries()
				)
				{
					if
					(
					itpair
					.Value is Calendar.SymbolEntry)
					{
						entryTypeCombo
						.Items
						.Add
						(new Utils
						.ComboItem
						(
							Localization
							.Localizer
							.GetString
							(
								itpair
								.Key
							)
						,
							itpair
							.Value
						)
						)
						;
					}
				}
			}

			for
			(
				int
				i =
				0;

				i
				<
				entryTypeCombo.Items.Count;

				i++
			)
			{
				if
				(
				(Calendar.OrderType2)((Utils.ComboItem)entryTypeCombo.Items[i]).value is Calendar.SymbolEntry)
				{
					entryTypeCombo
					.SelectedIndex =
					i;

					// The order type is reset only when a symbol entry is found; the method
					// returns after the first match.
					ComboHelper
					.SetSelectedValue
					(
						orderTypeCombo,
						Utils
						.DefaultOrderType
					)
						;

					return;
				}
			}
		}

		/// <summary>
		/// The base SL/TP control is built first, then its caption is hidden.
		/// </summary>
		protected override void InitializeSLTPControl()
		{
			base
			.InitializeSLTPControl()
			;

			slTpPanel.ShowCaption = false;
		}

		/// <summary>
		/// Lays out the visible controls top to bottom. hoffset is the running y position, starting
		/// at 5 and moving down by controlHeight + intergap (33) per row. For example, the symbol
		/// row sits at y 5, the side row at 38 and, with AllowLimitTP, the quantity row at 71.
		/// Labels sit at x lblWidth; the right-hand controls sit at x margin with width ctrMargin.
		/// </summary>
		public override void UpdateControls()
		{
			extraOptionCheckBox.Visible = extraOptionCheckBox
			.Enabled =
			extraOptionLabel.Visible =
			false;

			int
			lblWidth =
			12
			;

			int
			ctrWidth =
			100
			;

			int
			voffset =
			25;

			int
			hoffset =
			5;

			int
			panelTotalWidth =
			this
			.Width
			- 3//скролинг нет
			- 0//skip label
			- 0//skip control

			- 0
			- 0
			;

			// ctrMargin is the space left after two label widths, the label column and, when
			// shown, the side panel. For example, a width of 500 with no side panel gives 497 - 12
			// - 12 - 100 = 373.
			int
			ctrMargin =
			panelTotalWidth
			- lblWidth
			- lblWidth
			- ctrWidth
			- (
				(
					!IsPanelActive
					&&
					IsHostVisible
					&&
					sidePanel
					!=null
				)
				?
				sidePanel
				.Width
				:
				0
				)
			;
			//отступ между лейблом и контролом 
			//должен быть больше 100, но не больше 200
			if
			(ctrMargin
			< 100)
			{
				// Below 100, the value is raised to 100 and the controls may extend past the right
				// edge of the panel.
				ctrMargin = 100;
			}
			else
			if
			(ctrMargin
			> 200)
			{
				// Half of the excess over 200 is moved into the left indent. From 373 this gives
				// lblWidth 12 + 173 / 2 = 98 (integer division), ctrMargin 200 and margin 198.
				lblWidth +=
				(
					ctrMargin
					- 200
				)
				/ 2;

				ctrMargin =
				200;
			}

			int
			margin =
			lblWidth
			+ ctrWidth
			;

			int
			controlHeight =
			25;

			int
			intergap =
			8;

			// Disable ALL unnecessary controls
			accountLabel.Visible = accountSelector.Visible =
			routeLabel.Visible = routeSelector.Visible =
			false;

			var controlRect = new System.Drawing.Rectangle
			(
				lblWidth
			,
				hoffset
			,
				ctrWidth
			,
				controlHeight
			);

			symbolLabel.Bounds = controlRect;

			symbolSelector
			.Bounds =
			new
			System
			.Drawing
			.Rectangle
			(
				margin,
				hoffset,
				ctrMargin,
				symbolSelector.Height
			)
			;

			hoffset +=
			controlHeight
			+ intergap;

			symbolLabel.Visible =
			symbolSelector
			.Visible = true;

			sideLabel.Bounds =
			new
			Rectangle
			(
				lblWidth,
				hoffset,
				ctrWidth,
				controlHeight
			);

			// Utils.FlipControls swaps which radio button takes the left half and which takes the
			// right half of the control column; each half is ctrMargin / 2 wide.
			if
			(!Utils
			.FlipControls
			)
			{
				leftSideRadioButton.Bounds =
				new
				Rectangle
				(
					margin
					- 3
				,
					hoffset,
					ctrMargin
					/ 2,
					controlHeight
				);

				rightSideRadioButton.Bounds =
				new
				Rectangle
				(
					margin
					+ ctrMargin
					/ 2
					- 5
				,
					hoffset
				,
					ctrMargin
					/ 2
				,
					controlHeight
				)
				;
			}
			else
			{
				leftSideRadioButton.Bounds =
				new
				Rectangle
				(
					margin
					+ ctrMargin
					/ 2
					- 5
				,
					hoffset
				,
					ctrMargin
					/ 2
				,
					controlHeight
				)
				;

				rightSideRadioButton.Bounds =
				new
				Rectangle
				(
					margin
					- 3
				,
					hoffset,
					ctrMargin
					/ 2,
					controlHeight
				);
			}

			hoffset +=
			controlHeight
			+ intergap;

			// quantityControl itself stays hidden; when AllowLimitTP is set, its value is edited
			// through quantityToggle in the same row.
			quantityControl.Visible = false;

			if (TradingIdeasCore.ApplicationState.AllowLimitTP)
			{
				quantityLabel.Bounds =
				new
				Rectangle
				(
					lblWidth,
					hoffset,
					ctrWidth,
					controlHeight
				)
				;

				if (quantityToggle != null)
				{
					quantityToggle.Visible = true;

					quantityToggle.Bounds =
					new
					Rectangle
					(
						margin
					,
						hoffset
					,
						ctrMargin
					,
						controlHeight
					);
				}

				hoffset +=
				controlHeight
				+ intergap;
			}
			else
			{
				quantityLabel.Visible =
				false;

				if (quantityToggle != null)
				{
					quantityToggle
					.Visible =
					false;

				}
			}

			limitPriceLabel.Visible =
			false;

			//comType
			commissionTypeLabel.Visible =
			false;

			commissionTypeCombo.Visible =
			false;

			entryTypeLabel.Visible =
			entryTypeCombo.Visible =
			false;

			// visible is always true here, so the order-type row is always laid out.
			bool
			visible =
			true;

			orderTypeCombo.Visible =
			visible;

			orderTypeLabel.Visible =
			visible;

			if
			(visible
			)
			{
				orderTypeLabel.Bounds =
				new Rectangle
				(
					lblWidth
				,
					hoffset
				,
					ctrWidth
				,
					controlHeight
				);

				//комбо бокс
				//типов
				//ордера
				orderTypeCombo.Bounds =
				new Rectangle
				(
					margin,
					hoffset,
					ctrMargin,
					controlHeight
				);

				hoffset +=
				controlHeight
				+ intergap;
			}

			//Lifetime
			lifetimeLabel.Visible =
			lifetimeCombo.Visible =
			IsProductAllowed
			;

			if (IsProductAllowed)
			{
				lifetimeLabel.Bounds =
				new Rectangle
				(
					lblWidth,
					hoffset,
					ctrWidth,
					controlHeight
				)
				;

				//combo box
				//for
				//lifetime
				lifetimeCombo.Bounds =
				new Rectangle
				(
					margin,
					hoffset,
					ctrMargin,
					controlHeight
				)
				;

				hoffset +=
				controlHeight
				+ intergap;
			}

			//trigger
			triggerLabel
			.Visible =
			triggerCombo
			.Visible =
			false;

			// Extra controls are laid out, and may advance hoffset, only when an entry type is
			// selected; otherwise the panel returns to its stored location.
			if
			(
				entryTypeCombo.SelectedItem != null
			)
			{
				LayoutExtraControls
				(
					ctrWidth,
					ctrMargin,
					controlHeight,
					intergap,
					lblWidth,
					ref hoffset
				);
			}
			else
			{
				extraControlsPanel.Location =
				extraControlsLocation;
			}

			if
			(
				this
				.slTpPanel
				!=
				null
			)
			{
				// The SL/TP panel gets the full width and zero height. hoffset then advances by
				// whatever Height the panel has after its own UpdateControls call.
				slTpPanel
				.Bounds =
				new
				System
				.Drawing
				.Rectangle
				(
					0,
					hoffset,
					Width,
					0
				)
				;

				//выставление
				//размещения
				//контролов
				slTpPanel
				.UpdateControls
				(
					trailingStopAllowed,
					OrderEntryEnabled,
					true,
					true,

					lblWidth,
					ctrWidth,
					margin,
					ctrMargin,
					controlHeight,
					intergap
				)
				;

				hoffset +=
				slTpPanel.Height;
			}

			if
			(
				advancedPanel
				!=
				null
			)
			{
				advancedPanel
				.Visible =
				false;
			}

			stopLossPriceLabel
			.Visible =
			false;

			takeProfitPriceLabel.Visible =
			false
			;

			if
			(currentPriceLabel != null
			)
			{
				currentPriceLabel
				.Bounds =
				new System.Drawing.Rectangle
				(
					lblWidth,
					hoffset,
					ctrWidth,
					controlHeight
				)
				;

				currentPriceValueLabel
				.Bounds =
				new System.Drawing.Rectangle
				(
					margin,
					hoffset,
					ctrMargin,
					controlHeight
				)
				;

				hoffset +=
				controlHeight
				+ intergap;
			}

			if
			(
				expirationLabel
				!=
				null
			)
			{
				expirationLabel
				.Bounds =
				new System.Drawing.Rectangle
				(
					lblWidth,
					hoffset,
					ctrWidth,
					controlHeight
				)
				;

				expirationPicker
				.Bounds =
				new System.Drawing.Rectangle
				(
					margin,
					hoffset,
					ctrMargin,
					controlHeight
				);

				hoffset +=
				controlHeight
				+ intergap;
			}

			// Without the screenshot button, the attachment, title, description and send rows are
			// left unpositioned.
			if(screenshotButton == null)
			{
				return;
			}

			screenshotButton
			.Location =
			new
			Point
			(
				margin,
				hoffset
			);

			// The attachment button sits 3 pixels to the right of the screenshot button on the
			// same row.
			this
			.attachmentButton
			.Location =
			new
			Point
			(
				this.screenshotButton
				.Right
				+ 3,
				hoffset
			)
			;

			//после
			//двух
			//кнопок
			//скриншота/аттача
			hoffset +=
			voffset
			+ intergap;
			//размещение
			//элементов
			//управления
			//формы
			int
			rfLeft =
			10;

			// The title and description section spans the full panel width, with 10 pixels on each
			// side.
			int
			rfWidth =
			this.Width
			- rfLeft * 2
			;

			titleLabel
			.Bounds =
			new
			Rectangle
			(
				rfLeft,
				hoffset,
				rfWidth,
				controlHeight
			)
			;

			// The label and the text box below it are separated by controlHeight only, with no
			// intergap, so each label sits directly above its box.
			hoffset +=
			controlHeight;

			titleTextBox
			.Bounds =
			new Rectangle
			(
				rfLeft,
				hoffset,
				rfWidth,
				controlHeight
			)
			;

			hoffset +=
			controlHeight
			+ intergap;

			descriptionLabel
			.Bounds =
			new Rectangle
			(
				rfLeft,
				hoffset,
				rfWidth,
				controlHeight
			)
			;

			hoffset +=
			controlHeight;

			// The description box fills whatever height is left after a fixed reserve. The reserve
			// is 535 pixels with the lifetime row and 520 without it, plus one row height when
			// Utils.IsTimeWindowCombined is set.
			int reservedHeight = IsProductAllowed ? 535 : 520;
			if (Utils.IsTimeWindowCombined)
			{
				reservedHeight += controlHeight;
			}

			// The box height is 150 when the panel has no parent, 22 when the panel is 540 pixels
			// tall or less, and otherwise the parent's height minus the reserve. For example, a
			// parent 900 pixels tall with the lifetime row shown gives 365.
			int newPanelHeight =
				this.Parent != null
				? (this.Height > 540
					? this.Parent.Height - reservedHeight
					: 22)
				: 150;

			descriptionTextBox
			.Bounds =
			new Rectangle
			(
				rfLeft,
				hoffset,
				rfWidth,
				newPanelHeight
			)
			;

			hoffset +=
			newPanelHeight
			+ intergap
			;

			//если
			//кнопка
			//меньше
			//ширины формы
			//то
			//центруем
			int
			btnLeft =
			sendIdeaButton.Width
			< this.Width
			?
			this.Width
			/ 2
			- sendIdeaButton
			.Width
			/ 2
			: 0;

			// The 280-pixel button is centred when the panel is wider than the button, for example
			// at x 110 in a 500-pixel panel; otherwise it starts at 0.
			sendIdeaButton
			.Bounds =
			new
			Rectangle
			(
				btnLeft,
				hoffset,
				sendIdeaButton.Width,
				controlHeight
			)
			;

			hoffset +=
			controlHeight
			+ intergap;

			//прячем
			//контрол
			//уровня
			//приказа
			if
			(orderLevelControl
			!=
			null)
			{
				orderLevelControl
				.Visible =
				false;
			}
		}

		/// <summary>
		/// The send button's font is set before the base theme runs, and BackColor is set after it,
		/// so the screenshot and attachment buttons below copy this panel's final background
		/// colour.
		/// </summary>
		public override void ThemeChanged()
		{
			if (sendIdeaButton != null)
			{
				sendIdeaButton.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_13px_regular;
			}
			base.ThemeChanged();

			BackColor = AppContext2.ThemeManager.Current2().ThemePalette.ContentBackGroundColor;

			// This check lets the method run before the constructor has created the form controls.
			// Because titleLabel is created after quantityToggle and both image buttons, those
			// controls are used below without their own checks.
			if (titleLabel == null)
			{
				return;
			}

			//шрифты
			titleLabel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;

			titleTextBox.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;

			// Each image button gets three bitmaps for its default, hover and disabled states.
			// Both buttons share the same set of delete images.
			Bitmap
			imgDefault =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.chart_default.png"
				,
				false
			)
			;

			Bitmap
			imgHover =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.chart_hover.png"
				,
				false
			)
			;

			Bitmap
			imgDisabled =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.chart_disabled.png"
				,
				false
			)
			;

			Bitmap
			imgAttachDefault =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.attach_default.png"
				,
				false
			)
			;

			Bitmap
			imgAttachHover =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.attach_hover.png"
				,
				false
			)
			;

			Bitmap
			imgAttachDisabled =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.attach_disabled.png"
				,
				false
			)
			;

			screenshotButton
			.SetImages
			(
				imgDefault,
				imgHover,
				imgDisabled
			)
			;

			attachmentButton
			.SetImages
			(
				imgAttachDefault,
				imgAttachHover,
				imgAttachDisabled
			)
			;

			Bitmap
			deleteImageDefault =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.delete_default.png"
				,
				false
			)
			;

			Bitmap
			deleteImageHover =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.delete_hover.png"
				,
				false
			)
			;

			Bitmap
			deleteImageDisabled =
			AppContext2.ThemeManager
			.Current2
			()
			.ThemePalette
			.GetBitmap
			(
				"v_trading_ideas.delete_disabled.png"
				,
				false
			)
			;

			screenshotButton
			.SetDeleteImages
			(
				deleteImageDefault,
				deleteImageHover,
				deleteImageDisabled
			)
			;

			attachmentButton
			.SetDeleteImages
			(
				deleteImageDefault,
				deleteImageHover,
				deleteImageDisabled
			)
			;

			if
			(
				titleTextBox
				!=
				null
			)
			{
				titleTextBox
				.ThemeChanged
				()
				;

				titleTextBox
				.CustomForegroundColor =
				AppContext2.ThemeManager
				.Current2
				()
				.ThemePalette
				.TradingIdeas_TradingIdeaControl_TitleForeColor
				;
			}

			descriptionTextBox
			?
			.ThemeChanged
			()
			;

			screenshotButton
			.BackColor =
			BackColor
			;

			attachmentButton
			.BackColor =
			BackColor
			;

			// The toggle's tooltip repeats the quantity label's text, so it follows whatever text
			// that label had when the theme was applied.
			AppSettings.ToolTipHelper
			.ToolTipService()
			.SetToolTip
			(
				quantityToggle.ActivationButton,
				quantityLabel.Text,
				false,
				false
			);
		}
		
		/// <summary>
		/// Texts are read from localization keys. Each control is null-checked, because this method
		/// can run before the constructor has created the control.
		/// </summary>
		public override void Localize()
		{
			base
			.Localize()
			;

			expirationPicker
			?.Localize()
			;

			if (titleLabel != null)
			{
				titleLabel.Text =
				Localization
				.Localizer
				.GetString
				(
					"panel.tradingIdeasV2.AnalystOE.Title"
				)
				;
			}

			if (descriptionLabel != null)
			{
				descriptionLabel.Text =
				Localization
				.Localizer
				.GetString
				(
					"panel.tradingIdeasV2.AnalystOE.Description"
				)
				;
			}

			if (sendIdeaButton != null)
			{
				sendIdeaButton.Text =
					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.AnalystOE.SendIdea"
					)
				;
			}

			if (currentPriceLabel != null)
			{
				currentPriceLabel.Text =
					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.AnalystOE.CurrentPrice"
					)
				;
			}

			if (expirationLabel != null)
			{
				expirationLabel.Text =
					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.AnalystOE.ExpirationDate"
					)
				;
			}

			if (expirationPicker != null)
			{
				AppSettings.ToolTipHelper
				.ToolTipService()
				.SetToolTip
				(
					expirationPicker,

					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.AnalystOE.ExpirationDate.ToolTip"
					),
					false,
					false
				);
			}

			if (screenshotButton != null)
			{
				screenshotButton
				.AddButtonDescription =
				Localization
				.Localizer
				.GetString
				(
					"panel.tradingIdeasV2.TakeScreenShotButton.descr"
				)
				;

				screenshotButton
				.RemoveButtonDescription =
				Localization
				.Localizer
				.GetString
				(
					"panel.tradingIdeasV2.RemoveScreenShotButton.descr"
				)
				;
			}

			if (attachmentButton != null)
			{
				attachmentButton
				.AddButtonDescription =
				Localization
				.Localizer
				.GetString
				(
					"panel.tradingIdeasV2.TakeAttachmentButton.descr"
				)
				;

				attachmentButton
				.RemoveButtonDescription =
				Localization
				.Localizer
				.GetString
				(
					"panel.tradingIdeasV2.RemoveScreenShotButton.descr"
				)
				;
			}
		}

		protected override void placeOrderButton_Click
		(object sender, EventArgs e)
		{
			SubmitOrder()
			;
		}

		/// <summary>
		/// Collects the form data, loads the screenshot as an Image and the attachment as raw bytes
		/// with its extension without the dot (for example "pdf"), validates the order, converts
		/// the expiration into minutes from now, and submits on a pool thread. The screenshot image
		/// is disposed on every path after it is loaded: on a failed validation, or in the task's
		/// finally block.
		/// </summary>
		public override void SubmitOrder()
		{
			
			GetDataFromForm()
			;

			string
			title =
			titleTextBox.Text
			;

			string
			description =
			descriptionTextBox.Text;

			Image
			screenImg =
			null;

			byte[]
			attachedFile = null;

			string
			attachedFileExt = null;

			// A failure while reading either file is reported, and submission continues with
			// whatever was loaded before the failure.
			try
			{
				if
				(!string
				.IsNullOrEmpty(screenshotButton
				.ImageFilePath
				))
				{
					screenImg =
					Image
					.FromFile(screenshotButton
					.ImageFilePath
					);
				}

				if
				(
					!string
					.IsNullOrEmpty(attachmentButton
					.ImageFilePath
					)
				)
				{
					attachedFile =
					File
					.ReadAllBytes
					(
						attachmentButton
						.ImageFilePath
					)
					;

					attachedFileExt =
					Path
					.GetExtension
					(
						attachmentButton
						.ImageFilePath
					)
					.Replace
					(
						".",
						string
						.Empty
					)
					;
				}
			}
			catch
			(Exception
			ex
			)
			{
				Utils
				.ReportException
				(
					ex
				)
				;
			}

			// The third validation argument is false only when the active account's margin type
			// equals 10031.
			if
			(!ValidateOrderInput
			(
				false,
				false,
				!
				(
					ActiveAccount
					.GetMarginType()
					==
					10031
				),
				true
			))
			{
				screenImg?.Dispose();
				return;
			}


			var now =
            Utils
            .GetCurrentTime()
			;

			// The expiry is converted to exchange time and measured from the current time
			// truncated to whole minutes.
			TimeSpan
			timeDiff =
			TimeConverter
			.ToExchangeTime
			(
				expirationPicker.ToValue
			,
				DataContext
				.DCache
			,
				false
			)
			-
			new DateTime
			(
				now.Year
			,
				now.Month
			,
				now.Day
			,
				now.Hour
			,
				now.Minute
			,
				00
			)
			;

			// Seconds are dropped; for example, 1 day, 2 hours and 30 minutes gives 1440 + 120 +
			// 30 = 1590 minutes.
			int
			lifeTimeInMinutes =
			((timeDiff.Days
			* 60)
			* 24)
			+ (timeDiff.Hours
			* 60)
			+ timeDiff.Minutes;

			// The toggle state is read here on the UI thread, before the task starts, so the pool
			// thread does not touch the control.
			bool useQuantity = quantityToggle.ActivationButton.Checked;

			Task
			.Factory
			.StartNew(
			(() =>
			{
				try
				{
				if
				(
				SendAnalysisOrder
				(
					lifeTimeInMinutes,

					title,

					description,

					screenImg,

					attachedFile,

					attachedFileExt

					,useQuantity
				)
				!=
				null
				)
				{
					// The confirmation appears only when a signal object is returned. Because it
					// runs off the UI thread, the marshaled message-box variant is used.
					AdvancedMessageBox
					.ShowErrorMarshaled
					(
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2.Confirmation.SentSuccessfully"
						)
					,
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2"
						)
					)
					;
				}
				}
				finally
				{
					screenImg?.Dispose();
				}
			}
			)
			);
		}

		/// <summary>
		/// While quotes are suspended, neither the base handling nor the price label runs.
		/// </summary>
		public override void newQuoteAction
		(
			QuoteMessage message
		)
		{
			if (quotesSuspended)
			{
				return;
			}

			base
			.newQuoteAction
			(
				message
			)
			;

			UpdateCurrentPrice()
			;
		}

		/// <summary>
		/// May be called from quote callbacks. When ComboHelper.SyncControl reports InvokeRequired,
		/// the method queues itself on that control's thread with BeginInvoke and returns at once.
		/// Operation equal to 10000 shows the ask string; any other value shows the bid. The out
		/// prices are not used.
		/// </summary>
		void
		UpdateCurrentPrice()
		{
			if
			(
				currentPriceValueLabel == null
			)
			{
				return;
			}

			if
			(ComboHelper
			.SyncControl.InvokeRequired
			)
			{
				ComboHelper
				.SyncControl.BeginInvoke
				(
					(Action) UpdateCurrentPrice
				)
				;

				return;
			}

			Calendar.Instrument2
			smbl =
			SelectedSymbol;

			if
			(
				smbl
				==
				null
			)
			{
				return;
			}

			var
			account =
			SelectedAccount
			;

			double
			ask =
			double
			.NaN;

			double
			bid =
			double
			.NaN
			;


			if
			(
				Operation
				==
				10000
			)
			{
				currentPriceValueLabel.Text =
					smbl
					.Level1
					.strAsk
					(
					account
				,
					out
					ask
					)
					;

				return;
			}

			currentPriceValueLabel.Text =
			smbl
			.Level1
			.strBid
			(
				account
				,
				out
				bid
			)
			;
		}

		/// <summary>
		/// The button colour follows the same Operation test as the price label: green for 10000,
		/// red otherwise, matching the green set at construction.
		/// </summary>
		void
		UpdateSendButtonStyle()
		{
			if
			(Operation
			==
			10000)
			{
				sendIdeaButton
				.AdvancedButtonStyle =
				AdvancedButtonStyle
				.Green
				;

				return;
			}

			sendIdeaButton
			.AdvancedButtonStyle =
			AdvancedButtonStyle
			.Red
			;
		}

		/// <summary>
		/// Submits the signal parameters and receives an id. A null id returns null at once.
		/// Otherwise GetSignal is polled through SpinUntil until it finds the signal, and the
		/// result of the last poll is returned, which is null if the signal never appeared during
		/// the wait.
		/// </summary>
		private
		TradingIdeasCore.Signal
		SendAnalysisOrder

		(
			int
			lifeTime,

			string
			title,

			string
			description,

			Image
			screenshot,

			byte[]
			attachedFile
			=
			null,

			string
			attachedFileExt
			=
			null

			,
			bool
			useQuantity
			=
			false
		)
		{
			long?
			signalId =
			TradingContext
			.DCache
			.SignalManager
			.SubmitSignal
			(
				new
				TradingIdeasCore.SignalParameters
				(
					ActiveAccount,

					title,

					description,

					lifeTime,

					screenshot,

					attachedFile,

					attachedFileExt

					,useQuantity
				)
			)
			;

			if
			(
				signalId
				==
				null
			)
			{
				return
				null;
			}

			TradingIdeasCore.Signal
			signal =
			null;

			AppContext2.ThreadPoolHelper
			.SpinUntil
			(
				10,
				10
				,
				() =>
				{
					signal
					=
					TradingContext
					.DCache
					.SignalManager
					.GetSignal
					(
						signalId
						.Value
					)
					;

					return
					signal
					!=
					null;
				}
			)
			;

			return
			signal;
		}

		/// <summary>
		/// The named handlers are detached before the base dispose runs.
		/// </summary>
		protected override void
		Dispose
		(bool disposing)
		{
			//остановка
			//подписки
			//на
			//события
			if (sendIdeaButton
			!= null)
			{
				sendIdeaButton
				.Click -=
				placeOrderButton_Click;
			}

			if(symbolSelector
			!=
			null)
			{
				symbolSelector
				.SymbolChanged
				-=
				OnSymbolChanged;

			}

			if
			(
				leftSideRadioButton
				!=
				null
			)
			{
				leftSideRadioButton
				.CheckedChanged -=
				OnLeftSideCheckedChanged;
			}

			if
			(rightSideRadioButton
			!=
			null)
			{
				rightSideRadioButton
				.CheckedChanged -=
				OnRightSideCheckedChanged;
			}

			base
			.Dispose
			(
				disposing
			)
			;
		}

		/// <summary>
		/// Runs the base check with no account list, then adds the form's own rules. Each rule runs
		/// only while the result is still allowed, so the first failure's message is kept. Title
		/// rules: an empty title fails, and up to 50 characters pass, so 51 fails. The result also
		/// enables or disables the send button.
		/// </summary>
		protected override AppContext2.MenuState
		ProcessIsTrading
		(
			Calendar.Instrument2
			symb,
			List<Account>
			accs
		)
		{
			AppContext2.MenuState
			iat =
			base
			.ProcessIsTrading
			(
				symb,
				null
			)
			;

			if
			(
				iat
				.isAllowable
			)
			{
				if
				(
					string
					.IsNullOrEmpty
					(
						titleTextBox.Text
					)
				)
				{
					iat =
					AppContext2.MenuState
					.ReturnFalse
					(
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2.AnalystOE.Errors.TitleEmpty"
						)
					)
					;
				}
				else
				if
				(
					titleTextBox
					.Text
					.Length
					>
					50
				)
				{
					iat =
					AppContext2.MenuState
					.ReturnFalse
					(
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2.AnalystOE.Errors.TitleMax"
						)
					)
					;
				}
			}

			// Applies only when Duration equals 11003. It compares ExpireTime with the current UTC
			// time shifted by the picker Value's offset, in whole minutes, from the fixed
			// reference instant built below; the int cast truncates toward zero.
			if
			(
				iat
				.isAllowable
				&&
				Duration
				==
				11003
			)
			{
				TimeSpan
				timeDiffGtC
				=
				expirationPicker.Value
				- new DateTime
				(
					3000,
					1,
					1,
					0,
					0,
					0,
					0
				)
				;

				if
				(
					ExpireTime
					<
					Utils.GetUtcNow()
					.AddMinutes
					(
					(int)
					timeDiffGtC
					.TotalMinutes
					)
				)
				{
					iat =
					AppContext2.MenuState
					.ReturnFalse(
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2.AnalystOE.Errors.LifetimeTif"
						)
					)
					;
				}
			}

			// A description of exactly 10000 characters passes; 10001 fails.
			if
			(
				iat.isAllowable
				&&
				descriptionTextBox.Text.Length
				>
				10000
			)
			{
				iat =
					AppContext2.MenuState
					.ReturnFalse
					(
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2.AnalystOE.Errors.DescriptionMax"
						)
					)
				;
			}

			// The search runs even when the result is already a failure. A trading system matches
			// when its portfolio id equals the selected account's UserLogin; with no selected
			// account, nothing matches.
			bool
			tradingSystemFound =
			false;

			Account
			account =
			AppContext2.AppContext
			.CurrentUser()
			.GetTerminal()
			.SelectedAccount
			;

			foreach
			(
				var
				ts
				in
				DataContext
				.DCache
				.SignalManager
				.GetTradingSystems
				(
				)
			)
			{
				if
				(
					ts
					!=
					null
				)
				{
					if
					(
						null
						!=
						account
					)
					{
						if
						(
							ts
							.GetPortfolioId()
							==
							account.UserLogin
						)
						{
							tradingSystemFound
							=
							true;

							break;
						}
					}
				}
			}

			if
			(iat.isAllowable
			&&
			!tradingSystemFound)
			{
				iat =
				AppContext2.MenuState
				.ReturnFalse
				(
					Localization
					.Localizer
					.GetString
					(
						"panel.tradingIdeasV2.AnalystOE.Errors.NoTradingSystemAssigned"
					)
				)
				;
			}

			// An expiry earlier than the current server time fails and shows an error box anchored
			// to the picker. The else branch hides that box whenever this check does not fail,
			// including when an earlier rule already failed.
			if
			(iat.isAllowable
			&&
			AppContext2.AppContext
			.CurrentUser()
			.GetTerminal()
			!=null
			&&
			AppContext2.AppContext
			.CurrentUser()
			.GetTerminal()
			.ConvertToServerTime(Utils
			.GetCurrentTime()
			,
			AppContext2.AppContext
			.CurrentUser()
			.TradingIdeas
			.DCache
			)
			>
			expirationPicker
			.ToValue
			)
			{
				iat =
					AppContext2.MenuState
					.ReturnFalse
					(
						Localization
						.Localizer
						.GetString
						(
							"panel.tradingIdeasV2.AnalystOE.Errors.ExpirationDateLesscurrentTime"
						)
					)
				;

				AppSettings
				.FormManager
				.ShowMessageBox
				(
					expirationPicker,
					AppContext2.ThemeManager.Current2().GetString
					("screen.error.title")
					,
					iat
					.GetMessage(),
					AppSettings.MessageBoxType
					.Error
					,
					true
					,
					null
					,
					null
					,
					null
					,
					null
					,
					null
					,
					false
				)
				;
			}
			else
			{
				AppSettings
				.FormManager
				.HideMessageBox
				(
					expirationPicker
				)
				;
			}

			if
			(
				sendIdeaButton
				!=
				null
			)
			{
				// The button is enabled from the final result and receives its message; the
				// tooltip is then set to the button's own text.
				sendIdeaButton
				.SetEnabilityByIsAllowed
				(
					iat.isAllowable
				,
					iat.GetMessage()
				)
				;

				sendIdeaButton
				.Tooltip =
				sendIdeaButton
				.Text
				;
			}

			return
			iat;
		}

		/// <summary>
		/// Recomputes whether a trailing stop is allowed for the selected symbol and product type,
		/// and clears a checked trailing stop that is no longer allowed. UpdateControls passes
		/// trailingStopAllowed on to the SL/TP layout.
		/// </summary>
		public override void IsAllowableTS_ForSL()
		{
			trailingStopAllowed =
			NewStyleOrderEntryPanel2
			.IsTrailingStopAllowed
			(
				SelectedSymbol,
				null,
				ActiveAccount.ProductType
			)
			;

			if
			(slTpPanel != null)
			{
				if(
					slTpPanel.TrailingStopChecked
					&&
					!trailingStopAllowed)
				{
					slTpPanel.TrailingStopChecked = false;
				}
			}
		}
		/// <summary>
		/// The empty override keeps the base menu from being added to this panel.
		/// </summary>
		protected override void AddMenuNew()
		{
		}

        /// <summary>
        /// The source panel's GetDataFromForm runs first so its OrderForm is current before it is
        /// cloned. The expiration picker's Value, the texts and both file paths are then copied as
        /// they are.
        /// </summary>
        internal void
        CopyStateFrom
		(AnalystOEPanel analystOE)
        {
			analystOE
			.GetDataFromForm
			()
			;

			OrderParams
			=
			analystOE.OrderForm.Clone();

			expirationPicker.Value =
			analystOE
			.expirationPicker
			.Value
			;

			titleTextBox
			.Text =
			analystOE
			.titleTextBox
			.Text;

			descriptionTextBox
			.Text =
			analystOE
			.descriptionTextBox
			.Text;

			screenshotButton
			.ImageFilePath =
			analystOE
			.screenshotButton
			.ImageFilePath
			;
			attachmentButton
			.ImageFilePath =
			analystOE
			.attachmentButton
			.ImageFilePath
			;
        }

        /// <summary>
        /// Looks up the instrument asynchronously and applies it only when it is an index or a spot
        /// instrument; a null result or any other type is ignored.
        /// </summary>
        public
        async void
        CheckInstrumentTypeAsync
		(InstrumentDescription newInstrDescr)
        {
			Calendar.Instrument2
			instrument =
			await
			((Localization.IDataSettings)TradingContext
			.GetDataSettings())
			.GetInstrumentAsync
			(
				newInstrDescr
			);

			if (instrument != null)
			{
				if (instrument.InstrType == InstrumentTypeEnum.INDICES
					|| instrument.InstrType == InstrumentTypeEnum.SPOT)
				{
					ApplyInstrumentAsync(newInstrDescr);
				}
			}
        }

        /// <summary>
        /// The border is chosen in priority order: none when quantityControl is disabled, the error
        /// pen for an invalid value, the active pen while the input has focus, and none otherwise.
        /// The button is then refreshed so the change is drawn immediately.
        /// </summary>
        void UpdateQuantityToggleBorder()
        {
        	if (!this.quantityControl.Enabled)
        	{
        		quantityToggle.ActivationButton.CustomBorderPen = null;
        	}
        	else if (!this.quantityControl.InputBox.CorrectValue)
        	{
        		quantityToggle.ActivationButton.CustomBorderPen = AppContext2.ThemeManager.Current2().ThemePalette.Input_Border_Error_ColorPen;
        	}
        	else if (this.quantityControl.InputBox.Focused)
        	{
        		quantityToggle.ActivationButton.CustomBorderPen = AppContext2.ThemeManager.Current2().ThemePalette.Input_Border_Active_ColorPen;
        	}
        	else
        	{
        		quantityToggle.ActivationButton.CustomBorderPen = null;
        	}

        	this.quantityToggle.ActivationButton.Refresh();
        }

        void OnQuantityToggleCheckedChanged(object sender, EventArgs e)
        {
        	UpdateQuantityToggleBorder();
        }

        void OnQuantityInputGotFocus(object sender, EventArgs e)
        {
        	UpdateQuantityToggleBorder();
        }

        void OnQuantityInputLostFocus(object sender, EventArgs e)
        {
        	UpdateQuantityToggleBorder();
        }

        void OnQuantityInputValidityChanged(object sender, EventArgs e)
        {
        	UpdateQuantityToggleBorder();
        }
	}
}
