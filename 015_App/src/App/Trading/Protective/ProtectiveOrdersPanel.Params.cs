namespace App.Trading.Protective
{
    public partial class ProtectiveOrdersPanel
    {
        // The risk calculator's common parameters at the right of the order fields (it shares the SL/TP
        // control's calculator).
        private ProtectiveSlTpCommonParamsControl commonParamsControl;
    }
}
