using System.Windows.Forms;
using App.Panels;
using FormActivation;
using PricingLibrary;
using Resources;

namespace OptionTrading
{
    partial class TestOnPaperPanel
    {
        private bool needToRecalculateAAWidth;
    }
}
