/*
 * Captures an exception and its chain of inner exceptions as a serializable record of source,
 * type, message, HResult code, stack trace, server time and user comments. The constructor builds
 * one linked ErrorItem per exception level, and Serialize and DeserializeFromString walk that same
 * InnerException chain to encrypt or decrypt stack traces around the JSON text. Equality and
 * hashing use only Source, Type and TargetSite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Json;
using App.Security;
using com.TalnoNor.Trading.util;
using Trading.Versioning;

namespace com.TalnoNor.Trading.commons.ErrorHandler
{
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ErrorItem : MessageBody, ISerializable
    {
        /// <summary>
        /// Migration level 1, after adding stack trace encryption
        /// </summary>
        public const int MIGRATION_LEVEL_STACK_TRACE_ENCRYPT = 1;

        public ErrorItem()
        { }

        /// <summary>
        /// Copies the exception's fields and stamps the current migration level and
        /// Utils.ServerTime; ex must not be null, since its members are read directly.
        /// </summary>
        public ErrorItem(bool isCritical, Exception ex, string userComments)
        {
            this.Source = ex.Source;
            this.MigrationLevel = MIGRATION_LEVEL_STACK_TRACE_ENCRYPT;
            this.StackTrace = ex.StackTrace;
            this.Message = ex.Message;
            this.TargetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : null;
            this.UserComments = userComments;
            this.Type = ex.GetType().ToString();
            this.Date = Utils.ServerTime;
            // HResult is written in lowercase hex, with two's complement for negative values, e.g.
            // -2146233088 becomes "0x80131500".
            this.Code = "0x" + Convert.ToString(ex.HResult, 16);
            this.IsCritical = isCritical;
            // Recursion builds one ErrorItem per inner exception, each sharing isCritical but with
            // empty user comments, so comments live only on the outermost item.
            if (ex.InnerException != null)
                this.InnerException = new ErrorItem(isCritical, ex.InnerException, string.Empty);
        }

        public int MigrationLevel { get; set; }

        public string Source { get; set; }

        public string StackTrace { get; set; }

        public string Message { get; set; }

        public string Code { get; set; }

        public string Type { get; set; }

        public string TargetSite { get; set; }

        public string UserComments { get; set; }

        public DateTime Date { get; set; }

        public ErrorItem InnerException { get; set; }

        /// <summary>
        /// Read from Utils.GetVersionLabel on every access rather than stored, so it gives the
        /// value at read time, not at construction.
        /// </summary>
        public string Version { get { return Utils.GetVersionLabel(); } }

        public string Header
        {
            get
            {
                return this.Type;
            }
        }

        public int Number { get; set; } = 1;

        public bool IsCritical { get; set; }

        /// <summary>
        /// Matches on Source, Type and TargetSite only; Message, StackTrace, Date and the inner
        /// chain are ignored, and null or a non-ErrorItem argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                var item = obj as ErrorItem;
                if ((object)item != null && this.Source == item.Source && this.Type == item.Type && this.TargetSite == item.TargetSite)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Combines the same three fields as Equals so equal items hash alike; EqualityComparer
        /// accepts null strings.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -586727267;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Source);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Type);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TargetSite);
            return hashCode;
        }

        /// <summary>
        /// Casts to object so the null checks do not call this operator again; two nulls are equal,
        /// one null is not.
        /// </summary>
        public static bool operator ==(ErrorItem item1, ErrorItem item2)
        {
            if ((object)item1 != null)
                return item1.Equals((object)item2);
            return (object)item2 == null;
        }

        public static bool operator !=(ErrorItem item1, ErrorItem item2)
        {
            return !(item1 == item2);
        }

        /// <summary>
        /// Gets an string that represents an instance of <see cref="ErrorItem"/> in order to send it by mail or save it in a file.
        /// </summary>
        /// <returns>A string that represents an instance of <see cref="ErrorItem"/> to send it by mail or save it in a file.</returns>
        public string Serialize(bool encryptSecuredData)
        {
            if (!encryptSecuredData)
                return JsonHelper.Serialize(this);
            else
            {
                // We encrypt stack traces of this error and its inner errors while we serialize
                var errorItem = this;
                // Keeps each level's original trace in chain order, null or empty ones included,
                // so the restore loop can pair entries by index; e.g. one inner error gives two
                // entries, 0 for the outer and 1 for the inner.
                var elementStackTrace = new List<string>();
                do
                {
                    elementStackTrace.Add(errorItem.StackTrace);
                    // Null or empty traces are left as is, matching the check in
                    // DeserializeFromString.
                    if (!string.IsNullOrEmpty(errorItem.StackTrace))
                        errorItem.StackTrace = CryptoHelper.EncryptTripleDes(errorItem.StackTrace, true);
                    errorItem = errorItem.InnerException;
                }
                while (errorItem != null);

                // Now we serialize this encrypted error
                string erroSerialized = JsonHelper.Serialize(this);

                // We undo encryption after serialization
                errorItem = this;
                // Puts the plain traces back so the instance is unchanged after the call; until
                // then it holds encrypted traces.
                var i = 0;
                do
                {
                    errorItem.StackTrace = elementStackTrace[i];
                    errorItem = errorItem.InnerException;
                    ++i;
                }
                while (errorItem != null);
                return erroSerialized;
            }
        }

        /// <summary>
        /// Deserializes an error object from a json string. Expects that the StackTrace was encrypted using encryptSecuredData = true in method Serialize
        /// </summary>
        public static ErrorItem DeserializeFromString(string serialized)
        {
            ErrorItem errorItem = JsonHelper.Deserialize<ErrorItem>(serialized);

            ErrorItem currentErrorItem = errorItem;
            // Decrypts each non-empty trace down the inner chain; if deserialization yields null,
            // the loop is skipped and null is returned.
            while (currentErrorItem != null)
            {
                if (!string.IsNullOrEmpty(currentErrorItem.StackTrace))
                    currentErrorItem.StackTrace = CryptoHelper.DecryptTripleDes(currentErrorItem.StackTrace, true, false);

                currentErrorItem = currentErrorItem.InnerException;
            }

            return errorItem;
        }
    }
}
