/*
 * Describes a table total: whether it is shown, its numeric value and its display-formatted text.
 */
using System.Reflection;

namespace ClientApi.executors.quicktables.model.TableDataModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class TotalData
    {
        public bool Visible { get; set; }
        public double Value { get; set; }
        public string FormattedValue { get; set; }
    }
}
