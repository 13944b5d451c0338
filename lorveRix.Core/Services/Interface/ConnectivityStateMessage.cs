using MvvmCross.Plugin.Messenger;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// Published when the network or the portal is found lost or back.
    /// </summary>
    public class ConnectivityStateMessage : MvxMessage
    {
        public ConnectivityStateMessage(object sender, bool isConnected) : base(sender)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; private set; }
    }
}
