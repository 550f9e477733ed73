/*
 * Settings whose constructor sets the inherited timeout to 50000 and creates an empty
 * configuration.
 */
using Connectivity;

namespace App.Messaging
{
internal sealed partial class ConnectionSettings : ConnectionSettingsBase
{
public ConnectionConfiguration Configuration { get; set; }

public ConnectionSettings()
{
timeout = 50000;
Configuration = new ConnectionConfiguration();
}
}
}
