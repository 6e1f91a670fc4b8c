/*
 * Reports connectivity from Xamarin.Essentials, read fresh on every property access.
 */
using System.Linq;
using ObveDex.Core;
using Xamarin.Essentials;

namespace ObveDex
{
	public class NetworkStatusService : INetworkStatusService
	{
		/// <summary>
		/// Any access level other than None, such as constrained, counts as connected.
		/// </summary>
		public bool IsConnected => Connectivity.NetworkAccess != NetworkAccess.None;
		public bool HasWifi => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
		public bool HasBluetooth => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Bluetooth);
	}
}
