/*
 * Accepts one incoming stream connection on a given IPv4 address. ListenOn makes a fresh listener,
 * binds it and blocks until the bind finishes. The first ConnectionReceived event then disposes
 * that listener, keeps the accepted socket and sets a manual-reset event, which stays signalled
 * afterwards.
 */
using System;

namespace AlsaVia.Net
{
    internal class ConnectionListener
    {
        private readonly Windows.Networking.Sockets.StreamSocketListener listener;

        private readonly System.Threading.ManualResetEvent connectionReceived;

        private Windows.Networking.Sockets.StreamSocket socket;

        private ConnectionListener()
        {
            listener = new Windows.Networking.Sockets.StreamSocketListener();
            listener.ConnectionReceived += OnConnectionReceived;
            connectionReceived = new System.Threading.ManualResetEvent(false);
        }

        private void OnConnectionReceived(Windows.Networking.Sockets.StreamSocketListener sender, Windows.Networking.Sockets.StreamSocketListenerConnectionReceivedEventArgs args)
        {
            // Disposing the listener on the first connection stops it from accepting any later
            // ones.
            sender.Dispose();
            socket = args.Socket;
            connectionReceived.Set();
        }

        /// <summary>
        /// Returns a new listener instead of binding this instance.
        /// </summary>
        public ConnectionListener ListenOn(AlsaVia.Net.IPv4Address address)
        {
            ConnectionListener result = new ConnectionListener();
            // An empty service name lets the system choose the local port.
            CommonExtensions.WaitForCompletion(System.WindowsRuntimeSystemExtensions.AsTask(result.listener.BindEndpointAsync(new Windows.Networking.HostName(address.ToString()), "")));
            return result;
        }
    }
}
