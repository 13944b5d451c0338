// Stands in for Plugin.Connectivity (Xam.Plugin.Connectivity): the device's network switch and real TCP reachability.
using Plugin.Connectivity.Abstractions;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    /// <summary>Holds the device's connectivity.</summary>
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    /// <summary>Network is on until the device turns it off; reachability opens a TCP connection.</summary>
    public class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected { get; private set; } = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>The device's network switch.</summary>
        public void SetConnected(bool connected)
        {
            IsConnected = connected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected) return false;
            if (host.Contains("://")) host = new Uri(host).Host;
            using (var client = new TcpClient())
            {
                var connect = client.ConnectAsync(host, port);
                connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                if (await Task.WhenAny(connect, Task.Delay(msTimeout)) != connect) return false;
                return connect.Status == TaskStatus.RanToCompletion;
            }
        }
    }
}
