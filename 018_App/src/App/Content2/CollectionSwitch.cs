/*
 * While IsCollecting is true, every MessageRecord raised by ContentRegistry.ContentCreated is
 * appended to collectedItems. Turning the flag on subscribes AddToSaveList, turning it off
 * unsubscribes it, and each real change empties the list.
 */
using System.Collections.Generic;

namespace App.Content2
{
    internal static partial class CollectionSwitch
    {
        public static bool IsCollecting
        {
            get { return autoSaveCommonSettings; }
            set
            {
                // Setting the value it already has returns early, so the handler is never added
                // twice and the list is not cleared.
                if (autoSaveCommonSettings == value)
                    return;

                autoSaveCommonSettings = value;

                if (value)
                    ContentRegistry.ContentCreated += AddToSaveList;
                else
                    ContentRegistry.ContentCreated -= AddToSaveList;

                collectedItems.Clear();
            }
        }

        static void AddToSaveList(MessageRecord kvList)
        {
            collectedItems.Add(kvList);
        }

        static bool autoSaveCommonSettings = false;
        public static readonly List<MessageRecord> collectedItems = new List<MessageRecord>();
    }
}
