/*
 * Code-69 message whose properties write a type, a language, a technical flag, a description and
 * an enabled flag, with extra name/value pairs appended as groups.
 */
using FieldModel;

namespace TalnoNor.Messages {
    class StopOrderRequest : TradeMessageBase {
        public int RequestId {
            get {
                return (int)this.GetField((fieldIds.RequestId));
            }
            set {
                this.SetField((fieldIds.RequestId), value);
            }
        }
        /// <summary>
        /// OrderType, Language, IsTechnical and Description are write-only, and Description is
        /// stored in the Template field.
        /// </summary>
        public byte OrderType {
            set {
                this.SetField((fieldIds.Type), value);
            }
        }
        public string Language {
            set {
                this.SetField((fieldIds.Lang), value);
            }
        }
        public bool IsTechnical {
            set {
                this.SetField((fieldIds.FieldIsTechnicalReport), value);
            }
        }
        public string Description {
            set {
                this.SetField((fieldIds.Template), value);
            }
        }
        /// <summary>
        /// IsEnabled is kept as byte 1 or 0 in the None field. The getter returns true only for
        /// exactly 1, so any other byte reads as false.
        /// </summary>
        public bool IsEnabled {
            get {
                return (byte)this.GetField((fieldIds.None)) == 1;
            }
            set {
                this.SetField((fieldIds.None), value ? (byte)1 : (byte)0);
            }
        }

        public StopOrderRequest() : this(new FieldSet()) {
        }

        public StopOrderRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 69;
        }

        /// <summary>
        /// Works the same way as the report request's AddField: each call appends one new
        /// KeyValueEntry group.
        /// </summary>
        public void AddField(string name, string value) {
            KeyValueEntry entry = new KeyValueEntry();
            entry.SetKey(name);
            entry.SetValue(value);

            Fields.AddGroup(entry);
        }
    }
}
