/*
 * Holds one process-wide nullable byte, which stays null until something assigns it.
 */
namespace Core.Json
{
    public static class NullableByteStore
    {
        public static byte? StoredByte { get; set; }
    }
}
