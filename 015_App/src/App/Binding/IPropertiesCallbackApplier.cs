using System.Collections;

namespace App.Binding
{
    /// <summary>
    /// A settings page that applies the properties form's list through its owner's callback
    /// (the form tries it after IPropertiesApplier, with the same two calls).
    /// </summary>
    public interface IPropertiesCallbackApplier
    {
        void ApplyProperties(ArrayList properties);

        void LoadProperties(ArrayList properties);
    }
}
