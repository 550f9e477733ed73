using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of ModifyOrderForm that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class ModifyOrderForm
	{
		private CacheFilter cancelRequestObject;
		private bool counterpartyIsAllowed;
		private DateTime expireTime;
		private Dictionary<FieldId, int> fieldPositions;
		private SemaphoreSlim modifySemaphore;
		private AdvancedLabel instrumentValue;
		private AdvancedLabel orderNumberValue;
		private AdvancedLabel routeValue;
		private AdvancedLabel productTypeValue;
		private AdvancedLabel operationValue;
		private int orderAmount;
		private int remainingAmount;
		private AdvancedLabel amountValue;
		private AdvancedLabel marketPriceValue;
		private Label durationLabel = new Label();
		private AdvancedLabel orderNumberLabel;
		private AdvancedLabel routeLabel;
		private AdvancedLabel operationLabel;
		private Label disclosedQuantityLabel = new Label();
		private AdvancedPanel mainGroupBox;
		private AdvancedPanel receivedByPanel;
		private AdvancedLabel marketPriceLabel;
	}
}
