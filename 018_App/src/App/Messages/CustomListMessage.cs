/*
 * Message that carries a custom list: its id, name, description, raw byte payload, language
 * aliases, product kind and a list of string entries. The constructor sets Code from a constant in
 * the Message base, so each instance carries the custom list code before any other field is
 * filled.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using com.TalnoNor.Trading.message;
using Trading.CustomLists;

namespace App.Messages
{
    internal class CustomListMessage : Message
    {
        /// <summary>
        /// Created with the object and exposed only through a getter, so callers fill it in place.
        /// It is never null and starts empty.
        /// </summary>
        private readonly List<string> entries = new List<string>();

        public CustomListMessage()
        {
            Code = CODE_SELVIFEN_CUSTOM_LIST_MESSAGE;
        }

        private int listId;
        public int ListId
        {
            get { return listId; }
            set { listId = value; }
        }

        private string listName;
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private byte[] payload;
        public byte[] Payload
        {
            get { return payload; }
            set { payload = value; }
        }

        private InstrumentLanguageAliases aliases;
        public InstrumentLanguageAliases Aliases
        {
            get { return aliases; }
            set { aliases = value; }
        }
        public List<string> Entries
        {
            get { return entries; }
        }
        private ProductKind kind;
        public ProductKind Kind
        {
            get { return kind; }
            set { kind = value; }
        }

    }
}
