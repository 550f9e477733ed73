using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Alerts
{
    /// <summary>
    /// The order an alert places when it triggers, as the alert form edits it: the terminal's saved-order
    /// controller (one for the alert forms) opens the order entry dialog for a new basket order of the request's
    /// instrument or for the alert's order, and is told when the session's lists are rebuilt or reinitialised and
    /// on the form's timer ticks (its dialog's totals). The request's source button is the button the dialog was
    /// opened from.
    /// </summary>
    internal sealed class AlertOrderEntryManager
    {
        private static AlertOrderEntryManager instance;
        private AccountPerformance.SavedOrderController controller;

        public static AlertOrderEntryManager Instance => instance ?? (instance = new AlertOrderEntryManager());

        private AccountPerformance.SavedOrderController Controller
        {
            get
            {
                if (controller == null)
                    controller = new AccountPerformance.SavedOrderController(global::Charting.AppContext.Instance) { AllowCreate = true };
                return controller;
            }
        }

        /// <summary>A new basket order made in the order dialog (null when the dialog is cancelled).</summary>
        public OrderTypes.BasketOrder CreateBasketOrder(App.Panels.OrderEntryRequest request, bool allowCreate, IWin32Window owner)
        {
            Controller.AllowCreate = allowCreate;
            return Controller.CreateBasketOrder(ToHolder(request));
        }

        /// <summary>The alert's basket order edited in the order dialog (in place).</summary>
        public void EditBasketOrder(OrderTypes.BasketOrder basketOrder, App.Panels.OrderEntryRequest request, bool allowCreate, IWin32Window owner)
        {
            Controller.AllowCreate = allowCreate;
            Controller.EditBasketOrder(basketOrder, ToHolder(request));
        }

        /// <summary>The form's slow timer: the open dialog's total is shown again.</summary>
        public void OnGuiTick6() => controller?.UpdateDialogTotal();

        /// <summary>The form's fast timer: the open dialog's total is computed again.</summary>
        public void OnGuiTick1() => controller?.RecalculateDialogTotal();

        public void OnRepopulated() => controller?.PopulateDialog();

        public void OnReinitialized() => controller?.ReinitializeDialog();

        private static AccountPerformance.ControlHolder ToHolder(App.Panels.OrderEntryRequest request)
        {
            if (request == null)
                return null;
            return new AccountPerformance.ControlHolder { HostedControl = request.GetSourceButton(), Descriptor = request.Instrument };
        }
    }

    /// <summary>
    /// The order entry request's source button (the button the order dialog is opened from) and the numeric box's
    /// switches the alert form sets: AutoValidate (the box validates its value when the focus leaves it),
    /// CheckBounds (a value outside the box's bounds is brought back within them), UnitInPip (the box's steps are
    /// pips of the instrument's price; kept for the owner, the steps themselves are the increments the form sets).
    /// </summary>
    internal static class AlertOrderEntryNames
    {
        private static readonly ConditionalWeakTable<App.Panels.OrderEntryRequest, Control> sourceButtons = new ConditionalWeakTable<App.Panels.OrderEntryRequest, Control>();
        private static readonly ConditionalWeakTable<AdvancedControls.NumericControl, object> unitInPip = new ConditionalWeakTable<AdvancedControls.NumericControl, object>();

        extension(App.Panels.OrderEntryRequest request)
        {
            public Control SourceButton
            {
                get { return request.GetSourceButton(); }
                set
                {
                    sourceButtons.Remove(request);
                    if (value != null)
                        sourceButtons.Add(request, value);
                }
            }
        }

        public static Control GetSourceButton(this App.Panels.OrderEntryRequest request)
        {
            return request != null && sourceButtons.TryGetValue(request, out var button) ? button : null;
        }

        public static void SetAutoValidate(this AdvancedControls.NumericControl box, bool validate)
        {
            box.AutoValidate = validate ? AutoValidate.EnableAllowFocusChange : AutoValidate.Disable;
        }

        public static void SetCheckBounds(this AdvancedControls.NumericControl box, bool check)
        {
            if (!check)
                return;
            decimal value = box.GetValue();
            if (value < box.Minimum)
                box.SetValue(box.Minimum);
            else if (value > box.Maximum)
                box.SetValue(box.Maximum);
        }

        public static void SetUnitInPip(this AdvancedControls.NumericControl box, bool inPips)
        {
            unitInPip.Remove(box);
            if (inPips)
                unitInPip.Add(box, true);
        }

        public static bool IsUnitInPip(this AdvancedControls.NumericControl box) => unitInPip.TryGetValue(box, out _);
    }
}
