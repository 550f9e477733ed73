/*
 * Carries one metadata item (scope, id, class, name and raw bytes) under the metadata control
 * code; every member only stores a value.
 */
namespace App.Alerts
{
    public class MetadataControlMessage : com.TalnoNor.Trading.message.Message {
        private MetadataScope metadataKey;
        private long metadataId;
        private MetadataClass metadataCategory;
        private string metadataName;
        /// <summary>
        /// The array is kept by reference as assigned, so later changes to that array show through
        /// MetadataData.
        /// </summary>
        private byte[] metadataData;

        public MetadataControlMessage() {
            Code = CODE_SELVIFEN_METADATA_CONTROL_MESSAGE;
        }

        public MetadataScope MetadataKey {
            get { return metadataKey; }
            set { metadataKey = value; }
        }

        public long MetadataId {
            get { return metadataId; }
            set { metadataId = value; }
        }

        public MetadataClass MetadataCategory {
            get { return metadataCategory; }
            set { metadataCategory = value; }
        }

        public string MetadataName {
            get { return metadataName; }
            set { metadataName = value; }
        }

        public byte[] MetadataData {
            get { return metadataData; }
            set { metadataData = value; }
        }
    }
}
