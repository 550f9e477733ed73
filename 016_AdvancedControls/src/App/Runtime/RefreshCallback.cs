/*
 * Parameterless void callback signature named for refresh requests.
 */
namespace App.Runtime
{
    public delegate void RefreshCallback();
}
