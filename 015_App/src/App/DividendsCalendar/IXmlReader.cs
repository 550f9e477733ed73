using System.Xml;

namespace App.DividendsCalendar
{
    /// <summary>
    /// A control that keeps its own tables' layout in the panel's layout XML: it writes it under its own
    /// element and reads it back from the panel's element (the dividends calendar panel calls both).
    /// </summary>
    public interface IXmlReader
    {
        XmlElement SerializeLayout(bool isCommon, bool allowHidden, bool isTemplate);

        void RestoreLayout(XmlElement element);
    }
}
