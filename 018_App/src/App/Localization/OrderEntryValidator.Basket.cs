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

        public void SetIsBasketOrder(bool value) => isBasketOrder = value;
        public void SetSlTpSettings(object value) => slTpSettings = value;
        public void SetDisclosedQuantity(double value) => disclosedQuantity = value;
        public void SetCash(double? value) => cash = value;

        public string Validate(bool onlyAdvanced, global::Trading.Orders.OrderTemplate ocoParams, ArrayList advancedParameters, object context)
        {
            return GetValidationErrors(onlyAdvanced, ocoParams, advancedParameters);
        }
    }
}
