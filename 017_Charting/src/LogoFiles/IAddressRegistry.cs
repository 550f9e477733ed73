/*
 * Declares IAddressRegistry, which checks, gets and sets a string address by id, plus
 * RemoveByPrefix.
 */
namespace LogoFiles
{
    public interface IAddressRegistry
    {
        bool Exists(string id);
        string GetAddress(string id);
        void RemoveByPrefix(string prefix);
        void SetAddress(string id, string address);
    }
}
