namespace App.Content2
{
    /// <summary>
    /// The full log panel's names: a saved line read back (= FromJson) and turned into a record
    /// (= ToMessageRecord).
    /// </summary>
    partial class JsonMessage
    {
        public static JsonMessage Parse(string json) => FromJson(json);

        public MessageRecord ToRawMessage() => ToMessageRecord();
    }
}
