using System.Collections;

namespace App.DividendsCalendar
{
    /// <summary>
    /// A control whose own settings (PropertyItems) are saved with its panel's properties and handed back
    /// to it when the panel's settings are loaded.
    /// </summary>
    public interface ICustomPropertiesHolder
    {
        ArrayList CustomProperties { get; }

        void LoadCustomProperties(ArrayList properties);
    }
}
