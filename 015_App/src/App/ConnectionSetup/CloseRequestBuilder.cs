/*
 * Modal dialog that spreads one total close quantity over several positions and returns a close
 * request for each row with a nonzero quantity. The constructor builds a grid and checks whether
 * all positions share one balance asset. It then sets rows and quantity limits from the first
 * position's instrument, and runs Recalculate to split the top quantity field across the selected
 * rows. Checkbox or quantity edits update the row and the OK button, and the Recalculate button
 * splits the total again. ShowCloseDialog waits on ShowDialog and returns what OK collected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using App.Grid;
using BrokerModels;
using GridCellEditors;
using PositionRecord = OrderTypes.PositionBase;

namespace App.ConnectionSetup
{
	using GridRow = QuickTableControls.TableRow;
	using QuickTable = QuickTableControls.QuickTable;
	public partial class CloseRequestBuilder:com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm
	{
		/// <summary>
		/// Set only in ButOK_Click, so it stays null when the dialog closes any other way.
		/// </summary>
		private List< CloseRequest > closeRequests;
		/// <summary>
		/// Smallest allowed close quantity in display units, set in FillPositions and used both as
		/// the cell editors' floor and in Recalculate.
		/// </summary>
		private decimal minimumQuantity;
		private System.ComponentModel.IContainer components;
		private Panel panelTop;
		private Panel panelCenter;
		private Panel panelBottom;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel qtyLabel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton recalculateButton;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton butOK;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton butCancel;
		/// <summary>
		/// positionsToClose must hold at least one position, because element 0 is read here and in
		/// FillPositions.
		/// </summary>
		private CloseRequestBuilder(List<CachedOrder>positionsToClose)
		{
			InitializeComponent();
			this.MinimumSize=new System.Drawing.Size(445, 365);
			positionsGrid=new QuickTable();
			positionsGrid.Dock=System.Windows.Forms.DockStyle.Fill;
			bool flag1=true;
			// Asset name of the first position's balance; each position is compared with it, and
			// the totals row shows it only if all match, otherwise the account currency.
			string asset=((PositionRecord)positionsToClose[0]).GetAccount().GetAssetBalanceCorrect(((PositionRecord)positionsToClose[0]).GetInstrument(), ((PositionRecord)positionsToClose[0]).GetMarketType() == 10000).Asset.Name;
			for(int i=0;i < positionsToClose.Count;i++)
			{
				if(flag1 && ((PositionRecord)positionsToClose[i]).GetAccount().GetAssetBalanceCorrect(((PositionRecord)positionsToClose[i]).GetInstrument(), ((PositionRecord)positionsToClose[i]).GetMarketType() == 10000).Asset.Name != asset)
				{
					flag1=false;
				}
			}
			positionsGrid.SetTotalsItem(new CloseRow
			{SameAsset=flag1, AssetName=flag1 ? asset : TerminalCore.ApplicationContext.TerminalContext().Connection.DCache.AccountCurrency}, null);
			positionsGrid.columns[0].HasCheckBox=true;
			positionsGrid.HeaderCheckChanged+=new QuickTable.HeaderCheckChangedHandler(OnHeaderCheckChanged);
			positionsGrid.FullRowSelect=true;
			positionsGrid.ShowGroupPanel=false;
			positionsGrid.AllowSorting=false;
			positionsGrid.AllowColumnReorder=false;
			positionsGrid.CellValueChanged+=new QuickTable.RowCheckChangedHandler(OnCellValueChanged);
			positionsGrid.EditOnClick=true;
			panelCenter.Controls.Add(positionsGrid);
			// FillPositions must run before Recalculate, which reads the row editors' maximums and
			// numQuantity's value and rounding step set there.
			FillPositions(positionsToClose);
			positionsGrid.AutoSizeColumns();
			UpdateState();
			Recalculate(null, null);
			ThemeChanged();
			ApplyTexts();
		}

		/// <summary>
		/// Any nonzero header state selects every CloseRow, zero clears them all, and UpdateState
		/// then refreshes the grid and OK button.
		/// </summary>
		private void OnHeaderCheckChanged(object sender, int columnIndex)
		{
			foreach(GridRow row in positionsGrid.Rows)
			{
				if(row.Item is CloseRow)
				{
					((CloseRow) row.Item).IsSelected=(int)positionsGrid.columns[0].HeaderCheckState != 0;
					((CloseRow) row.Item).Row.UpdateItem(row.Item);
				}
			}
			UpdateState();
		}

		public static List<CloseRequest> ShowCloseDialog(List<CachedOrder> positionsToClose)
		{
			CloseRequestBuilder sCloseMamPosForm=new CloseRequestBuilder(positionsToClose);
			sCloseMamPosForm.ShowDialog();
			return sCloseMamPosForm.closeRequests;
		}

		private void OnCellValueChanged(object sender, GridItem item, int index, object value, int comboIndex)
		{
			// Column 0 is the selection checkbox and column 2 the quantity editor; a quantity
			// below minimumQuantity is raised to it, e.g. 0.05 becomes 0.1 when the minimum is
			// 0.1, otherwise it is rounded to numQuantity's rounding step.
			if(index == 0)
			{
				((CloseRow) item).IsSelected=(bool) value;
			}
			else if(index == 2)
			{
				((CloseRow) item).CloseQuantity=(double) value >= (double)minimumQuantity ? Utils.RoundToStep((double) value, (double) numQuantity.GetRoundingStep()) : (double)minimumQuantity;
			}

			((CloseRow) item).Row.UpdateItem(item);
			UpdateState();
		}

		private void FillPositions(List<CachedOrder> positionsToClose)
		{
			positionsGrid.ClearItems();
			bool flag=true;
			double totalPositionQty=0000.0;
			string asset=((PositionRecord)positionsToClose[0]).GetAccount().GetAssetBalanceCorrect(((PositionRecord)positionsToClose[0]).GetInstrument(), ((PositionRecord)positionsToClose[0]).GetMarketType() == 10000).Asset.Name;
			for(int i=0;i < positionsToClose.Count;i++)
			{
				totalPositionQty+=((PositionRecord)positionsToClose[i]).GetQuantity();
				if(flag && ((PositionRecord)positionsToClose[i]).GetAccount().GetAssetBalanceCorrect(((PositionRecord)positionsToClose[i]).GetInstrument(), ((PositionRecord)positionsToClose[i]).GetMarketType() == 10000).Asset.Name != asset)
				{
					flag=false;
				}
			}
			// Lot-to-display multiplier: 1 when settings show lots, otherwise the first
			// instrument's lot size, so with lot size 100000 a 0.5-lot position shows as 50000.
			double nStep=TerminalCore.ApplicationContext.TerminalContext().GetSettings().QuantityInLots ? 1 : ((PositionRecord)positionsToClose[0]).GetInstrument().LotSize;
			totalPositionQty*=nStep;
			// Minimum in lots is the larger of lot step and the account's minimum lot; e.g. step
			// 0.01 and minimum lot 0.1 give 0.1, scaled by nStep below.
			decimal num1=Math.Max(((PositionRecord)positionsToClose[0]).GetInstrument().LotStep, (decimal) BrokerModels.LotRules.GetMinimumLot(((PositionRecord)positionsToClose[0]).GetInstrument(), ((PositionRecord)positionsToClose[0]).AccountNumber));
			decimal num2;
			numQuantity.SetMinimum(num2=num1*(decimal)nStep);
			minimumQuantity=num2;
			// Increment and rounding step are both one lot step in display units.
			numQuantity.SetIncrement(num2=((PositionRecord)positionsToClose[0]).GetInstrument().LotStep*(decimal)nStep);
			numQuantity.SetRoundingStep(num2);
			// The field's maximum is the combined quantity of all positions.
			numQuantity.SetMaximum((decimal) totalPositionQty);
			numQuantity.SetMinimum(minimumQuantity);
			// Decimal places come from the increment: 0.01 gives log10 -2, so 2 places; 1 or 100
			// give 0 after the floor at zero.
			numQuantity.SetDecimalPlaces(Math.Max(0, -(int) Math.Log10((double) numQuantity.GetIncrement())));
			foreach(CachedOrder pos in positionsToClose)
			{
				// Each row gets a checkbox editor in column 0 and a numeric editor in column 2
				// bounded by minimumQuantity and that position's own quantity in display units.
				GridRow item=positionsGrid.AddItem(new CloseRow(pos, flag, TerminalCore.ApplicationContext.TerminalContext().GetSettings()));
				item.Cells[0, true].ReadOnly=false;
				item.Cells[0, true].Editor=new CellEditorFactory();
				item.Cells[0, true].Editor.EditorKind=4;
				item.Cells[2, true].ReadOnly=false;
				item.Cells[2, true].Editor=new CellEditorFactory();
				item.Cells[2, true].Editor.EditorKind=1;
				item.Cells[2, true].Editor.MinimumValue=minimumQuantity;
				item.Cells[2, true].Editor.MaximumValue=(decimal)(((PositionRecord) pos).GetQuantity() * nStep);
				item.Cells[2, true].Editor.Increment=numQuantity.GetIncrement();
				item.Cells[2, true].Editor.DecimalPlaces=numQuantity.GetDecimalPlaces();
			}

			// The field starts at the full total, so the first Recalculate proposes closing
			// everything.
			com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.SetNumericValue(numQuantity.Numeric, totalPositionQty);
		}

		private void ApplyTexts()
		{
			this.Text=AppPaths.Localization.GetText("MamPartCloseScreen.Text");
			qtyLabel.Text=AppPaths.Localization.GetText("MamPartCloseScreen.Close");
			recalculateButton.Text=AppPaths.Localization.GetText("MamPartCloseScreen.Recalculate");
			butOK.Text=AppPaths.Localization.GetText("MamPartCloseScreen.butOK");
			butCancel.Text=AppPaths.Localization.GetText("MamPartCloseScreen.butCancel");
		}

		/// <summary>
		/// Rows with quantity 0 are deselected and left out; others yield a request with the
		/// quantity converted back to lots, e.g. 50000 / 100000 = 0.5, or 0 when unselected.
		/// </summary>
		private List<CloseRequest> CollectRequests()
		{
			List<CloseRequest> result=new List<CloseRequest>();
			foreach(GridRow row in positionsGrid.Rows)
			{
				if(row.Item is CloseRow && row.Item is CloseRow sCloseMamPosModel)
				{
					double multiplier=TerminalCore.ApplicationContext.TerminalContext().GetSettings().QuantityInLots ? 1 : ((PositionRecord)sCloseMamPosModel.Position).GetInstrument().LotSize;
					if(sCloseMamPosModel.CloseQuantity == 0.0)
					{
						sCloseMamPosModel.IsSelected=false;
					}
					else
					{
						result.Add(new CloseRequest(sCloseMamPosModel.Position, sCloseMamPosModel.IsSelected, sCloseMamPosModel.IsSelected ? sCloseMamPosModel.CloseQuantity / multiplier : 0.0));
					}
				}
			}
			return result;
		}

		private void UpdateState()
		{
			positionsGrid.RefreshRows();
			positionsGrid.UpdateLayout(false);
			positionsGrid.UpdateHeaderCheck(positionsGrid.columns[0]);
			// OK is enabled only while the header check, just refreshed from the column, is
			// nonzero.
			butOK.Enabled=(int)positionsGrid.columns[0].HeaderCheckState != 0;
		}

		/// <summary>
		/// Splits numQuantity's value over selected rows, weighting each by its editor maximum (its
		/// full display quantity).
		/// </summary>
		private void Recalculate(object sender, EventArgs e)
		{
			List<decimal> activeTradableMarginRequirements=new List<decimal>();
			decimal totalTradableMarginRequierments=0m;
			List<CloseRow> sortedPositionsAndModel=new List<CloseRow>();
			for(int i=0;i < positionsGrid.Rows.Count;i++)
			{
				CloseRow model=positionsGrid.Rows[i].Item as CloseRow;
				if(model.IsSelected)
				{
					totalTradableMarginRequierments+=positionsGrid.Rows[i].Cells[2, true].Editor.MaximumValue;
					sortedPositionsAndModel.Add(model);
				}
			}
			// Largest position first, ties broken by higher balance cross price, so the
			// allocator's output lines up with this order.
			sortedPositionsAndModel.Sort((CloseRow x, CloseRow y) =>
			{
				int num=((PositionRecord)y.Position).GetQuantity().CompareTo(((PositionRecord)x.Position).GetQuantity());
				if(num == 0)
				{
					num=y.Balance.BalanceCrossPrice.CompareTo(x.Balance.BalanceCrossPrice);
				}

				return num;
			});
			decimal totalActiveMarginRequirements=0m;
			// Starts at the largest decimal value so Math.Min finds the smallest selected
			// position.
			decimal num1=new decimal(-1, -1, -1, false, (byte)0);
			// Uses the first sorted row's lot size, or 1 when settings show lots or nothing is
			// selected.
			double numOfPositionsLotSize=TerminalCore.ApplicationContext.TerminalContext().GetSettings().QuantityInLots || sortedPositionsAndModel.Count == 0 ? 1 : ((PositionRecord)sortedPositionsAndModel[0].Position).GetInstrument().LotSize;
			for(int i=0;i < sortedPositionsAndModel.Count;i++)
			{
				var activeModel=sortedPositionsAndModel[i];
				activeTradableMarginRequirements.Add(activeModel.Row.Cells[2, true].Editor.MaximumValue);
				totalActiveMarginRequirements+=activeTradableMarginRequirements[i];
				num1=Math.Min(num1, (decimal)(((PositionRecord)activeModel.Position).GetQuantity() * numOfPositionsLotSize));
			}

			// The allocator gets the weights, their total, the target quantity, the minimum and
			// the rounding step, and returns one amount per sorted row.
			var num2=BrokerModels.QuantityAllocator.Allocate(activeTradableMarginRequirements, totalActiveMarginRequirements, numQuantity.GetValue(), minimumQuantity, numQuantity.GetRoundingStep());
			for(int i=0;i < sortedPositionsAndModel.Count;i++)
			{
				var activeModel=sortedPositionsAndModel[i];
				// Each amount is capped at that row's full quantity.
				activeModel.CloseQuantity=Math.Min((double) num2[i], (double) activeModel.Row.Cells[2, true].Editor.MaximumValue);
				activeModel.Row.UpdateItem(activeModel);
			}

			// New field minimum is ceiling(selected total / smallest selected) × minimumQuantity,
			// e.g. 30000 / 10000 × 1000 = 3000; with nothing selected the quotient is 0 and so is
			// the minimum.
			numQuantity.SetMinimum(Math.Ceiling(totalTradableMarginRequierments / num1) * minimumQuantity);
			positionsGrid.RefreshRows();
			positionsGrid.UpdateLayout(false);
		}

		/// <summary>
		/// Requests are collected before DialogResult is set, since setting it closes the modal
		/// dialog.
		/// </summary>
		private void ButOK_Click(object sender, EventArgs e)
		{
			closeRequests=CollectRequests();
			base.DialogResult=System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// Keeps Cancel 10 pixels from the right edge and OK 4 pixels to its left; the null check
		/// covers resizes that come before InitializeComponent creates the buttons.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if(butCancel!=null && butOK!=null)
			{
				butCancel.Location=new System.Drawing.Point(base.Width-butCancel.Width-10, 10);
				butOK.Location=new System.Drawing.Point(butCancel.Left-4-butOK.Width, 10);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Cancel's DialogResult closes the form without collecting requests, while OK's is None so
		/// ButOK_Click controls closing.
		/// </summary>
		private void InitializeComponent()
		{
			panelTop=new System.Windows.Forms.Panel();
			panelCenter=new System.Windows.Forms.Panel();
			panelBottom=new System.Windows.Forms.Panel();
			recalculateButton=new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			numQuantity=new Forms2.NumericWrapper();
			qtyLabel=new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			butOK=new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			butCancel=new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			panelTop.SuspendLayout();
			SuspendLayout();
			panelTop.Controls.Add(recalculateButton);
			panelTop.Controls.Add(numQuantity);
			panelTop.Controls.Add(qtyLabel);
			panelTop.Dock=System.Windows.Forms.DockStyle.Top;
			panelTop.Name="panelTop";
			panelTop.Size=new System.Drawing.Size(674, 30);
			recalculateButton.Location=new System.Drawing.Point(167, 2);
			recalculateButton.Name="RecalculateButton";
			recalculateButton.Size=new System.Drawing.Size(98, 25);
			recalculateButton.Style=com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			recalculateButton.Click+=Recalculate;
			numQuantity.SetStep(new decimal(new[]
			{
				1,
				0,
				0,
				0
			}));
			numQuantity.SetSelectAllOnFocus(true);
			numQuantity.SetInitialValue(new decimal(new[]
			{
				1,
				0,
				0,
				0
			}));
			numQuantity.Location=new System.Drawing.Point(62, 2);
			numQuantity.SetMaximum(new decimal(new[]
			{
				9999999,
				0,
				0,
				0
			}));
			numQuantity.Name="numQuantity";
			numQuantity.Size=new System.Drawing.Size(98, 25);
			qtyLabel.AutoSize=true;
			qtyLabel.Location=new System.Drawing.Point(3, 4);
			qtyLabel.Name="qtyLabel";
			qtyLabel.ShowToolTip=false;
			qtyLabel.Size=new System.Drawing.Size(36, 14);
			qtyLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			qtyLabel.TextAlignment=System.Drawing.StringAlignment.Near;
			qtyLabel.TextLineAlignment=System.Drawing.StringAlignment.Center;
			panelCenter.Name="panelCenter";
			panelCenter.Padding=new System.Windows.Forms.Padding(5, 0, 5, 0);
			panelCenter.Dock=System.Windows.Forms.DockStyle.Fill;
			panelBottom.Controls.Add(butOK);
			panelBottom.Controls.Add(butCancel);
			panelBottom.Name="panelBottom";
			panelBottom.Dock=System.Windows.Forms.DockStyle.Bottom;
			panelBottom.Height=45;
			butOK.AccessibleRole=System.Windows.Forms.AccessibleRole.PushButton;
			butOK.DialogResult=System.Windows.Forms.DialogResult.None;
			butOK.Name="butOK";
			butOK.Size=new System.Drawing.Size(98, 25);
			butOK.Style=com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
			butOK.Click+=ButOK_Click;
			butCancel.AccessibleRole=System.Windows.Forms.AccessibleRole.PushButton;
			butCancel.DialogResult=System.Windows.Forms.DialogResult.Cancel;
			butCancel.Name="butCancel";
			butCancel.Size=new System.Drawing.Size(98, 25);
			butCancel.Style=com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.CancelButton;
			ClientSize=new System.Drawing.Size(674, 365);
			Controls.Add(panelCenter);
			Controls.Add(panelTop);
			Controls.Add(panelBottom);
			MaximizeBox=false;
			MinimizeBox=false;
			Name="MamPartCloseScreen";
			StartPosition=System.Windows.Forms.FormStartPosition.CenterScreen;
			panelTop.ResumeLayout(false);
			panelTop.PerformLayout();
			ResumeLayout(false);
		}
	}
}
