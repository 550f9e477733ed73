/*
 * Access levels rise from None = 0 to Full = 3, so numeric comparison orders them.
 */
namespace AccessLevels
{
    public enum AccessLevel
    {
        None = 0,
        Trade = 1,
        Manage = 2,
        Full = 3
    }
}
