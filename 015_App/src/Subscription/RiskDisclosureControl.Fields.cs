using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Subscription
{
    /// <summary>The risk-disclosure step's controls (made in InitializeComponent) and its id.</summary>
    partial class RiskDisclosureControl
    {
        private IContainer components;
        private string guid;
        private AdvancedLabel lblTitle;
        private AdvancedTextBox tbDisclosureText;
        private AdvancedCheckBox cbAgreeFlag;
    }
}
