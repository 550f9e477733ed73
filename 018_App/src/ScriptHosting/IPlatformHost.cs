/*
 * Declares a host exposing a settable, untyped platform executor object.
 */
namespace ScriptHosting
{
    public interface IPlatformHost
    {
        object PlatformExecutior { get; set; }
    }
}
