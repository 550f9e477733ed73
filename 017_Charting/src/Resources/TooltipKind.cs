namespace Resources
{
    /// <summary>
    /// The popup's name for the notice kinds it draws in its own way: the same values as
    /// TooltipType, so a notice's TooltipType can be switched on with these.
    /// </summary>
    public static class TooltipKind
    {
        public const TooltipType Default = TooltipType.Default;
        public const TooltipType Simple = TooltipType.Simple;
        public const TooltipType TableField = TooltipType.TableField;
        public const TooltipType AlertNotification = TooltipType.AlertNotification;
        public const TooltipType AlertNotification_HelpMe = TooltipType.AlertNotification_HelpMe;
        public const TooltipType AlertNotification_Close_Message = TooltipType.AlertNotification_Close_Message;
        public const TooltipType AlertNotification_Close_Message_ClickAccept = TooltipType.AlertNotification_Close_Message_ClickAccept;
        public const TooltipType CloseAccountDealTicket_Info = TooltipType.CloseAccountDealTicket_Info;
        public const TooltipType CloseAccountDealTicket_Approve = TooltipType.CloseAccountDealTicket_Approve;
        public const TooltipType CloseAccountDealTicket_Reject = TooltipType.CloseAccountDealTicket_Reject;
        public const TooltipType CloseAccountDealTicket_Reveal = TooltipType.CloseAccountDealTicket_Reveal;
    }
}
