using System.Drawing;
using System.Windows.Forms;
using Resources;

namespace App.ModelCards
{
    /// <summary>
    /// Asks the name and the description of a new portfolio model (the models list's "add" button): a small
    /// dialog with the two fields and OK / Cancel.
    /// </summary>
    public static class ModelNameDialog
    {
        /// <summary>
        /// Shows the dialog over the owner; the name and description typed (trimmed) when confirmed, (null, null)
        /// when cancelled. The name is called aatb where the models list calls it (hashed name, declared as called).
        /// </summary>
        public static (string name, string description) aatb(IWin32Window owner)
        {
            using (Form form = new Form())
            using (Label nameLabel = new Label())
            using (TextBox nameBox = new TextBox())
            using (Label descriptionLabel = new Label())
            using (TextBox descriptionBox = new TextBox())
            using (Button okButton = new Button())
            using (Button cancelButton = new Button())
            {
                form.Text = Localizer.GetString("screen.PortfolioManagement.ModelDetails.NewModel");
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(320, 150);

                nameLabel.Text = Localizer.GetString("screen.PortfolioManagement.ModelDetails.Name");
                nameLabel.SetBounds(12, 12, 296, 18);
                nameBox.SetBounds(12, 32, 296, 22);
                descriptionLabel.Text = Localizer.GetString("screen.PortfolioManagement.ModelDetails.Description");
                descriptionLabel.SetBounds(12, 60, 296, 18);
                descriptionBox.SetBounds(12, 80, 296, 22);

                okButton.Text = Localizer.GetString("general.OK");
                okButton.DialogResult = DialogResult.OK;
                okButton.SetBounds(152, 114, 75, 25);
                cancelButton.Text = Localizer.GetString("general.Cancel");
                cancelButton.DialogResult = DialogResult.Cancel;
                cancelButton.SetBounds(233, 114, 75, 25);

                form.Controls.AddRange(new Control[] { nameLabel, nameBox, descriptionLabel, descriptionBox, okButton, cancelButton });
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                if (form.ShowDialog(owner) != DialogResult.OK)
                {
                    return (null, null);
                }
                return (nameBox.Text.Trim(), descriptionBox.Text.Trim());
            }
        }
    }
}
