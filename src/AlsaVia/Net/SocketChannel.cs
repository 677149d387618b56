/*
 * Wraps one WinRT socket, datagram or stream, chosen at construction, behind blocking Connect,
 * Send, Receive and Close calls. A single buffer of fixed capacity carries both outgoing and
 * incoming data. For datagrams, the MessageReceived handler fills that buffer under syncRoot and
 * signals messageReceived, and Receive waits on that signal. For streams, Receive reads into the
 * buffer directly. Connect must come before Send or Receive. Every blocking call turns Win32-style
 * HRESULT failures into ErrorCodeException and rethrows anything else unchanged.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace AlsaVia.Net
{
    internal class SocketChannel : System.IDisposable
    {
        /// <summary>
        /// This is 0x80070000. An HRESULT with all of these bits set is taken as a wrapped Win32
        /// error code.
        /// </summary>
        private const uint Win32ErrorMask = 2147942400u;

        /// <summary>
        /// Guards the shared buffer and the messageReceived signal between the socket's callback
        /// thread and Receive.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// Manual-reset, so a datagram stays flagged until Receive consumes it.
        /// </summary>
        private readonly System.Threading.ManualResetEvent messageReceived;

        private readonly Windows.Networking.Sockets.DatagramSocket datagramSocket;

        private readonly Windows.Networking.Sockets.StreamSocket streamSocket;

        private readonly Windows.Networking.HostName hostName;

        private readonly string serviceName;

        /// <summary>
        /// Its capacity is bufferSize. Send sets its Length to the outgoing size, and Receive
        /// clears the Length back to zero after the handler runs.
        /// </summary>
        private readonly Windows.Storage.Streams.IBuffer buffer;

        /// <summary>
        /// In milliseconds, as used by Task.Wait and WaitOne.
        /// </summary>
        private int timeout;

        public SocketChannel(string host, int port, int bufferSize, bool useStream, int timeout)
        {
            syncRoot = new object();
            messageReceived = new System.Threading.ManualResetEvent(false);
            hostName = new Windows.Networking.HostName(host);
            serviceName = port.ToString();
            // Exactly one of the two sockets is created; the other stays null, and every method
            // branches on that.
            if ((!useStream))
            {
                datagramSocket = new Windows.Networking.Sockets.DatagramSocket();
            }
            else
            {
                streamSocket = new Windows.Networking.Sockets.StreamSocket();
            }
            buffer = System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBuffer.Create(bufferSize);
            this.timeout = timeout;
        }

        public void Connect()
        {
            try {
                if ((datagramSocket != null))
                {
                    // Subscribing before the connect means the handler is in place before any
                    // datagram can be delivered.
                    datagramSocket.MessageReceived += OnMessageReceived;
                    CommonExtensions.WaitForCompletion(System.WindowsRuntimeSystemExtensions.AsTask(datagramSocket.ConnectAsync(hostName, serviceName)));
                }
                else
                {
                    System.Threading.Tasks.Task task = System.WindowsRuntimeSystemExtensions.AsTask(streamSocket.ConnectAsync(hostName, serviceName));
                    // If the connect does not finish within timeout, the socket is disposed and
                    // the timeout code 10060 is thrown. Otherwise WaitForCompletion surfaces any
                    // fault from the finished task.
                    if ((!task.Wait(timeout)))
                    {
                        streamSocket.Dispose();
                        throw new AlsaVia.Net.ErrorCodeException(10060);
                    }
                    CommonExtensions.WaitForCompletion(task);
                }
            }
            catch (System.Exception exception)
            {
                // Throws ErrorCodeException for Win32-style failures; for any other failure it
                // returns, and the bare throw then rethrows the original with its stack.
                ThrowIfSocketError(exception);
                throw;
            }
        }

        /// <summary>
        /// Turns Win32-style HRESULTs into ErrorCodeException and otherwise returns, so the caller
        /// rethrows the original exception. Task.Wait wraps failures in AggregateException, hence
        /// the unwrap.
        /// </summary>
        private void ThrowIfSocketError(System.Exception exception)
        {
            System.AggregateException aggregate = (exception as System.AggregateException);
            if ((aggregate != null))
            {
                // Only the first inner exception is examined.
                exception = aggregate.InnerException;
            }
            uint num = (uint)exception.HResult;
            if (((num & Win32ErrorMask) == Win32ErrorMask))
            {
                // Keeps the bits below the mask. For example, HResult 0x8007274C gives 0x274C,
                // which is 10060.
                int errorCode = (int)num - unchecked((int)Win32ErrorMask);
                throw new AlsaVia.Net.ErrorCodeException(errorCode);
            }
        }

        /// <summary>
        /// Runs on a socket callback thread. Each new datagram overwrites whatever is in the
        /// buffer, even if Receive has not read it yet.
        /// </summary>
        private void OnMessageReceived(Windows.Networking.Sockets.DatagramSocket sender, Windows.Networking.Sockets.DatagramSocketMessageReceivedEventArgs args)
        {
            lock (syncRoot)
            {
                using (Windows.Storage.Streams.DataReader dataReader = args.GetDataReader())
                {
                    // Anything beyond the buffer's capacity is left unread, so longer datagrams
                    // are cut short.
                    uint count = System.Math.Min(dataReader.UnconsumedBufferLength, buffer.Capacity);
                    Windows.Storage.Streams.IBuffer received = dataReader.ReadBuffer(count);
                    System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.CopyTo(received, 0, buffer, 0, received.Length);
                    // Setting Length makes the handler in Receive see only the bytes of this
                    // datagram.
                    buffer.Length = received.Length;
                }
                messageReceived.Set();
            }
        }

        /// <summary>
        /// Disposes whichever socket exists; the channel keeps no open or closed state of its own.
        /// </summary>
        public void Close()
        {
            if ((datagramSocket != null))
            {
                datagramSocket.Dispose();
            }
            if ((streamSocket != null))
            {
                streamSocket.Dispose();
            }
        }

        public void Send(byte[] data)
        {
            try {
                // The outgoing bytes overwrite the same buffer that Receive uses.
                buffer.Length = (uint)data.Length;
                System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.CopyTo(data, buffer);
                if ((datagramSocket != null))
                {
                    // For datagrams, an output stream to the remote host and port is opened for
                    // each send and disposed after the write.
                    using (Windows.Storage.Streams.IOutputStream outputStream = CommonExtensions.GetResult(System.WindowsRuntimeSystemExtensions.AsTask(datagramSocket.GetOutputStreamAsync(hostName, serviceName))))
                    {
                        CommonExtensions.GetResult(System.WindowsRuntimeSystemExtensions.AsTask(outputStream.WriteAsync(buffer)));
                    }
                }
                else
                {
                    CommonExtensions.GetResult(System.WindowsRuntimeSystemExtensions.AsTask(streamSocket.OutputStream.WriteAsync(buffer)));
                }
            }
            catch (System.Exception exception)
            {
                ThrowIfSocketError(exception);
                throw;
            }
        }

        void System.IDisposable.Dispose()
        {
            // Same as Close.
            Close();
        }

        /// <summary>
        /// The handler gets the shared buffer, which is valid only during the call, because its
        /// Length is reset afterwards and the next message overwrites it.
        /// </summary>
        public void Receive(System.Action<Windows.Storage.Streams.IBuffer> handler)
        {
            try {
                if ((datagramSocket != null))
                {
                    // Both timeout paths throw ErrorCodeException with the same code.
                    if ((!messageReceived.WaitOne(timeout)))
                    {
                        throw new AlsaVia.Net.ErrorCodeException(10060);
                    }
                    lock (syncRoot)
                    {
                        // The signal is reset inside the lock. A datagram arriving while the
                        // handler runs waits for the lock, then fills the buffer and sets the
                        // signal again for the next Receive.
                        messageReceived.Reset();
                        handler(buffer);
                        buffer.Length = 0;
                    }
                }
                else
                {
                    // Reads up to the buffer's full capacity from the stream.
                    System.Threading.Tasks.Task task = System.WindowsRuntimeSystemExtensions.AsTask(streamSocket.InputStream.ReadAsync(buffer, buffer.Capacity, Windows.Storage.Streams.InputStreamOptions.None));
                    if ((!task.Wait(timeout)))
                    {
                        throw new AlsaVia.Net.ErrorCodeException(10060);
                    }
                    // Surfaces a faulted read as an exception before the handler sees the buffer.
                    CommonExtensions.WaitForCompletion(task);
                    handler(buffer);
                    buffer.Length = 0;
                }
            }
            catch (System.Exception exception)
            {
                ThrowIfSocketError(exception);
                throw;
            }
        }
    }
}
