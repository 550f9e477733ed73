/*
 * Converts log message records to and from a flat JSON form. FromMessageRecord copies each field,
 * storing the timestamp as ticks and the payload as its own JSON text. ExportToJson and FromJson
 * pass that object through JsonHelper. ToMessageRecord rebuilds the record, keeps the stored Id
 * and turns the payload text back into an object through the registered content factory.
 */
using Core.Json;
using Newtonsoft.Json;
using Serialization;
using System;
using LorbeVik.Connection;
using FulLogMessageDirection = com.TalnoNor.Trading.Util.FullLogs.FulLogMessageDirection;

namespace App.Content2
{
    partial class JsonMessage : IJsonExportable
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("datetime")]
        public long DateTimeTicks { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("side")]
        public FulLogMessageDirection Side { get; set; }

        [JsonProperty("length")]
        public int Length { get; set; }

        [JsonProperty("mode")]
        public ServerConnectionMode Mode { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        /// <summary>
        /// Uses the id constructor, so the stored Id is kept and no new number is drawn. If no
        /// content factory is registered, Payload stays null. A DateTime built from ticks has
        /// unspecified Kind, so the original Kind is not carried over.
        /// </summary>
        public MessageRecord ToMessageRecord()
        {
            return new MessageRecord(Id)
            {
                Timestamp = new DateTime(DateTimeTicks),
                Code = Code,
                Payload = ContentRegistry.ContentFactory?.Invoke(Data, Id),
                Address = Address,
                Side = Side,
                Length = Length,
                Mode = Mode,
                Session = Session
            };
        }

        public string ExportToJson()
        {
            return JsonHelper.Serialize(this);
        }

        public static JsonMessage FromJson(string json)
        {
            return JsonHelper.Deserialize<JsonMessage>(json);
        }

        /// <summary>
        /// Needs msg.Payload to be set, because its JSON export becomes Data.
        /// </summary>
        public static JsonMessage FromMessageRecord(MessageRecord msg)
        {
            return new JsonMessage()
            {
                DateTimeTicks = msg.Timestamp.Ticks,
                Code = msg.Code,
                Data = msg.Payload.ExportToJson(),
                Address = msg.Address,
                Side = msg.Side,
                Length = msg.Length,
                Mode = msg.Mode,
                Session = msg.Session,
                Id = msg.Id
            };
        }
    }
}
