using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
    partial class PropertiesForm
    {
        // The state PropertiesForm.BuildAndApply.cs reads: how the form was opened, its three buttons of the
        // bottom row, and the pages told to apply / cancel the changes.
        // How OK and Cancel act, read from the form's button layout: every layout applies the changes on OK
        // (Normal) except Preview, which only asks about unsaved changes on Cancel.
        private ControlLayout.FormMode formMode
        {
            get { return buttonLayout == ControlLayout.FormMode.Preview ? ControlLayout.FormMode.Preview : ControlLayout.FormMode.Normal; }
        }
        private AdvancedButton applyButton;
        private AdvancedButton setDefaultButton;
        private AdvancedButton loadDefaultButton;
        private ISettingsPage applyChangesTarget;
        private ISettingsPage extraChangeApplier;
        private ISettingsPage changeCanceller;
        private RefreshHandler appliedCallback;
        private IPropertiesCallbackApplier callbackApplier;
    }
}
