using System.Collections.Generic;

namespace AccountImport
{
    /// <summary>
    /// What an importer answers when a cell of the import table is edited: whether the value was
    /// taken, the message shown when it was not, and the columns whose values depend on it (they are
    /// applied again, since the edit can make a rejected value valid).
    /// </summary>
    public class ItemUpdateResult
    {
        public bool IsChanged { get; private set; }
        public string ErrMessage { get; private set; }
        public List<int> DependentColumns { get; private set; }

        public ItemUpdateResult(bool isChanged, string errMessage)
            : this(isChanged, errMessage, null)
        {
        }

        public ItemUpdateResult(bool isChanged, string errMessage, List<int> dependentColumns)
        {
            IsChanged = isChanged;
            ErrMessage = errMessage ?? string.Empty;
            DependentColumns = dependentColumns ?? new List<int>();
        }
    }
}
