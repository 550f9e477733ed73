using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AdvancedControls;

namespace TradingIdeas2
{
    /// <summary>
    /// The program's pop-up windows taken together: the drop-down pop-ups (lookups, calendars,
    /// check lists) and the pinned info bubbles. A card hides them all before it opens a modal
    /// confirmation, so none stays floating over the dialog.
    /// </summary>
    public sealed class PopupManager
    {
        private static readonly PopupManager current = new PopupManager();

        private PopupManager()
        {
        }

        public static PopupManager Current2()
        {
            return current;
        }

        public void HideAll()
        {
            List<Form> forms = Application.OpenForms.Cast<Form>().ToList();
            foreach (Form form in forms)
            {
                if (!form.Visible)
                    continue;
                if (form is InfoPopupForm info)
                {
                    // As InfoPopupForm.HideInfo: the bubble stays registered, its content form is hidden with it.
                    info.shouldShow = false;
                    foreach (Form owned in info.OwnedForms)
                        owned.Hide();
                    info.Hide();
                }
                else if (form is AdvancedPopupForm)
                {
                    form.Hide();
                }
            }
        }
    }
}
