using System.Collections;
using com.TalnoNor.Trading.cache;

namespace App.Localization
{
    /// <summary>
    /// The basket row's names for the validator: setters over the order's fields, and Validate (=
    /// GetValidationErrors: "" when the order is valid). The basket marks itself, its disclosed quantity
    /// and its cash amount, and hands its SL/TP settings; the checks here read none of these (they check
    /// the order's fields as the order entry sets them), so they are kept only.
    /// </summary>
    internal partial class OrderEntryValidator
    {
        private bool isBasketOrder;
        private object slTpSettings;
        private double disclosedQuantity;
        private double? cash;

        public void SetInstrument(IInstrument value) => Instrument = value;
        public void SetAccount(Account value) => Account = value;
        public void SetOperation(int value) => Operation = value;
        public void SetOrderType(int value) => OrderType = value;
        public void SetProductType(ProductType value) => ProductType = value;
        public void SetQuantity(double value) => Quantity = value;
        public void SetPrice(double value) => Price = value;
        public void SetStopPrice(double value) => StopPrice = value;
        public void SetIsModification(bool value) => IsModifyOrder = value;
        public void SetIsBasketOrder(bool value) => isBasketOrder = value;
        public void SetSlTpSettings(object value) => slTpSettings = value;
        public void SetDisclosedQuantity(double value) => disclosedQuantity = value;
        public void SetCash(double? value) => cash = value;

        public string Validate(bool onlyAdvanced, ConditionSet ocoParams, ArrayList advancedParameters, object context)
        {
            return GetValidationErrors(onlyAdvanced, ocoParams, advancedParameters);
        }
    }
}
