using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// The message colours of the close-account notices (info, approved, cancelled, rejected), which no theme
/// sets: until a theme sets one, the first three are the deal ticket's message colour and the rejected one
/// is the status bar's rejected deal-ticket colour.
/// </summary>
public partial class ThemeColors
{
    private Color? _closeAccountDealTicket_MessageColor_Info;
    public Color CloseAccountDealTicket_MessageColor_Info { get => _closeAccountDealTicket_MessageColor_Info ?? DealTicket_MessageColor; set => _closeAccountDealTicket_MessageColor_Info = value; }

    private Color? _closeAccountDealTicket_MessageColor_Approve;
    public Color CloseAccountDealTicket_MessageColor_Approve { get => _closeAccountDealTicket_MessageColor_Approve ?? DealTicket_MessageColor; set => _closeAccountDealTicket_MessageColor_Approve = value; }

    private Color? _closeAccountDealTicket_MessageColor_Cancelled;
    public Color CloseAccountDealTicket_MessageColor_Cancelled { get => _closeAccountDealTicket_MessageColor_Cancelled ?? DealTicket_MessageColor; set => _closeAccountDealTicket_MessageColor_Cancelled = value; }

    private Color? _closeAccountDealTicket_MessageColor_Rejected;
    public Color CloseAccountDealTicket_MessageColor_Rejected { get => _closeAccountDealTicket_MessageColor_Rejected ?? StatusBar_DealTicket_RejectTitleColor; set => _closeAccountDealTicket_MessageColor_Rejected = value; }
}
