/*
 * A dialog for closing a pair of opposite positions against each other. The static
 * CanMutuallyClose overloads decide whether a selection qualifies. The constructor lays out the
 * optional rows, fills the table and computes a signed net total that ThemeChanged also reads to
 * colour the total. Pressing the accept button runs SubmitSelected, which reads the two combos and
 * calls the static SubmitClose, and then hides the form. OnPositionsClosed shows the result status
 * and closes the form, moving onto the UI thread first when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Accounts;
using QuickTableControls;
using Instruments2;
using Messages;
using Position = OrderTypes.Position2;
using MutualClosingRow = App.MutualClosing.PositionRow;
using CloseRequest = Connections.OrderResult;
using CloseCallback = Connections.ResultCallback;
using ClosePositionMessage = App.Messages.OrderDetailsMessage;
using IClosePositionFields = App.Messages.OrderDetailsMessage;


namespace App.MutualClosing
{
		/// <summary>
		/// The positions list given to the constructor is kept and used later by SubmitSelected.
		/// The decimal total is set once in the constructor and read again on each theme change.
		/// </summary>
		[Controls2.ScreenNameAttribute("MutualClosingScr")]
		public class MutualClosingForm : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm, Resources.IScreen
		{
			/// <summary>
			/// The trading permission is checked with a null account, so this is the user-level
			/// right and not a per-account one. On refusal the error box is shown with this form as
			/// its owner, and the form itself is never shown. On success Show opens the form
			/// non-modally.
			/// </summary>
			public void OpenIfPermitted()
			{
				bool hh = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING", (Account)null);
				if (hh == false)
				{
					OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("Trade operations is not allowed for your account"), "Authentication error", MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					return;
				}
				Show();
			}

			/// <summary>
			/// This is the same list the caller passed in. It is used to build the rows, the total
			/// and, at submit time, the close request.
			/// </summary>
			List<OrderTypes.Position2> positions;

			public MutualClosingForm(List<OrderTypes.Position2> positions)
			{
				this.positions = positions;

				createControl();
				createTexts();

				int yAdd = 0;
				
				// yAdd collects 25 pixels for each optional row that is shown. Everything below
				// panel1 is moved down by the sum at the end.
				bool hasPowerOfAttorney = global::OrderTypes.PowerOfAttorneyService.IsPowerOfAttorneyEnabled();
				
				if (hasPowerOfAttorney)
				{
					// The power-of-attorney choices come from the first position's account.
					OrderEntry.AdvancedOrderEntry.PopulatePowerOfAttorneyCombo(comboPowerOfAttorney, positions[0].GetAccount());
					
					// This is true only when every position returns the same account object as the
					// first one. The comparison is by ==, not by AccountId. Otherwise the combo
					// stays visible but disabled, so no single power of attorney can be picked for
					// mixed accounts.
					bool hasSamePowerOfattorney = positions.Count > 0 && positions.Cast<OrderTypes.Position2>().Count(x => x.GetAccount() == positions[0].GetAccount()) == positions.Count;
					
					comboPowerOfAttorney.Enabled = powerOfAttorneyLabel.Enabled = hasSamePowerOfattorney;
					
					yAdd += 25;
					
					panel1.Height += yAdd;
				}
				
				comboPowerOfAttorney.Visible = powerOfAttorneyLabel.Visible = hasPowerOfAttorney;

				// The received-by row starts at the same y as the power-of-attorney row. Moving it
				// down by the current yAdd (0 or 25) stacks it below that row when both are shown.
				if (global::Trading.Orders.ReceivedByOptions.IsDealerAdmin())
				{
					OrderEntry.AdvancedOrderEntry.PopulateComboItems(receivedByList);
					
					receivedByList.Visible = receivedByLabel.Visible = true;
					
					receivedByLabel.Location = new Point(receivedByLabel.Location.X, receivedByLabel.Location.Y + yAdd);
					receivedByList.Location = new Point(receivedByList.Location.X, receivedByList.Location.Y + yAdd);
					
					yAdd += 25;
					
					// panel1 grows by this row's 25. With both features on it grows 25 + 25,
					// which is 50 in total.
					panel1.Height += 25;
				}
				else
				{
					receivedByList.Visible = receivedByLabel.Visible = false;
				}

				// Worked example: with both rows shown, yAdd is 50. The form grows by 50 and the
				// buttons move from y 198 to 248.
				Height += yAdd;
				
				panel2.Location = new Point(panel2.Location.X, panel2.Location.Y + yAdd);
				tablePanel.Location = new Point(tablePanel.Location.X, tablePanel.Location.Y + yAdd);
				
				closeButton.Location = new Point(closeButton.Location.X, closeButton.Location.Y + yAdd);
				cancelButton.Location = new Point(cancelButton.Location.X, cancelButton.Location.Y + yAdd);

				// The table is bound using a row that has no position, and one row is then created
				// for each non-null position. Null entries add nothing to the rows or to the
				// total.
				table = new QuickTable();

				table.BindTable(new MutualClosingRow(null), null);
				table.Dock = DockStyle.Fill;
				tablePanel.Controls.Add(table);

				for (int i = 0; i < positions.Count; i++)
				{
					OrderTypes.Position2 element = positions[i];

					if (element != null)
					{
						table.GetOrCreateRow(new MutualClosingRow(element));
						
						// Side 10000 adds to the signed total and any other side subtracts. Each
						// amount is in lots, or is amount times the instrument's LotSize when
						// quantities are not shown in lots. Example in lots: a side-10000 position
						// of 2 and another position of 1 give a total of 1.
						if (element.GetSide() == 10000)
						{
							total += (decimal)(global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? element.GetAmount() : element.GetAmount() * element.Instrument.LotSize);
						}
						else
						{
							total -= (decimal)(global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? element.GetAmount() : element.GetAmount() * element.Instrument.LotSize);
						}
					}
				}

				// The instrument shown is the first position's. The rows are assumed to share one
				// instrument, as CanMutuallyClose requires.
				if (this.positions.Count > 0)
				{
					instrumentLabel.Text = positions[0].GetInstrument().DisplayName;
				}
				else
				{
					instrumentLabel.Text = "";
				}

				// The label text follows the sign of total and the number is shown as Math.Abs. A
				// total of 1 shows the translated Buy text and 1. A total of -3 shows Sell and 3.
				// A total of zero leaves side empty, so only the number is shown.
				string side = string.Empty;

				if (total > 0)
				{
					side = global::Charting.Localization2.Translate("general.trading.position.Buy");
				}
				else if (total < 0)
				{
					side = global::Charting.Localization2.Translate("general.trading.position.Sell");
				}

				if (global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
				{
					totalLabel.Text = string.Format("{0} {1}", side, Math.Abs(total));
				}
				else
				{
					totalLabel.Text = side + " " + Math.Abs(total).ToString("G");
				}

				Icon = global::Localization.Localizer.GetIcon("resources.Panels.positionsPanel.ico");
				
				// This runs once here to colour the labels; the table and total must already be
				// set. It runs again whenever the theme changes.
				ThemeChanged();
			}

			/// <summary>
			/// обновление темы
			/// </summary>
			public override void ThemeChanged()
			{
				// The total label's colour uses the same sign test as the side text in the
				// constructor: the buy colour above zero, the sell colour below zero and the
				// neutral content colour at zero.
				base.ThemeChanged();

				com.TalnoNor.Trading.ThemeColors themeColors = AppContext2.Instance.ThemeColors.Colors;

				BackColor = themeColors.Window_BackgroundColor;
				
				table.ThemeChanged();

				instrumentLabel.CustomForeColor = themeColors.TableTotalForeColor;
				
				if (total > 0)
				{
					totalLabel.CustomForeColor = themeColors.QuickTable_Side_BuyColor;
				}
				else if (total < 0)
				{
					totalLabel.CustomForeColor = themeColors.QuickTable_Side_SellColor;
				}
				else
				{
					totalLabel.CustomForeColor = themeColors.ContentColor;
				}
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				
				base.Dispose(disposing);
			}

			/// <summary>
			/// A selection qualifies only with exactly two positions that share the product
			/// category, AccountId and instrument FullName, and that include one position of side
			/// 10000 and one of side 10001. When partial close is allowed for the first account,
			/// the amounts may differ. Otherwise the signed amounts must net to exactly 0.0:
			/// amounts 3 and 3 pass, while 3 and 2 fail.
			/// </summary>
			public static bool CanMutuallyClose(OrderTypes.Position2[] list)
			{
				if (list.Length != 2)
				{
					return false;
				}

				bool buy = false;
				bool sell = false;
				// The values "-1" and "" mark that no account or instrument has been seen yet. The
				// first item records its values and each later item must match them.
				string accountId = "-1";
				string name = "";
				double total = 0.0;

				ProductType productType = list[0].ProductCategory;
				foreach (OrderTypes.Position2 item in list)
				{
					if (productType != item.ProductCategory)
					{
						return false;
					}

					if (!buy && item.GetSide() == 10000)
					{
						buy = true;
					}
					
					if (!sell && item.GetSide() == 10001)
					{
					    sell = true;
					}

					if (accountId == "-1")
					{
						accountId = item.GetAccount().AccountId;
					}
					else if (item.GetAccount().AccountId != accountId)
					{
						return false;
					}

					if (name == "")
					{
					    name = item.GetInstrument().FullName;
					}
					else if (item.GetInstrument().FullName != name)
					{
					    return false;
					}

					if (item.GetSide() == 10000)
					{
						total += item.GetAmount();
					}
					
					if (item.GetSide() == 10001)
					{
						total -= item.GetAmount();
					}
				}

				if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PARTIAL_CLOSE", list[0].GetAccount()))
				{
					return buy && sell;
				}
				
				return buy && sell && total == 0.0;
			}

			/// <summary>
			/// Each item must be a PositionRow, because the foreach casts to it. Rows with no
			/// Position are dropped, so a list of two rows can reduce to fewer positions and then
			/// fail the length check in the array overload.
			/// </summary>
			public static bool CanMutuallyClose(ArrayList list)
			{
				if (list.Count != 2)
				{
					return false;
				}

				List<OrderTypes.Position2> positions = new List<OrderTypes.Position2>();
				
				foreach (PositionRow item in list)
				{
					if (item.Position != null)
					{
						positions.Add(item.Position);
					}
				}

				return CanMutuallyClose(positions.ToArray());
			}

			/// <summary>
			/// The close result can arrive on a thread other than the form's. BeginInvoke queues
			/// the same method on the UI thread before the status is shown and the hidden form is
			/// closed.
			/// </summary>
			private void OnPositionsClosed(CloseRequest parameter)
			{
				if (InvokeRequired)
				{
					BeginInvoke(new CloseCallback(OnPositionsClosed), new object[] { parameter });
					return;
				}

				Utils.ShowMessageStatus(parameter.finalMessageStatus);
				Close();
			}

			private void SubmitSelected()
			{
				// The value "-1" means no power of attorney was chosen. It is the same default
				// that SubmitClose uses.
				string powerOfAttorney = "-1";
				
				if (comboPowerOfAttorney.SelectedItem != null)
				{
					powerOfAttorney = (string)((Utils.ComboItem)comboPowerOfAttorney.SelectedItem).value;
				}
				
				int? receivedBy = null;
				
				// The received-by value is read only while that list is visible, which happens for
				// dealer admins. In every other case it stays null.
				if (receivedByList.Visible && receivedByList.SelectedItem != null)
				{
					receivedBy = (int)((Utils.ComboItem)receivedByList.SelectedItem).value;
				}
				
				// The kept list is copied into a new ArrayList to match the shared SubmitClose
				// signature, which callers can also use without this form.
				SubmitClose(new ArrayList(positions), new CloseCallback(OnPositionsClosed), powerOfAttorney, receivedBy);
			}

			public static void SubmitClose(ArrayList positions, CloseCallback closePositionsCallback,
				string powerOfAttorney = "-1", int? receivedBy = null)
			{
				ClosePositionMessage closeRequest = new ClosePositionMessage();
				IClosePositionFields fields = closeRequest;
				
				ArrayList closePositionIds = new ArrayList();

				// The earliest-opened position is the reference that supplies the instrument,
				// price, account, product type and comment.
				OrderTypes.Position2 position = positions.Cast<OrderTypes.Position2>().OrderBy(p => p.GetOpenTime()).FirstOrDefault();

				// The fields sit where a position's own close request (Position2.CreateOrderRequest) and the
				// connection's close (OrderExecutor.ClosePositionOnVendor, CancelOrdersForStrategy) keep them: the
				// message type in Quantity, the amount in Price, the close price in StopPrice, the positions closed
				// together in Errors, the operation in Side, the power of attorney in Remarks, the receiving broker
				// in Sequence, the result callback in Venue.
				fields.Quantity = 50000;

				fields.Contract = position.GetInstrument();
				fields.Instrument = fields.Contract.InstrumentDescription;

				double d = position.GetAmount();

				// The closed amount is the smallest amount among the positions. For amounts 5 and
				// 3, Price becomes 3.
				foreach (OrderTypes.Position2 pos in positions)
				{
					if (d > (pos).GetAmount())
					{
						d = pos.GetAmount();
					}
				}

				fields.Price = d;

				fields.StopPrice = Utils.GetValueOrDefault(position.GetPrice(), 0.0);

				// The id list is attached before it is filled. Because the request holds the same
				// ArrayList, the ids added below are part of the request that is sent.
				closeRequest.Errors = closePositionIds;

				foreach (OrderTypes.Position2 pos in positions)
				{
					closePositionIds.Add(pos.GetPositionId());
				}

				fields.Account = position.GetAccount();
				fields.Origin = (global::Charting.ActiveTradeManager.PlacedFrom)(int)PlacedFrom.OTHER;
				fields.Side = global::Charting.ActiveTradeManager.OrderRequestKind.MutualClose;
				fields.ProductType = position.ProductCategory;
				fields.Remarks = powerOfAttorney;
				fields.Sequence = receivedBy;
				
				fields.Comment = Utils.GetOrderComment(position.GetAccount(), position.GetInstrument());

				fields.Venue = closePositionsCallback;

				((OrderTypes.Position2)positions[0]).GetConnection().GetTradingProcessor().SendClosePosition(closeRequest);
			}

			/// <summary>
			/// All controls are built in code. BeginInit and EndInit, together with SuspendLayout
			/// and ResumeLayout, hold back layout until every property is set. The coordinates here
			/// assume that no optional rows are shown; the constructor shifts them afterwards.
			/// </summary>
			private void createControl()
			{
				closeButton = new AdvancedButton();
				cancelButton = new AdvancedButton();

				nameInstrumentLabel = new AdvancedLabel();
				instrumentLabel = new AdvancedLabel();
				
				receivedByLabel = new AdvancedLabel();
				receivedByList = new AdvancedComboBox();

				powerOfAttorneyLabel = new AdvancedLabel();
				comboPowerOfAttorney = new AdvancedComboBox();

				totalLabel = new AdvancedLabel();
				nameTotalLabel = new AdvancedLabel();

				panel1 = new Panel();
				panel2 = new Panel();
				tablePanel = new Panel();

				((System.ComponentModel.ISupportInitialize)closeButton).BeginInit();
				((System.ComponentModel.ISupportInitialize)cancelButton).BeginInit();

				panel1.SuspendLayout();
				panel2.SuspendLayout();
				SuspendLayout();
				// 
				// closeButton
				// 
				closeButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
				closeButton.Checked = false;
				closeButton.Cursor = System.Windows.Forms.Cursors.Default;
				closeButton.DialogResult = System.Windows.Forms.DialogResult.None;
				closeButton.Image = null;
				closeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
				// The close button has tab index 4 and the cancel button has 0, so keyboard focus
				// starts on cancel. The accept-button setting further down still lets Enter
				// submit.
				closeButton.Location = new System.Drawing.Point(153, 198);
				closeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
				closeButton.Name = "closeButton";
				closeButton.Size = new System.Drawing.Size(98, 25);
				closeButton.StandartContextMenuBehaviour = true;
				closeButton.TabIndex = 4;
				closeButton.TabStop = true;
				closeButton.Style = AdvancedButtonStyle.Standard;
				closeButton.Text = "<close>";
				closeButton.Tooltip = null;
				closeButton.Click += new System.EventHandler(this.closeButton_Click);
				// 
				// cancelButton
				// 
				cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
				cancelButton.Checked = false;
				cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
				// The cancel button returns DialogResult.Cancel and is also the form's
				// CancelButton, so Escape and this button both close the form without sending
				// anything.
				cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				cancelButton.Image = null;
				cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
				cancelButton.Location = new System.Drawing.Point(255, 198);
				cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
				cancelButton.Name = "cancelButton";
				cancelButton.Size = new System.Drawing.Size(98, 25);
				cancelButton.StandartContextMenuBehaviour = true;
				cancelButton.TabIndex = 0;
				cancelButton.TabStop = true;
				cancelButton.Style = AdvancedButtonStyle.Standard;
				cancelButton.Text = "<cancel>";
				cancelButton.Tooltip = null;
				cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
				// 
				// nameInstrumentLabel
				// 
				nameInstrumentLabel.AutoSize = true;
				nameInstrumentLabel.CustomBackColor = System.Drawing.Color.Empty;
				nameInstrumentLabel.CustomForeColor = System.Drawing.Color.Empty;
				nameInstrumentLabel.Location = new System.Drawing.Point(0, 0);
				nameInstrumentLabel.Name = "nameInstrumentLabel";
				nameInstrumentLabel.MinimumSize = new System.Drawing.Size(0, 15);
				nameInstrumentLabel.TabIndex = 0;
				nameInstrumentLabel.Text = "Symbol";
				nameInstrumentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				nameInstrumentLabel.TextAlignment = System.Drawing.StringAlignment.Near;
				nameInstrumentLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
				// 
				// instrumentLabel
				// 
				instrumentLabel.CustomBackColor = System.Drawing.Color.Empty;
				instrumentLabel.CustomForeColor = System.Drawing.Color.Empty;
				instrumentLabel.Location = new System.Drawing.Point(115, 0);
				instrumentLabel.MaximumSize = new System.Drawing.Size(270, 0);
				instrumentLabel.Name = "instrumentLabel";
				instrumentLabel.MinimumSize = new System.Drawing.Size(0, 15);
				instrumentLabel.AutoEllipsis = true;
				instrumentLabel.UseCompatibleTextRendering = true;
				instrumentLabel.WordWrap = false;
				instrumentLabel.TabIndex = 1;
				instrumentLabel.Text = "<instrument>";
				instrumentLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
				// 
				// receivedByLabel
				// 
				receivedByLabel.AutoSize = true;
				receivedByLabel.CustomBackColor = System.Drawing.Color.Empty;
				receivedByLabel.CustomForeColor = System.Drawing.Color.Empty;
				receivedByLabel.Location = new System.Drawing.Point(0, 22);
				receivedByLabel.Name = "receivedByLabel";
				receivedByLabel.MinimumSize = new System.Drawing.Size(0, 15);
				receivedByLabel.TabIndex = 0;
				receivedByLabel.Text = "Received By";
				receivedByLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				receivedByLabel.TextAlignment = System.Drawing.StringAlignment.Near;
				receivedByLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
				// 
				// receivedByList
				// 
				receivedByList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				receivedByList.DroppedDown = false;
				// Both combos and their labels share y 20/22 inside panel1. Only the constructor's
				// offset separates them when both are visible.
				receivedByList.Location = new System.Drawing.Point(115, 20);
				receivedByList.MaxDisplayedItems = 10;
				receivedByList.MaxDropDownWidth = 400;
				receivedByList.MinDropDownWidth = 20;
				receivedByList.Name = "receivedByList";
				receivedByList.SelectedIndex = -1;
				receivedByList.SelectedItem = null;
				receivedByList.Size = new System.Drawing.Size(100, 21);
				receivedByList.TabIndex = 3;
				// 
				// powerOfAttorneyLabel
				// 
				powerOfAttorneyLabel.AutoSize = true;
				powerOfAttorneyLabel.CustomBackColor = System.Drawing.Color.Empty;
				powerOfAttorneyLabel.CustomForeColor = System.Drawing.Color.Empty;
				powerOfAttorneyLabel.Location = new System.Drawing.Point(0, 22);
				powerOfAttorneyLabel.Name = "powerOfAttorneyLabel";
				powerOfAttorneyLabel.MinimumSize = new System.Drawing.Size(0, 15);
				powerOfAttorneyLabel.TabIndex = 0;
				powerOfAttorneyLabel.Text = "PowerOfAttorney";
				powerOfAttorneyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				powerOfAttorneyLabel.TextAlignment = System.Drawing.StringAlignment.Near;
				powerOfAttorneyLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
				// 
				// comboPowerOfAttorney
				// 
				comboPowerOfAttorney.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				comboPowerOfAttorney.DroppedDown = false;
				comboPowerOfAttorney.Location = new System.Drawing.Point(115, 20);
				comboPowerOfAttorney.MaxDisplayedItems = 10;
				comboPowerOfAttorney.MaxDropDownWidth = 400;
				comboPowerOfAttorney.MinDropDownWidth = 20;
				comboPowerOfAttorney.Name = "powerOfAttorneyList";
				comboPowerOfAttorney.SelectedIndex = -1;
				comboPowerOfAttorney.SelectedItem = null;
				comboPowerOfAttorney.Size = new System.Drawing.Size(100, 21);
				comboPowerOfAttorney.TabIndex = 2;
				// 
				// totalLabel
				// 
				totalLabel.AutoSize = true;
				totalLabel.CustomBackColor = System.Drawing.Color.Empty;
				totalLabel.CustomForeColor = System.Drawing.Color.Empty;
				totalLabel.Dock = System.Windows.Forms.DockStyle.Left;
				totalLabel.Location = new System.Drawing.Point(41, 0);
				totalLabel.MaximumSize = new System.Drawing.Size(270, 0);
				totalLabel.Name = "totalLabel";
				totalLabel.MinimumSize = new System.Drawing.Size(0, 15);
				totalLabel.TabIndex = 3;
				totalLabel.Text = "<total>";
				totalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				totalLabel.TextAlignment = System.Drawing.StringAlignment.Near;
				totalLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
				// 
				// nameTotalLabel
				// 
				nameTotalLabel.AutoSize = true;
				nameTotalLabel.CustomBackColor = System.Drawing.Color.Empty;
				nameTotalLabel.CustomForeColor = System.Drawing.Color.Empty;
				nameTotalLabel.Dock = System.Windows.Forms.DockStyle.Left;
				nameTotalLabel.Location = new System.Drawing.Point(0, 0);
				nameTotalLabel.Name = "nameTotalLabel";
				nameTotalLabel.MinimumSize = new System.Drawing.Size(0, 15);
				nameTotalLabel.TabIndex = 2;
				nameTotalLabel.Text = "Total";
				nameTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				nameTotalLabel.TextAlignment = System.Drawing.StringAlignment.Near;
				nameTotalLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
				// 
				// panel1
				// 
				panel1.Controls.Add(receivedByList);
				panel1.Controls.Add(receivedByLabel);
				panel1.Controls.Add(comboPowerOfAttorney);
				panel1.Controls.Add(powerOfAttorneyLabel);
				panel1.Controls.Add(instrumentLabel);
				panel1.Controls.Add(nameInstrumentLabel);
				panel1.Location = new System.Drawing.Point(10, 5);
				panel1.Name = "panel1";
				// panel1 starts 36 high, enough for the instrument row alone. The constructor adds
				// 25 for each optional row.
				panel1.Size = new System.Drawing.Size(343, 36);
				panel1.TabIndex = 8;
				// 
				// panel2
				// 
				panel2.Controls.Add(totalLabel);
				panel2.Controls.Add(nameTotalLabel);
				panel2.Location = new System.Drawing.Point(10, 168);
				panel2.Name = "panel2";
				panel2.Size = new System.Drawing.Size(343, 20);
				panel2.TabIndex = 9;
				// 
				// tablePanel
				// 
				tablePanel.Location = new System.Drawing.Point(12, 26);
				tablePanel.Name = "tablePanel";
				tablePanel.Size = new System.Drawing.Size(340, 135);
				tablePanel.TabIndex = 10;
				// 
				// MutualClosingScr
				// 
				this.AutoSize = true;
				// The accept button is the close button, so Enter runs closeButton_Click and
				// submits the close.
				this.AcceptButton = closeButton;
				this.AutoScaleDimensions = new SizeF(6F, 13F);
				this.CancelButton = cancelButton;
				this.ClientSize = new System.Drawing.Size(367, 256);
				this.Controls.Add(tablePanel);
				this.Controls.Add(panel2);
				this.Controls.Add(panel1);
				this.Controls.Add(cancelButton);
				this.Controls.Add(closeButton);
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
				this.Name = "MutualClosingScr";
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

				((System.ComponentModel.ISupportInitialize)closeButton).EndInit();
				((System.ComponentModel.ISupportInitialize)cancelButton).EndInit();
				panel1.ResumeLayout(false);
				panel1.PerformLayout();
				panel2.ResumeLayout(false);
				panel2.PerformLayout();
				ResumeLayout(false);
			}

			/// <summary>
			/// This replaces the placeholder texts set in createControl with translated ones. It
			/// must run after createControl, because it writes to those controls.
			/// </summary>
			private void createTexts()
			{
				this.Text = global::Charting.Localization2.Translate("screen.mutual.title");

				nameInstrumentLabel.Text = global::Charting.Localization2.Translate("screen.mutual.instrument");
				nameTotalLabel.Text = global::Charting.Localization2.Translate("screen.mutual.total");
				closeButton.Text = global::Charting.Localization2.Translate("screen.mutual.ok");
				cancelButton.Text = global::Charting.Localization2.Translate("screen.mutual.cancel");
				powerOfAttorneyLabel.Text = global::Charting.Localization2.Translate("screen.mutual.powerOfAttorney");
				receivedByLabel.Text = global::Charting.Localization2.Translate("screen.mutual.ReceivedBy");
				
				TooltipTypes.ToolTipR.Instance().SetToolTip(comboPowerOfAttorney, global::Charting.Localization2.Translate("screen.mutual.powerOfAttorney.Tooltip"), false, false);
				TooltipTypes.ToolTipR.Instance().SetToolTip(receivedByList, global::Charting.Localization2.Translate("screen.mutual.ReceivedBy.Tooltip"), false, false);

				// Pressing F1 on the form opens the help topic named "mutual".
				this.HelpRequested += MutualClosingScr_HelpRequested;
			}

			/// <summary>
			/// The dialog is hidden as soon as the request is sent. OnPositionsClosed later shows the
			/// result status and calls Close.
			/// </summary>
			private void closeButton_Click(object sender, System.EventArgs e)
			{
				// The request is built and sent from the combos' current values before the form
				// hides. The form is then kept alive until OnPositionsClosed runs.
				SubmitSelected();
				Hide();
			}

			private void cancelButton_Click(object sender, System.EventArgs e)
			{
			    // This only closes the dialog; nothing is sent for the positions.
			    Close();
            }

			private void MutualClosingScr_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
			{
				Bindings2.ComboBoxHelper.ShowHelp(Screens.MainForm.Instance, "mutual");
			}

			private QuickTable table;
			/// <summary>
			/// This is the signed net amount in lots or units, as chosen by the settings. Its sign
			/// drives both the side text and the total label's colour.
			/// </summary>
			private decimal total;
			private System.ComponentModel.IContainer components = null;

			private AdvancedButton closeButton;
			private AdvancedButton cancelButton;
			private AdvancedLabel nameInstrumentLabel;
			private AdvancedLabel instrumentLabel;
			private AdvancedLabel totalLabel;
			private AdvancedLabel nameTotalLabel;
			private AdvancedLabel powerOfAttorneyLabel;
			private AdvancedComboBox comboPowerOfAttorney;
			private AdvancedLabel receivedByLabel;
			private AdvancedComboBox receivedByList;
			private Panel panel1;
			private Panel panel2;
			private Panel tablePanel;
		}
}
