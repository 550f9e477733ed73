/*
 * Serializable content item whose public fields Serialize writes to JSON. The string fields start
 * empty rather than null, while msgBody starts null.
 */
using System;
using System.Reflection;
using ErrorLogging;
using Core.Json;
using Trading.Versioning;

namespace com.TalnoNor.Trading.commons.messages
{
    [Serializable]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class InformationMessageContent
    {
        public MessageBody msgBody;

        public string version = "";

        public string code = "";

        public string header = "";

        public string Serialize()
        {
            return JsonHelper.Serialize(this);
        }
    }
}
