using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.StrategyParams
{
    /// <summary>The strategy's name asked for (starting with its current name); strategyName holds what was typed.</summary>
    public class StrategyName : AdvancedForm
    {
        private readonly TextBox nameBox;

        public string strategyName;

        public StrategyName(string name)
        {
            nameBox = new TextBox { Text = name, Dock = DockStyle.Top };
            AdvancedButton okButton = new AdvancedButton { Text = global::Charting.Localization2.Translate("screen.StrategyParams.OK"), Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            okButton.Click += (sender, e) => strategyName = nameBox.Text;
            Controls.Add(nameBox);
            Controls.Add(okButton);
            AcceptButton = okButton;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(260, 60);
        }
    }
}
