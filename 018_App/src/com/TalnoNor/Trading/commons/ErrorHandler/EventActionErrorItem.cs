/*
 * Records a named action with an optional description and the server time, exposing the same
 * message fields as ErrorItem but with a fixed empty Code, IsCritical always false and Action as
 * the Header. It goes to and from plain JSON with no encryption step, and two items are equal when
 * their Action and Description match.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using Core.Json;
using App.Security;
using Trading.Versioning;
namespace com.TalnoNor.Trading.commons.ErrorHandler
{
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class EventActionErrorItem : MessageBody, ISerializable
    {
        public EventActionErrorItem()
        { }

        /// <summary>
        /// Only the action is required; Date is taken from Utils.ServerTime at construction, and
        /// Number keeps its default of 1.
        /// </summary>
        public EventActionErrorItem(string action, string description = null)
        {
            this.Action = action;
            this.Description = description;
            this.Date = Utils.ServerTime;
        }

        public string Action { get; set; }

        public string Description { get; set; }

        public DateTime Date { get; set; }

        public string Version { get { return Utils.GetVersionLabel(); } }

        public int Number { get; set; } = 1;

        public string Code { get { return string.Empty; } }

        public string Header
        {
            get
            {
                return this.Action;
            }
        }

        public bool IsCritical { get { return false; } }

        /// <summary>
        /// Compares Action and Description only, so items with the same text but a different Date
        /// or Number are equal; null or another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                var item = obj as EventActionErrorItem;
                if ((object)item != null && this.Action == item.Action && this.Description == item.Description)
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = -1913085663;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Action);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            return hashCode;
        }

        /// <summary>
        /// Casts to object to avoid recursing into this operator; two nulls compare equal.
        /// </summary>
        public static bool operator ==(EventActionErrorItem item1, EventActionErrorItem item2)
        {
            if ((object)item1 != null)
                return item1.Equals((object)item2);
            return (object)item2 == null;
        }

        public static bool operator !=(EventActionErrorItem item1, EventActionErrorItem item2)
        {
            return !(item1 == item2);
        }

        /// <summary>
        /// Gets an string that represents an instance of <see cref="EventActionErrorItem"/> in order to send it by mail or save it in a file.
        /// </summary>
        /// <returns>A string that represents an instance of <see cref="EventActionErrorItem"/> to send it by mail or save it in a file.</returns>
        public string Serialize(bool enctyptSecuredData)
        {
            // The flag is not used: nothing here is treated as secured, so the output is the same
            // either way.
            return JsonHelper.Serialize(this);
        }

        public static EventActionErrorItem DeserializeFromString(string serialized)
        {
            EventActionErrorItem errorItem = JsonHelper.Deserialize<EventActionErrorItem>(serialized);
            return errorItem;
        }
    }
}
