using System.Drawing;
using System.Windows.Forms;
using System;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of ModifyProductTypeControl that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class ModifyProductTypeControl
	{
		private AccountLookup.EnabilityControl modifyQuantityEnabilityControl;
		private AdvancedControls.NumericControl modifyQuantityNumericControl;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox targetProductTypeCombobox;
		private OrderTypes.Position2 riskPosition;
		private Controls2.ColoredPanel additionalInfoPanel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel additionalInfoLabel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox additionalInfoPictureBox;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel targetProductTypeLabel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel modifyQuantityLabel;
		private System.ComponentModel.IContainer components;
		// The quantity errors' texts, localized by Localize().
		private string qtyLessMinValueText;
		private string qtyMoreTodayTradedText;
		private string qtyNoAvailableText;
	}
}
