/*
 * Serializes to a string; the flag chooses whether secured data is encrypted.
 */
namespace Trading.Versioning
{
	public interface ISerializable
	{
		string Serialize(bool encryptSecuredData);
	}
}
