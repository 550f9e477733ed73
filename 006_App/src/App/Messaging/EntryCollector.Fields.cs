namespace App.Messaging
{
    using System.Collections.Generic;

    internal partial class EntryCollector
    {
        /// <summary>The answer's parts gathered so far.</summary>
        private List<Messages2.CompletableMessage> entries;
    }
}
