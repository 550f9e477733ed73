using System.Collections;

namespace App.Binding
{
    /// <summary>
    /// A settings page of the properties form that works on the form's property list itself:
    /// the form hands it the edited properties to apply, and the reloaded ones (the user's or the
    /// factory values of a scheme) to show.
    /// </summary>
    public interface IPropertiesApplier
    {
        void ApplyProperties(ArrayList properties);

        void LoadProperties(ArrayList properties);
    }
}
