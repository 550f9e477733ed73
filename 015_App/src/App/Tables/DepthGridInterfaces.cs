using System.Collections;

namespace App.Tables
{
    /// <summary>A control whose settings are edited as a property list (Properties, applied back with callBack).</summary>
    public interface IProperty : Resources.IPropertyProvider
    {
        ArrayList Properties { get; }
    }

    /// <summary>A table told before its columns are exported.</summary>
    public interface IBeforeExportColumns
    {
        void BeforeExportColumns();
    }
}
