// Stands in for Plugin.Connectivity.Abstractions: the connectivity interface and its change event.
using System;
using System.Threading.Tasks;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>The device's network state.</summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    /// <summary>The new network state.</summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    /// <summary>Handles a network change.</summary>
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}
