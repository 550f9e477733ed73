using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.ConnectionSetup;
using App.Trading.Ui;

namespace App.PortfolioManagement
{
    /// <summary>
    /// Screen for editing a portfolio model and its allocations.
    /// </summary>
    internal partial class ModelDetailsForm : AdvancedForm
    {
        private AdvancedButton saveButton;
        private AdvancedButton cancelButton;
        private IContainer components;

        private ModelDetailsForm(ApplicationContext app, PortfolioModel model)
        {
            InitializeComponent();
            application = app;
            currentModel = model;

            allocationPanel = new ModelAllocationPanel(app, model);
            Controls.Add(allocationPanel);

            saveButton = new AdvancedButton
            {
                Style = AdvancedButtonStyle.Blue,
                TabIndex = 1,
                Location = new Point(656, 8),
                Width = 148,
                Height = 25,
            };
            saveButton.Click += OnSaveClick;

            cancelButton = new AdvancedButton
            {
                Style = AdvancedButtonStyle.Standard,
                TabIndex = 1,
                Location = new Point(812, 8),
                Width = 148,
                Height = 25,
            };
            cancelButton.Click += OnCancelClick;

            var panel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 41
            };

            panel.Controls.Add(saveButton);
            panel.Controls.Add(cancelButton);

            Controls.Add(panel);

            // Localization and theming are applied here because both touch the buttons and the
            // allocation panel created above.
            ApplyLocalization();

            ThemeChanged();

            // These subscriptions on the main form keep this window reachable from it, so each one
            // is removed again in UnregisterEvents.
            MainForm.Instance.ModelDataUpdated += OnModelDataUpdated;
            // Every model change re-runs validation, so the save button always reflects the
            // current allocation total.
            MainForm.Instance.ModelChanged += ValidateAllocation;

            // Forms are never truly destroyed until the application is closed.
            // To prevent rendering issues, each form must be disposed when its
            // parent form is closed.
            MainForm.Instance.FormClosing += OnMainFormClosing;
        }

        /// <summary>
        /// Closes the <see cref="ModelDetailsForm"/> when the parent window closes.
        /// </summary>
        private void OnMainFormClosing(object sender, FormClosingEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Create a new <see cref="ModelDetailsForm"/> screen.
        /// </summary>
        public static void OpenForm(ApplicationContext app, PortfolioModel model)
        {
            // RefreshContent runs before Show so the allocation panel is filled before the window
            // first appears.
            var form = new ModelDetailsForm(app, model) { StartPosition = FormStartPosition.CenterScreen };
            form.RefreshContent();
            form.Show();
        }

        /// <summary>
        /// Refresh the content of the allocation panel.
        /// </summary>
        public void RefreshContent()
        {
            // The null check lets this be called safely even if the panel was never assigned.
            allocationPanel?.RefreshContent();
        }
        /// <summary>
        /// Cancel the selection and close the screen.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Save the model.
        /// </summary>
        private async void OnSaveClick(object sender, EventArgs e)
        {
            // Execute the upload/update
            await Task.Run(() =>
            {
                var req = new BrokerResponses.SaveModelRequest(currentModel);
                application?.Session.DCache?.Send(req);

                if (!req.IsSuccessful())
                {
                    // The error box is raised from the worker thread, not the UI thread.
                    MessageBoxHelper.ShowErrorDialog(req.GetErrorMessage(), null);
                }
            });

            // The window closes after the send whether or not the save succeeded, so a failed save
            // is reported only through the error box.
            Close();
        }

        /// <summary>
        /// Loads text from the application's localization file based on the currently selected language.
        /// </summary>
        private void ApplyLocalization()
        {
            Text = AppPaths.Localizer.Translate("screen.PortfolioManagement.ModelDetails.Header");
            saveButton.Text = AppPaths.Localizer.Translate("screen.PortfolioManagement.ModelDetails.Button.Save");
            cancelButton.Text = AppPaths.Localizer.Translate("screen.PortfolioManagement.ModelDetails.Button.Cancel");
            allocationPanel.Localize();
        }
        /// <summary>
        /// Update the theme-based colors of all of the screen's component controls.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            allocationPanel.ThemeChanged();
        }
        /// <summary>
        /// Validate that the total allocation of the model sums to 100%.
        /// </summary>
        /// <remarks>
        /// If the funds/percentages sum to a value not equal to 100, the save button is marked as non-usable.
        /// </remarks>
        private void ValidateAllocation()
        {
            allocationPanel.UpdateAllocations();
            // The sum is built in decimal so that binary rounding of the percentages cannot push
            // an exact total of 100 to a nearby value and block saving.
            decimal totalAllocation = (decimal)currentModel.GetCashPercentage();

            currentModel.GetAllocations().ForEach(delegate (ModelAllocation x)
            {
                totalAllocation += (decimal)x.GetPercentage();
            });

            // Only an exact total of 100 passes; for example, 20 cash plus allocations of 50 and
            // 29.5 gives 99.5 and keeps saving disabled.
            if (totalAllocation != 100)
            {
                saveButton.SetEnabilityByIsAllowed(false, AppPaths.Localizer.Translate("screen.PortfolioManagement.ModelDetails.Error.Allocation"));
                return;
            }

            // If the cache is absent the lookup yields null, so the model is compared against
            // null.
            var initModel = application.Session.DCache?.GetModels().FindModel(currentModel.GetId());

            // Saving is enabled only when the allocations are complete and the model differs from
            // the stored copy.
            if (!currentModel.Equals(initModel))
            {
                saveButton.SetEnabilityByIsAllowed(true, string.Empty);
                return;
            }

            saveButton.SetEnabilityByIsAllowed(false, AppPaths.Localizer.Translate("screen.PortfolioManagement.ModelDetails.Error.NoChanges"));
        }
        /// <summary>
        /// Refresh the model data shown in the allocation panel.
        /// </summary>
        private void OnModelDataUpdated()
        {
            allocationPanel.UpdateModelData();
        }
        /// <summary>
        /// Unregister the screen's event handlers from the main form.
        /// </summary>
        private void UnregisterEvents()
        {
            MainForm.Instance.ModelDataUpdated -= OnModelDataUpdated;
            MainForm.Instance.ModelChanged -= ValidateAllocation;
            MainForm.Instance.FormClosing -= OnMainFormClosing;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unregister the event binding before closing the form
            UnregisterEvents();

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(977, 485);
            Text = "PortfolioModelDetailsScreen";
        }
    }
}
