using App.Alerts;

namespace com.TalnoNor.Trading.cache.Comissions
{
    /// <summary>
    /// The transfer and withdrawal fees of the plan, as the plan message carries them (the decoder fills them
    /// into its generic fields: the two kinds into minimum/maximum, the transfer's percent, fixed, minimum and
    /// maximum fee and currency into rate, minAmount, discount, tax and priority, the withdrawal's into
    /// fixedFee, maxAmount, surcharge, threshold and period). A maximum fee of 0 means no cap.
    /// </summary>
    public partial class CommissionPlan
    {
        public TransferCommisionType TransferCommisionType;
        public double TransferPercentage;
        public double TransferFixedFee;
        public double TransferMinFee;
        public double TransferMaxFee;
        public int TransferCurrencyId;

        public WithdrawalCommisionType WithdrawalCommisionType;
        public double WithdrawalPercentage;
        public double WithdrawalFixedFee;
        public double WithdrawalMinFee;
        public double WithdrawalMaxFee;
        public int WithdrawalCurrencyId;

        private void InitTransferFees(CommissionPlanMessage message)
        {
            TransferCommisionType = (TransferCommisionType)(byte)message.minimum;
            TransferPercentage = message.rate;
            TransferFixedFee = message.minAmount;
            TransferMinFee = message.discount;
            TransferMaxFee = message.tax;
            TransferCurrencyId = message.priority;

            WithdrawalCommisionType = (WithdrawalCommisionType)(byte)message.maximum;
            WithdrawalPercentage = message.fixedFee;
            WithdrawalFixedFee = message.maxAmount;
            WithdrawalMinFee = message.surcharge;
            WithdrawalMaxFee = message.threshold;
            WithdrawalCurrencyId = message.period;
        }
    }
}
