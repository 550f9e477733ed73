using System;

namespace App.Content2
{
    internal static partial class ContentRegistry
    {
        /// <summary>The full log panel's name of ContentCreated (the handlers of each new record).</summary>
        public static Action<MessageRecord> Arrival
        {
            get => ContentCreated;
            set => ContentCreated = value;
        }
    }
}
