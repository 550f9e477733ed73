using Messages2;
using com.TalnoNor.Trading.message;

namespace App.Messaging
{
    internal partial class MessageCaches
    {
        private sealed partial class MessageSingleton<T> where T : Message, IMessageContract
        {
            /// <summary>
            /// The one instance for T, made by the static constructor.
            /// </summary>
            internal static MessageSingleton<T> esj;
        }
    }
}
