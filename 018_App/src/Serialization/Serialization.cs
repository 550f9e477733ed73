/*
 * Internal JSON contracts. The out T makes IDeserializer covariant, so a deserializer of a derived
 * type can stand in for one of its base type.
 */
namespace Serialization
{
    #region internal
    internal interface IDeserializer<out T>
    {
        T FromJson(string json);
    }

    internal interface IJsonExportable
    {
        string ExportToJson();
    } 
    #endregion
}
