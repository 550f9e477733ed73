/*
 * Code-472 report request with a report id, a language and a technical flag, plus any number of
 * name/value pairs added as KeyValueEntry groups.
 */
using FieldModel;

namespace TalnoNor.Messages {
    class ReportRequest : TradeMessageBase {
        /// <summary>
        /// The getter unboxes to int, so the field must have been set as an int.
        /// </summary>
        public int RequestId {
            get {
                return (int)this.GetField((fieldIds.RequestId));
            }
            set {
                this.SetField((fieldIds.RequestId), value);
            }
        }

        public ReportRequest() : this(new FieldSet()) {
        }

        public ReportRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 472;
        }

        public void SetReportId(int reportId) {
            this.SetField((fieldIds.FieldReportId), reportId);
        }
        
        public void SetLanguage(string language) {
            this.SetField((fieldIds.Lang), language);
        }
        
        public void SetIsTechnical(bool isTechnical) {
            this.SetField((fieldIds.FieldIsTechnicalReport), isTechnical);
        }
        
        /// <summary>
        /// Each call builds a new KeyValueEntry from the name and value and appends it to the field
        /// set as a group.
        /// </summary>
        public void AddField(string name, string value) {
            KeyValueEntry entry = new KeyValueEntry();
            entry.SetKey(name);
            entry.SetValue(value);

            Fields.AddGroup(entry);
        }
    }
}
