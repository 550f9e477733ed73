/*
 * Holds a field source id together with its upper and lower 16-bit halves, computed once in the
 * constructor.
 */
namespace Charting3 {
    public struct PackedFieldId {
        public int High16;
        public int Low16;
        private int sourceId;

        public PackedFieldId(int fieldSourceId) {
            sourceId = fieldSourceId;
            // -1 and 0 go unchanged into both halves, so -1 stays -1 in Low16.
            if (fieldSourceId == -1 || fieldSourceId == 0) {
                High16 = Low16 = fieldSourceId;
                return;
            }

            High16 = fieldSourceId >> 16;
            Low16 = fieldSourceId & 0xffff;
        }

        public int GetSourceId() {
            return sourceId;
        }
    }
}
