using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of QuantityControl that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class QuantityControl
	{
		private PositionSizeCalculator amountNumeric;
		private decimal? storedLots;
		private decimal? storedQuantity;
		private Controls2.QuantityComboBox quantityTypeCombo;
		private int updateCounter;
		private QuantityEnums.QuantityMode quantityMode;
		private double rawQuantity;
		private IInstrument selectedInstrument;
		private com.TalnoNor.Trading.cache.Account selectedAccount;
		private AdvancedLabel amountLabel;
		private AdvancedLabel estQuantityLabel;
		private com.TalnoNor.Trading.cache.AssetBalance assetBalance;
		private System.ComponentModel.IContainer components;
		private bool isLotsMode;
		private com.TalnoNor.Trading.cache.ProductType? productKind;
		private string estQtyTextFormat;
		private string calculatingText;
		// Shared by every quantity control: the unit the quantity is entered in (see ResetDefaultQuantityType).
		private static QuantityEnums.DefaultQuantityType defaultQuantityType;
	}
}
