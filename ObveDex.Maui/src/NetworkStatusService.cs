/*
 * Reports connectivity from MAUI Connectivity: connected unless access is None, with WiFi or
 * Bluetooth reported when that profile is present.
 */
using Microsoft.Maui.Networking;
using ObveDex.Core;

namespace ObveDex.Maui;

public class NetworkStatusService : INetworkStatusService
{
    public bool IsConnected => Connectivity.NetworkAccess != NetworkAccess.None;

    public bool HasWifi =>  Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);

    public bool HasBluetooth =>
        Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Bluetooth);
}
