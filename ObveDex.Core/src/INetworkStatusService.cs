/*
 * Read-only flags for general connectivity, Wi-Fi and Bluetooth.
 */
namespace ObveDex.Core;

public interface INetworkStatusService
{
    bool IsConnected { get; }

	bool HasWifi { get; }

	bool HasBluetooth { get; }
}
