namespace Resources
{
    /// <summary>
    /// The kinds of notice the main window shows in its notice popup: a report message's kind
    /// (information, warning, error), the small "toastr" notices, and the table, alert and
    /// account-closing deal tickets, which the popup draws with their own buttons.
    /// </summary>
    public enum TooltipType
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        Default,
        Simple,
        ToastrControl,
        ToastrOrderSelected,
        ToastrOrderSelectedOrange,
        ToastrErrors,
        TableField,
        AlertNotification,
        AlertNotification_HelpMe,
        AlertNotification_Close_Message,
        AlertNotification_Close_Message_ClickAccept,
        CloseAccountDealTicket_Info,
        CloseAccountDealTicket_Approve,
        CloseAccountDealTicket_Reject,
        CloseAccountDealTicket_Reveal,
        OrderReject,
        SendOrder,
        Fix,
        PromoteInteractiveResize,
        Info = Information
    }
}
