/*
 * Fills the positions grid and handles the requests to close positions from it. populate checks
 * the panel state and the user's access, then rebuilds the rows either inline or on a background
 * task. While it runs, lgv is set so that UpdateTotal skips its refresh. The close paths (grid
 * actions, menu handlers and group closes) lead either to closePosition or to SendClosePositions.
 * closePosition confirms each account and closes one row at a time or opens a dialog.
 * SendClosePositions gathers the requests into one batch on the first request. The handlers set
 * ljm before they call closePosition, which passes it along as the origin. CheckSlTpWarnings is a
 * separate static check that builds localized warnings for a new SL or TP price.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using __nd8aa1a29706ec8940577419e;
using ae;
using AccountsPanel;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Dispatch;
using HotKeys;
using Localization;
using NetTrader;
using OrderEntry;
using PanelEnums;
using Panels;
using QuickTables;
using LorbeVik.Cache.Instruments;

namespace AccountsUi
{
	[ControlName("PositionsPanel")]
	public partial class PositionsPanel : ApplicationPanel
	{

		/// <summary>
		/// Returns null when there is no last quote or no warning applies; otherwise each message
		/// is prefixed with a newline. When ts is true, no check runs at all.
		/// </summary>
		public static string CheckSlTpWarnings(Order pos, double newPrice, bool sl, bool ts, bool isOrder)
		{
			Quote1Message lastQuote = pos.__n8b559af4437151add79622bb().GetLastQuote(QuoteValid.LAST);
			if (lastQuote == null)
			{
				return null;
			}
			// The reference price is the bid spread when the call returns 10000 and the ask spread
			// otherwise. For orders it is replaced by the order's own price field.
			double num = ((pos.__n4b35ac66e29bc2c151444cfb() == 10000) ? lastQuote.BidSpread(pos.__nc09964f415e8477b2caad9a0(), pos.__n62d729e887ecb3c3c72bf706) : lastQuote.AskSpread(pos.__nc09964f415e8477b2caad9a0(), pos.__n62d729e887ecb3c3c72bf706));
			if (isOrder)
			{
				num = pos.__n28d3e54eac3a40a6eb5beca3;
			}
			string text = null;
			if (!ts)
			{
				if (sl)
				{
					// The direction of each check flips on whether this call returns 10001.
					// Example: with 10001, a reference of 1.2000 and an SL of 1.1990, newPrice <=
					// num holds and the slMore message is added. For any other value, an SL of
					// 1.2010 gives slLess instead.
					if (pos.__n4b35ac66e29bc2c151444cfb() == 10001)
					{
						if (newPrice <= num)
						{
							if (isOrder)
							{
								text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.slMoreOrder");
							}
							else
							{
								text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.slMoreAsk");
							}
						}
					}
					else if (newPrice >= num)
					{
						if (isOrder)
						{
							text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.slLessOrder");
						}
						else
						{
							text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.slLessBid");
						}
					}
				}
				else if (pos.__n4b35ac66e29bc2c151444cfb() == 10001)
				{
					if (newPrice >= num)
					{
						if (isOrder)
						{
							text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.tpLessOrder");
						}
						else
						{
							text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.tpLessMarket");
						}
					}
				}
				else if (newPrice <= num)
				{
					if (isOrder)
					{
						text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.tpMoreOrder");
					}
					else
					{
						text = text + "\n" + Localizer.__n8d65d341c7c2363f50df522e("panel.positions.checkSLTP.tpMoreMarket");
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Returns quietly when ahmt is null. It runs itself again on the UI thread through
		/// BeginInvoke when called from another thread, so the text is only handled on the grid's
		/// thread.
		/// </summary>
		private void ShowTradeResponse(string response)
		{
			if (ahmt == null)
			{
				return;
			}
			if (ahmt.InvokeRequired)
			{
				ahmt.BeginInvoke(new AccountChangedHandler(ShowTradeResponse), new object[]
				{
					response
				});
				return;
			}
			// Only this exact response text is suppressed. Any other text, including a differently
			// formatted accepted reply, is passed on to the utility call below.
			if (response == "<error code=\"29\">Accepted</error>")
			{
				return;
			}
			com.TalnoNor.Trading.util.Utils.__ne03c2ab87a14c7275a9fae04(response, "");
		}

		/// <summary>
		/// Nothing happens when the utility check returns true or when nothing is selected. Close
		/// access is queried only for the first selected item, even when more rows are selected.
		/// </summary>
		private void HandleCloseRowRequest(QuickTable2 table, TreeRow row)
		{
			if (com.TalnoNor.Trading.util.Utils.__na54de5d0249635545e1b463e())
			{
				return;
			}
			if (ahmt != null && ahmt.aptd != null && ahmt.aptd.Count > 0)
			{
				MenuState closeAccess = OrderService.__nb73d5026618f22a66f92e202(((PositionItem)ahmt.aptd[0]).Position, false, false, true, false);
				if (closeAccess.__n3a2c61c7a8b7b2facc7d2322)
				{
					ljm = com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelClose;
					closePosition();
					return;
				}
				// A FIFO refusal shows the reason-specific text from closeAccess. Every other
				// refusal shows the generic closing-disabled message.
				if (closeAccess.__n2cbe04b8bd48513bb9bae226 == com.TalnoNor.Trading.IsAllowedResponceReason.FIFO)
				{
					AdvancedMessageBox.ShowError(closeAccess.__n25d93437e74741c3ecc71095(), null);
					return;
				}
				AdvancedMessageBox.ShowError(Localizer.__n8d65d341c7c2363f50df522e("panel.positions.closingdisabled"), null);
			}
		}

		public void HandleGridAction(GridItem item, int index)
		{
			try
			{
				// Indexes 10, 11 and 50 open the SL/TP modify path. It needs at least one selected
				// position and either of two checks to pass. The fallback check looks only at two
				// related orders of the first selected position.
				if (index == 10 || index == 11 || index == 50)
				{
					List<IPosition> list = GetSelectedPositions();
					if (list.Count >= 1 && (OrderService.__n06e739eee783f61a4c4556e5(list.ToArray()).__n3a2c61c7a8b7b2facc7d2322 || OrderService.__n31b9f0c21f00d64f82370844(new Order[]
					{
						((Order)list[0]).__n36482e35f392709b98b3f805(),
						((Order)list[0]).__naf35d92c226e1f6decf26b25()
					}).__n3a2c61c7a8b7b2facc7d2322))
					{
						bool flag = false;
						bool flag2 = false;
						string text = string.Empty;
						// Index 10 maps to the SL flag with "SL", 50 to the SL flag with "SLL",
						// and 11 to the TP flag with "TP". At most one of the two flags is ever
						// set.
						if (index == 10)
						{
							flag = true;
							text = "SL";
						}
						else if (index == 50)
						{
							flag = true;
							text = "SLL";
						}
						else if (index == 11)
						{
							flag2 = true;
							text = "TP";
						}
						ModifySlTp(flag, flag2, false, false, 0, com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelClose, text, false, null);
					}
				}
				else if (index == 45)
				{
					ljm = com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelClose;
					// When the clicked item is the only selected entry, it is closed directly.
					// Otherwise sna and snb(gpf) run first, because closePosition works from
					// ahmt.aptd and not from item.
					if (ahmt.aptd.Count == 1 && ahmt.aptd[0] == item)
					{
						closePosition();
					}
					else
					{
						PositionItem positionItem = item as PositionItem;
						if (positionItem != null)
						{
							ahmt.sna();
							ahmt.snb(positionItem.gpf);
							closePosition();
						}
					}
				}
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973(ex);
			}
		}

		/// <summary>
		/// lgv is true while populate rebuilds rows, so totals and buttons are not refreshed
		/// halfway through a rebuild.
		/// </summary>
		public override void UpdateTotal()
		{
			if (lgv)
			{
				return;
			}
			// ljq is a one-shot flag. It is cleared before the symbol is linked out, so the link
			// fires once for each time it is set, and only when ljl is not null.
			if (ljq && ljl != null)
			{
				ljq = false;
				SymbolLinking_Out(ljl?.InstrumentDescription);
			}
			RefreshButtons();
			base.UpdateTotal();
		}

		/// <summary>
		/// Joins the two lists returned by the cache into one. Being virtual, it can be overridden
		/// to supply a different set.
		/// </summary>
		protected virtual List<IPosition> GetPositionList()
		{
			List<IPosition> list = ahry.FunctionAccess.__n769bb4e9e05346d497e66106().__ne96a14d701f91f2f9e5dbed0();
			list.AddRange(ahry.FunctionAccess.__n769bb4e9e05346d497e66106().__ne73ab85d55f624fb4385b01e());
			return list;
		}

		private void RebuildPositionRows()
		{
			// apsj stays true for the whole time rows are added and is reset before srw. The calls
			// srt, smz, srs and srw frame the row additions in this order.
			ahmt.srt();
			ahmt.apsj = true;
			ahmt.smz();
			List<IPosition> positionList = GetPositionList();
			foreach (IPosition item in positionList)
			{
				// A row is added only for positions that pass IsPositionVisible and whose Amount
				// is not exactly 0.0. Each added row then gets its note and its cells updated.
				if (IsPositionVisible(item) && ((Order)item).Amount != 0.0)
				{
					TreeRow treeRow = ahmt.snh(CreatePositionItem(ahry.FunctionAccess, item, ahry.__ne4c9b87fb64783130bfcac02()));
					ApplyPositionNote(treeRow, item);
					UpdateRowCells(treeRow);
				}
			}
			ahmt.srs(null);
			ahmt.apsj = false;
			ahmt.srw(null);
		}

		/// <summary>
		/// Wraps the rebuild in Task.Run so populate can await it when IsAsyncPopulate is set.
		/// </summary>
		private Task RebuildPositionRowsAsync()
		{
			return Task.Run(delegate
			{
				RebuildPositionRows();
			});
		}

		/// <summary>
		/// async void: exceptions are logged by the catch below, and the flag is reset in
		/// finally so totals resume even after a failure.
		/// </summary>
		public override async void populate()
		{
			// Returns unless the panel is Active and the user access check passes. Without
			// FUNCTION_SHOW_POSITIONS, the grid is cleared through smz instead of being rebuilt.
			if (ahlh != PanelState.Active)
			{
				return;
			}
			if (!AppContext2.AppContext.CurrentUser().FunctionAccess.__n3da1af5a18c5eb2093c4ca3f())
			{
				return;
			}
			if (!ahry.FunctionAccess.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_SHOW_POSITIONS", null))
			{
				ahmt.smz();
				return;
			}
			try
			{
				lgv = true;
				if (IsAsyncPopulate)
				{
					await RebuildPositionRowsAsync();
				}
				else
				{
					RebuildPositionRows();
				}
				// base.populate and RefreshButtons run only after the rebuild has finished, on
				// both the awaited path and the inline path.
				base.populate();
				RefreshButtons();
				return;
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973(ex);
				return;
			}
			finally
			{
				lgv = false;
			}
		}

		private bool IsPositionVisible(IPosition position)
		{
			// A position is hidden only when DisplayTrades is false and the position's own check
			// returns true.
			if (!DisplayTrades && ((Order)position).__n04b5eb1d38a0de8636e330a2())
			{
				return false;
			}
			return true;
		}

		private void ApplyPositionNote(TreeRow row, IPosition position)
		{
			// Applies only when DisplayTrades is on and the key string is not empty. When the
			// predicate is true, the row adopts children; otherwise it is attached under the
			// parent named by that string.
			if (DisplayTrades && !string.IsNullOrEmpty(((Order)position).__nae36e7b68a9df56a0db3a9b6()))
			{
				if (((Order)position).__n98ca28432e91c163de1e2e29())
				{
					row.AdoptChildren();
					return;
				}
				row.AttachToParent(((Order)position).__nae36e7b68a9df56a0db3a9b6());
			}
		}

		public virtual void closeAllPositions(object event_sender, EventArgs e)
		{
			// Opens the close dialog with no preselected positions, instruments or ids.
			ClosePositionsForm.ShowCloseDialog(false, null, null, null);
		}

		public void CloseSelectedPosition(object event_sender, EventArgs e)
		{
			// A null sender marks the call as direct and sets PositionsPanelCloseDirect. Any
			// sender sets PositionsPanelClosePos. closePosition then reads ljm as the origin.
			if (event_sender == null)
			{
				ljm = com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelCloseDirect;
			}
			else
			{
				ljm = com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelClosePos;
			}
			closePosition();
		}

		public void CloseSymbolPositions(object event_sender, EventArgs e)
		{
			ArrayList aptd = ahmt.aptd;
			// The dialog opens only when the first selected entry is a PositionItem. It gets the
			// comma-joined ids from GetInstrumentIdsText.
			if (aptd.Count > 0 && aptd[0] is PositionItem)
			{
				ClosePositionsForm.ShowCloseDialog(false, null, null, GetInstrumentIdsText());
			}
		}

		public void CloseInstrumentPositions(object event_sender, EventArgs e)
		{
			ArrayList aptd = ahmt.aptd;
			if (aptd.Count > 0 && aptd[0] is PositionItem)
			{
				// Same guard as above, but the dialog gets the selected instruments' descriptions
				// instead of ids.
				ClosePositionsForm.ShowCloseDialog(false, null, GetInstrumentDescriptions(), null);
			}
		}

		public void CloseGroupsFromMenu(object event_sender, EventArgs e)
		{
			try
			{
				if (!(event_sender is ToolStripMenuItem) || !(((ToolStripMenuItem)event_sender).Tag is string))
				{
					return;
				}
				if (ahmt.aptd != null)
				{
					Dictionary<int, List<Order>> dictionary = new Dictionary<int, List<Order>>();
					// The menu Tag holds comma-separated group ids. For example, "3,7,x" yields
					// keys 3 and 7, while "x" fails TryParse and is ignored. A repeated id
					// overwrites the same key.
					string[] array = ((string)((ToolStripMenuItem)event_sender).Tag).Split(new char[]
					{
						','
					});
					for (int i = 0; i < array.Length; i++)
					{
						int num = -1;
						if (int.TryParse(array[i], out num))
						{
							dictionary[num] = AppContext2.AppContext.CurrentUser().FunctionAccess.__n769bb4e9e05346d497e66106()
								.__n1514ad5e3826891aa0fe37b9((long)num, true);
						}
					}
					if (dictionary.Count > 0)
					{
						using (Dictionary<int, List<Order>>.KeyCollection.Enumerator enumerator = dictionary.Keys.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								int key = enumerator.Current;
								List<Order> list = dictionary[key];
								// When this flag is set, the group's IPosition entries go through
								// amu.vkj, and a non-empty result is closed on the thread pool.
								// Otherwise the group is sent at once on the calling thread.
								if (com.TalnoNor.Trading.util.Utils.__nc0c903407eb21b930ef51523)
								{
									if (list != null && list.Count > 0)
									{
										List<IPosition> list2 = new List<IPosition>();
										for (int j = 0; j < list.Count; j++)
										{
											if (list[j] is IPosition)
											{
												list2.Add((IPosition)list[j]);
											}
										}
										List<amw> list3 = amu.vkj(list2);
										if (list3 != null && list3.Count > 0)
										{
											ThreadPoolHelper.__n19e8843cf4bd126d51be3a15(new WaitCallback(CloseDeferredPositions), list3);
										}
									}
								}
								else
								{
									SendClosePositions(list, null, com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelClosePos);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973(ex);
			}
		}

		/// <summary>
		/// Keeps only amw entries whose vle is true and pairs each vld with its vlf.
		/// SendClosePositions therefore closes vlf instead of the full Amount.
		/// </summary>
		public static void CloseDeferredPositions(object obj)
		{
			List<amw> list = obj as List<amw>;
			if (list == null)
			{
				return;
			}
			List<Order> list2 = new List<Order>();
			List<double> list3 = new List<double>();
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].vle)
				{
					list2.Add((Order)list[i].vld);
					list3.Add(list[i].vlf);
				}
			}
			SendClosePositions(list2, list3, com.TalnoNor.Trading.util.PlacedFrom.PositionsPanelClosePos);
		}

		/// <summary>
		/// Does nothing for a null mdc or an empty group. Otherwise it queues CloseGroupCallback
		/// with the list and placedFrom packed as a two-element object array.
		/// </summary>
		public static void CloseGroup(DataCache2 mdc, long groupId, com.TalnoNor.Trading.util.PlacedFrom placedFrom = com.TalnoNor.Trading.util.PlacedFrom.NONE)
		{
			try
			{
				if (mdc != null)
				{
					List<Order> list = mdc.__n769bb4e9e05346d497e66106().__n1514ad5e3826891aa0fe37b9(groupId, true);
					if (list.Count > 0)
					{
						ThreadPoolHelper.__n19e8843cf4bd126d51be3a15(new WaitCallback(CloseGroupCallback), new object[]
						{
							list,
							placedFrom
						});
					}
				}
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973(ex);
			}
		}

		public static void CloseGroupCallback(object obj)
		{
			// obj must be an object array, or the cast throws. placedFrom falls back to NONE
			// unless the array has exactly two elements and the second one is a PlacedFrom.
			object[] array = (object[])obj;
			if (array.Length == 0)
			{
				return;
			}
			com.TalnoNor.Trading.util.PlacedFrom placedFrom = (array.Length == 2 && array[1] is com.TalnoNor.Trading.util.PlacedFrom) ? ((com.TalnoNor.Trading.util.PlacedFrom)array[1]) : com.TalnoNor.Trading.util.PlacedFrom.NONE;
			List<Order> list = array[0] as List<Order>;
			if (list != null)
			{
				SendClosePositions(list, null, placedFrom);
			}
		}

		/// <summary>
		/// amounts runs in parallel with positions; a missing index falls back to the full Amount.
		/// Example: positions A, B and C with amounts [0.5] close 0.5 of A and all of B and C. Zero
		/// amounts create no request.
		/// </summary>
		private static void SendClosePositions(List<Order> positions, List<double> amounts, com.TalnoNor.Trading.util.PlacedFrom placedFrom = com.TalnoNor.Trading.util.PlacedFrom.NONE)
		{
			try
			{
				if (positions != null)
				{
					bool flag = true;
					ClosePositionsRequest firstRequest = null;
					List<ClosePositionsRequest> list = new List<ClosePositionsRequest>();
					for (int i = 0; i < positions.Count; i++)
					{
						IPosition position = (IPosition)positions[i];
						double num = (amounts != null && i < amounts.Count) ? amounts[i] : ((Order)position).Amount;
						if (num != 0.0)
						{
							ClosePositionsRequest request = BuildCloseOrder(position, num);
							((IClosePositionsRequest)request).__n42a7716331ca3d5e000a0adf(placedFrom);
							if (firstRequest == null)
							{
								firstRequest = request;
							}
							list.Add(request);
						}
					}
					if (firstRequest == null)
					{
						return;
					}
					// Only the first request is submitted, and it carries the whole list. If no
					// request was built, the method has already returned without sending anything.
					firstRequest.__n1ef8bbec37e52271c58a86cf = list;
					if (positions.Count > 0)
					{
						// The request is sent through the first position's data cache. Success
						// requires the returned text to contain "accepted" in lowercase, since
						// IndexOf here is case-sensitive.
						string text = ((DataCacheBusinessObject)(IPosition)positions[0]).DataCache.__nb9f1739d5499ff231174f641().__n962eacbe18b76210204e20b0(firstRequest, new ResultCallback(OrderTypeChecker.wpk)).ToString();
						if (text == null || text.IndexOf("accepted") == -1)
						{
							flag = false;
						}
					}
					if (com.TalnoNor.Trading.util.Utils.__n7af74201a11897305f87c2c3 && flag)
					{
						AdvancedMessageBox.ShowError(Localizer.__n8d65d341c7c2363f50df522e("Positions was closed successfully"), null);
					}
				}
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973(ex);
			}
		}

		internal virtual void closePosition()
		{
			// Close access is checked for all selected positions before any confirmation is shown.
			if (!OrderService.__n16c5a1c72cdf349f07e80227(GetSelectedPositions().ToArray(), true).__n3a2c61c7a8b7b2facc7d2322)
			{
				AdvancedMessageBox.ShowError(Localizer.__n8d65d341c7c2363f50df522e("panel.positions.closingdisabled"), null);
				return;
			}
			ArrayList aptd = ahmt.aptd;
			if (aptd.Count == 1)
			{
				IEnumerator enumerator = aptd.GetEnumerator();
				if (enumerator.MoveNext())
				{
					PositionItem positionItem = (PositionItem)enumerator.Current;
					if (DialogService.ftm(positionItem.GetCurrentAccount()) == DialogResult.Yes)
					{
						// With a confirmed single row, a close dialog is shown when the utility
						// flag is set, wpj returns true, or the instrument check returns true.
						// Otherwise the position is closed directly with ljm.
						if (com.TalnoNor.Trading.util.Utils.__nc0c903407eb21b930ef51523 || OrderTypeChecker.wpj(positionItem.Position) || com.TalnoNor.Trading.util.Utils.__n57de1235e4f9143961916e4d(((Order)positionItem.Position).__n62d729e887ecb3c3c72bf706, ((Order)positionItem.Position).__nc09964f415e8477b2caad9a0()))
						{
							ShowClosePositionDialog(positionItem.Position, ljm, this, true, false, null);
							return;
						}
						ClosePosition(positionItem.Position, ljm);
					}
					return;
				}
			}
			// With several rows selected, nothing is closed when this FIFO function check returns
			// true.
			if (ahry.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_FIFO_POSITIONS"))
			{
				return;
			}
			List<Order> list = new List<Order>();
			Hashtable hashtable = new Hashtable();
			for (int i = 0; i < aptd.Count; i++)
			{
				if (aptd[i] is PositionItem && ((PositionItem)aptd[i]).Position.__n080a1ebbc626cfa7feb15c50())
				{
					Account currentAccount = ((PositionItem)aptd[i]).GetCurrentAccount();
					if (!(currentAccount is null))
					{
						string userLogin = currentAccount.UserLogin;
						DialogResult dialogResult = DialogResult.Yes;
						// Confirmation is asked once for each UserLogin and the answer is cached.
						// Example: three rows from two logins produce two prompts, and a No drops
						// every row of that login.
						if (!hashtable.ContainsKey(userLogin))
						{
							dialogResult = DialogService.ftm(currentAccount);
							hashtable[userLogin] = dialogResult;
						}
						else
						{
							dialogResult = (DialogResult)hashtable[userLogin];
						}
						if (dialogResult == DialogResult.Yes)
						{
							list.Add((Order)((PositionItem)aptd[i]).Position);
						}
					}
				}
			}
			if (list.Count > 0)
			{
				// The dialog-or-direct choice is made from the first collected position only and
				// then applies to the whole list.
				if (com.TalnoNor.Trading.util.Utils.__nc0c903407eb21b930ef51523 || OrderTypeChecker.wpj(list[0] as IPosition) || com.TalnoNor.Trading.util.Utils.__n57de1235e4f9143961916e4d(list[0].__n62d729e887ecb3c3c72bf706, list[0].__nc09964f415e8477b2caad9a0()))
				{
					ClosePositionsForm.ShowCloseDialog(false, list, null, null);
					return;
				}
				for (int i = 0; i < list.Count; i++)
				{
					ClosePosition((IPosition)list[i], ljm);
				}
			}
		}

		/// <summary>
		/// Collects instruments from the selected PositionItems. The loop breaks once the list
		/// holds more than 10 entries, so it returns at most 11. A null instrument becomes a null
		/// description.
		/// </summary>
		private List<InstrumentDescription> GetInstrumentDescriptions()
		{
			ArrayList aptd = ahmt.aptd;
			if (aptd.Count >= 1)
			{
				List<Instrument2> list = new List<Instrument2>();
				for (int i = 0; i < aptd.Count; i++)
				{
					if (aptd[i] is PositionItem)
					{
						if (!list.Contains(((Order)((PositionItem)aptd[i]).Position).__n62d729e887ecb3c3c72bf706))
						{
							Instrument2 instrument = ((Order)((PositionItem)aptd[i]).Position).__n8b559af4437151add79622bb();
							list.Add(instrument);
						}
						if (list.Count > 10)
						{
							break;
						}
					}
				}
				return list.Select((Instrument2 x) => (x != null) ? x.InstrumentDescription : null).ToList<InstrumentDescription>();
			}
			return new List<InstrumentDescription>();
		}

		/// <summary>
		/// Collects distinct id strings with the same cap of 11 and joins them with commas,
		/// trimming the trailing one. For example, ids 5, 9 and 5 give "5,9". An empty selection
		/// gives "".
		/// </summary>
		private string GetInstrumentIdsText()
		{
			ArrayList aptd = ahmt.aptd;
			if (aptd.Count >= 1)
			{
				string text = "";
				List<string> list = new List<string>();
				for (int i = 0; i < aptd.Count; i++)
				{
					if (aptd[i] is PositionItem)
					{
						if (!list.Contains(((Order)((PositionItem)aptd[i]).Position).__nc09964f415e8477b2caad9a0().ToString()))
						{
							list.Add(((Order)((PositionItem)aptd[i]).Position).__nc09964f415e8477b2caad9a0().ToString());
						}
						if (list.Count > 10)
						{
							break;
						}
					}
				}
				for (int i = 0; i < list.Count; i++)
				{
					text = text + list[i] + ",";
				}
				return text.TrimEnd(new char[]
				{
					','
				});
			}
			return "";
		}

		/// <summary>
		/// Entries in ahmt.aptd that are not PositionItem are skipped, so the result can be shorter
		/// than the selection.
		/// </summary>
		public List<IPosition> GetSelectedPositions()
		{
			return (from posItem in ahmt.aptd.OfType<PositionItem>()
			select posItem.Position).ToList<IPosition>();
		}

		/// <summary>
		/// Walks ahmt.apsh and keeps the positions whose PositionItem has goy set and whose gpf has
		/// tfp set.
		/// </summary>
		private List<IPosition> GetPendingPositions()
		{
			List<IPosition> list = new List<IPosition>();
			for (int i = 0; i < ahmt.apsh.Count; i++)
			{
				PositionItem positionItem = ahmt.apsh[i].tfy as PositionItem;
				if (positionItem != null && positionItem.goy && positionItem.gpf.tfp)
				{
					list.Add(positionItem.Position);
				}
			}
			return list;
		}
	}
}
