using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountLookup;
using AppSettings;
using Calendar;
using Localization;
using NewOrderAdapter;
using OrderEntry2;
using OrderTracking;
using Panels;

namespace OrderEntry
{
    partial class SltpPanel
    {
        private bool showRisk;
        private bool trailingStopVisible;
        private bool quoteChanged;
        private decimal offsetPrice;
        private double breakevenPrice;
        private int side;
        private bool viewRelativeSlTp;
        private bool allowBreakeven;
        private int orderType;
        private decimal basePrice;
        private ProductType productType;
        private ArrayList extraLevels;
        private Instrument2 instrument;
        private Account account;
        private SpreadNumericBox slNumeric;
        private ActivatingPanel slEnabilityControl;
        private AdvancedNumeric tpNumeric;
        private ActivatingPanel tpEnabilityControl;
        private AdvancedLabel breakevenCurrentPrice;
        private AdvancedButton breakevenButton;
        private NumericInput slLimitNumeric;
        private NumericInput tpNumericInput;
        private AdvancedLabel breakevenLabel;
        private AdvancedLabel slPriceRiskPriceLabel;
        private AdvancedLabel slPriceRiskRiskLabel;
        private AdvancedLabel tpPriceRiskPriceLabel;
        private AdvancedLabel tpPriceRiskRiskLabel;
        private AdvancedLabel slPriceRiskLabel;
        private AdvancedLabel tpPriceRiskLabel;
        private AdvancedLabel slLabel;
        private AdvancedLabel slLimitLabel;
        private AdvancedLabel tpLabel;
        private decimal slValue;
        private decimal tpValue;
        private decimal slLimitValue;
        private decimal slPrice;
        private decimal tpPrice;
        private decimal slLimitPrice;
        private decimal slMinimum;
        private decimal slMaximum;
        private decimal tpMinimum;
        private decimal tpMaximum;
        private double? slRiskOffset;
        private double? tpRiskOffset;
        private decimal quantity;
        private Order sourceOrder;
        private bool isExistingOrder;
        private AssetBalance assetBalance;
        private Action valuesChanged;
        private Action layoutChanged;
        private System.ComponentModel.IContainer components;
    }
}
