/*
 * Parameterless void callback signature named for refresh requests.
 */
namespace AdvancedControls
{
    public delegate void RefreshHandler();
}
