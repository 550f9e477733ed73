using System.Collections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Has settings shown as properties, and takes them back changed.
    /// </summary>
    internal interface IDynPropertiesHolder
    {
        ArrayList Properties { get; }

        void callBack(ArrayList props);
    }
}
