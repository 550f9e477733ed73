using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
namespace Screens
{
    partial class UpdaterForm
    {
        private AdvancedLabel titleLabel;
        private AdvancedLabel progressTitleLabel;
        private ThemedProgressBar progressBar;
        private System.ComponentModel.IContainer components;
    }
}
