using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
    partial class PropertiesForm
    {
        // The state PropertiesForm.5.cs reads: how the form was opened, its three buttons of the
        // bottom row, and the pages told to apply / cancel the changes.
        private ControlLayout.FormMode formMode;
        private bool promptOnClose;
        private bool titleFixed;
        private AdvancedButton applyButton;
        private AdvancedButton setDefaultButton;
        private AdvancedButton loadDefaultButton;
        private ISettingsPage applyChangesTarget;
        private ISettingsPage extraChangeApplier;
        private ISettingsPage changeCanceller;
        private RefreshHandler appliedCallback;
        private bj.IPropertiesApplier propertiesApplier;
        private bj.IPropertiesCallbackApplier callbackApplier;
    }
}
