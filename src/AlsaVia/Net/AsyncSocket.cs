/*
 * Wraps a Socket so that at most one asynchronous receive is outstanding, and ends every receive,
 * successful or failed, with one callback call taking a SocketException (null on success) and a
 * byte count. BeginReceive sets the pending flag and stores the callback under a lock on the
 * socket, then starts the socket receive with OnReceive as its completion. A failure to start
 * completes at once. OnReceive turns the EndReceive outcome into the same pair, and
 * CompleteReceive clears the state before calling back. Send, Shutdown and Close pass straight
 * through.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
    /// <summary>
    /// Wrapper around Socket class that allows a single receive operation at the time.
    /// </summary>
    internal class AsyncSocket
    {
        private readonly Socket socket;

        /// <summary>
        /// Set by BeginReceive and cleared by CompleteReceive; a second BeginReceive while it is
        /// set throws.
        /// </summary>
        private bool receivePending;
        private Action<SocketException, int> receiveCallback;

        public AsyncSocket(Socket socket)
        {
            this.socket = socket;
        }

        public EndPoint LocalEndPoint
        {
            get
            {
                return socket.LocalEndPoint;
            }
        }

        public EndPoint RemoteEndPoint
        {
            get
            {
                return socket.RemoteEndPoint;
            }
        }

        public void Send(byte[] buffer, int offset, int count)
        {
            socket.Send(buffer, offset, count, SocketFlags.None);
        }

        /// <summary>
        /// Clears the callback and flag before invoking it, so the callback can start the next
        /// receive; this runs outside the lock.
        /// </summary>
        private void CompleteReceive(SocketException error, int bytesRead)
        {
            Action<SocketException, int> action = receiveCallback;
            receiveCallback = null;
            receivePending = false;
            action(error, bytesRead);
        }

        /// <summary>
        /// Any exception from EndReceive becomes a SocketException with zero bytes: a disposed
        /// socket gets code 10058, and other non-socket exceptions get -1.
        /// </summary>
        private void OnReceive(IAsyncResult asyncResult)
        {
            int bytesRead;
            SocketException socketException;

            try
            {
                bytesRead = socket.EndReceive(asyncResult);
                socketException = null;
            }
            catch (ObjectDisposedException)
            {
                bytesRead = 0;
                socketException = new SocketException(10058);
            }
            catch (SocketException ex)
            {
                bytesRead = 0;
                socketException = ex;
            }
            catch (Exception)
            {
                bytesRead = 0;
                socketException = new SocketException(-1);
            }
            CompleteReceive(socketException, bytesRead);
        }

        public void BeginReceive(byte[] buffer, int offset, int count, Action<SocketException, int> callback)
        {
            SocketException arg;
            // Locking on the socket makes the pending check and the setting of the flag atomic
            // across threads.
            lock (socket)
            {
                if (receivePending)
                {
                    throw new InvalidOperationException("Receive operation is already pending.");
                }
                receivePending = true;
                receiveCallback = callback;
                try
                {
                    socket.BeginReceive(buffer, offset, count, SocketFlags.None, OnReceive, null);
                    arg = null;
                }
                catch (ObjectDisposedException)
                {
                    arg = new SocketException(10058);
                }
                catch (SocketException ex)
                {
                    arg = ex;
                }
                catch (Exception)
                {
                    arg = new SocketException(-1);
                }
            }
            // A start failure reaches the same callback, with zero bytes, after the lock is
            // released.
            if (arg != null)
            {
                CompleteReceive(arg, 0);
            }
        }

        public void Shutdown(SocketShutdown how)
        {
            socket.Shutdown(how);
        }

        public void Close()
        {
            socket.Close();
        }
    }
}
