using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// The fields of ModifyOrderPanel: the order or position being modified, the rows of the panel,
	/// the controls jbInit creates and the modify permissions.
	/// </summary>
	public partial class ModifyOrderPanel
	{
		/// <summary>
		/// The rows of the modify panel, top to bottom; rowTops holds the top of each row shown.
		/// </summary>
		protected enum OrderPanelRow
		{
			Instrument,
			Route,
			Account,
			Operation,
			OrderNumber,
			OrderType,
			ProductType,
			Leverage,
			Created,
			MarketPrice,
			Price,
			StopPrice,
			Quantity,
			Amount,
			DisclosedQuantity,
			Duration,
			Validity,
			ExpirationDate,
			BindTo,
			PowerOfAttorney,
			SL,
			Comment
		}

		protected OrderTypes.PositionBase orderPosition;
		protected CancelRequest cancelRequest;
		protected bool isPosition;
		protected bool isByGroup;
		protected bool isBlocked;
		protected bool quoteChanged;
		protected bool isSlAllowed;
		protected bool isTpAllowed;
		protected bool isSltpEditable;
		protected bool allowModifyOrderType;
		protected bool allowModifyAmount;
		protected bool allowModifyPrice;
		protected bool allowModifyTif;
		protected double orderQuantity;
		protected double visibleQuantity;

		protected GroupPanel mainGroupBox;
		protected GroupPanel powerOfAttorneyPanel;
		protected ModifyProductTypeControl modifyProductTypeControl;
		protected AdvancedLabel marketPriceValue;
		protected AdvancedLabel marketPriceText;
		protected AdvancedLabel routeNameLabelLbl;
		protected AdvancedLabel routeNameLabel;
		protected AdvancedLabel orderNumberValue;
		protected AdvancedLabel orderNumberLabel;
		protected AdvancedLabel orderTypeLabelLbl;
		protected AdvancedLabel leverageLabelLbl;
		protected AdvancedLabel leverageLabel;
		protected AdvancedLabel productTypeLabel;
		protected AdvancedLabel productTypeLabelLbl = new AdvancedLabel();
		protected AdvancedLabel instrumentLabelLbl = new AdvancedLabel();
		protected AdvancedLabel orderAmountValue;
		protected AdvancedLabel orderAmountLbl = new AdvancedLabel();
		protected AdvancedLabel displayQuantityTitle = new AdvancedLabel();
		protected AdvancedCheckBox checkBoxDisplayQuantity = new AdvancedCheckBox();
		protected AdvancedLabel powerOfAttorneyLbl = new AdvancedLabel();
		protected AdvancedComboBox powerOfAttorney = new AdvancedComboBox();
	}
}
