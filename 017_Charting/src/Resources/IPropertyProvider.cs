using System.Collections;

namespace Resources
{
    /// <summary>Something whose settings the settings dialog edits: it gets the edited properties back.</summary>
    public interface IPropertyProvider
    {
        void callBack(ArrayList properties);
    }
}
