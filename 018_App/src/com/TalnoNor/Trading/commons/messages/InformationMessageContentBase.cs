/*
 * Abstract base for information message contents. Version, code and header start as empty strings,
 * and Serialize passes the instance to Core.Json.JsonHelper.
 */
using System;
using fm;
using Newtonsoft.Json;
using System.Reflection;

namespace com.TalnoNor.Trading.commons.messages
{
    [Serializable]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public abstract class InformationMessageContentBase
    {
        public string Serialize() => Core.Json.JsonHelper.Serialize(this);

        public string version = "";
        public string code = "";
        public string header = "";
    }
}
