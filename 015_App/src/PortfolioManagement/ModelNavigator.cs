using System.Drawing;
using System.Windows.Forms;
using App.Portfolio;

namespace PortfolioManagement
{
    /// <summary>
    /// Opens a model of the user's portfolio system in a window of its own: the model details panel
    /// (overview, allocations and accounts tabs).
    /// </summary>
    internal static class ModelNavigator
    {
        /// <summary>Shows the details of the model with that id; nothing when the portfolio manager has no such model.</summary>
        public static void aaww(Charting.AppContext app, int modelId)
        {
            PortfolioSnapshot model = (app == null ? null : global::Charting.UserSession.Current)?.DCache?.DepthCache?.GetModel(modelId);
            if (model == null)
                return;

            Form form = new Form
            {
                Text = Charting.Localization2.Translate("screen.PortfolioManagement.ModelDetails.Header"),
                StartPosition = FormStartPosition.CenterScreen,
                Size = new Size(800, 600)
            };
            ModelDetailsPanel details = new ModelDetailsPanel(app, model);
            form.Controls.Add(details);
            details.ReloadData();
            form.Show();
        }
    }
}
