using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// An item of a panel by its name and its GUID.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class NamedItem<TName, TGuid>
    {
        public NamedItem(TName name, TGuid guid)
        {
            Name = name;
            Guid = guid;
        }

        public TName Name { get; }
        public TGuid Guid { get; }
    }
}
