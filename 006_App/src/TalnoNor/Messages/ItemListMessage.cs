using App.Messaging;
using FieldModel;
using System.Collections.Generic;

namespace TalnoNor.Messages
{
    /// <summary>
    /// Message holding a list of named items.
    /// </summary>
    internal class ItemListMessage : FieldSet
    {
        /// <summary>
        /// Group id 67 has to match the type passed to ItemNameMessage's base constructor, or the
        /// items will not be recognised.
        /// </summary>
        public List<ItemNameMessage> Items
        {
            get { return this.GetGroups<ItemNameMessage>(67); }
        }

        public ItemListMessage()
            : base(100)
        { }

        public ItemListMessage(BinaryBuffer buffer)
            : base(100, buffer)
        { }
    }
}
