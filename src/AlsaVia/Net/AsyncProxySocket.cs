using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Principal;
using System.Security.Cryptography;

namespace AlsaVia.Net
{
    internal class AsyncProxySocket : ProxySocket
    {
        /// <summary>
        /// Socket listening for incoming data connections.
        /// </summary>
        private Socket listenSocket;

        public AsyncProxySocket()
        {
        }


        #region Asynchronous methods

        /// <summary>
        /// Runs the delegate in the background through a MethodAsyncResult. The methodName stored
        /// here must match the one the End method passes to EndRequest.
        /// </summary>
        private IAsyncResult BeginRequest(AsyncCallback asyncCallback, object state, string methodName, Delegate method, params object[] args)
        {
            MethodAsyncResult asyncResult;

            // A lone null argument arrives as a null params array. Replacing it with a one-element
            // array keeps the call at one argument, whose value is null.
            if (args == null)
            {
                args = new object[1];
            }

            asyncResult = new MethodAsyncResult(methodName, method, asyncCallback, state, args);
            asyncResult.Start();
            return asyncResult;
        }

        private object EndRequest(IAsyncResult asyncResult, string methodName)
        {
            MethodAsyncResult methodResult = asyncResult as MethodAsyncResult;
            object result;

            // The name check stops a result from one Begin method being finished by a different
            // End method.
            if (methodResult != null && methodResult.MethodName == methodName)
            {
                CompleteAsyncRequest(methodResult);
                // Failures come back as the result value rather than being thrown, so they are
                // rethrown here on the caller's thread.
                result = methodResult.WaitForResult();

                Exception exception = result as Exception;
                if (exception != null)
                {
                    ProxySocketException proxyException = exception as ProxySocketException;
                    if (proxyException != null)
                    {
                        // A new exception is thrown so the worker's exception stays attached as
                        // the inner exception, with its status and error code kept.
                        throw new ProxySocketException(proxyException.Message, proxyException.Status, proxyException.ErrorCode, proxyException);
                    }
                    throw new ProxySocketException("Asynchronous call exception.", ProxySocketExceptionStatus.AsyncError, exception);
                }
            }
            else
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
                    methodName), "asyncResult");
            }

            return result;
        }

        /// <summary>
        /// [Asynchronous method] Begins a connection to the specified port on the specified host.
        /// </summary>
        /// <param name="destinationHostName">The DNS name of the remote host to which you intend to connect.</param>
        /// <param name="destinationPort">The port number of the remote host to which you intend to connect.</param>
        /// <param name="asyncCallback">AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        /// <param name="state">A user-defined object containing information about the accept operation. This object is passed to the callback delegate when the operation is complete.</param>
        /// <returns>An IAsyncResult that references the asynchronous creation of the Socket.</returns>
        public override IAsyncResult BeginConnect(string destinationHostName, int destinationPort, AsyncCallback asyncCallback, object state)
        {
            // ConnectToHost ignores the address whenever the name is non-null.
            return BeginRequest(asyncCallback, state, "Connect", new ConnectDelegate(this.ConnectToHost), destinationHostName, IPAddress.None, destinationPort);
        }

        /// <summary>
        /// [Asynchronous method] Begins a connection to the specified end point.
        /// </summary>
        /// <param name="destinationEndPoint"></param>
        /// <param name="asyncCallback">AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        /// <param name="state">A user-defined object containing information about the accept operation. This object is passed to the callback delegate when the operation is complete.</param>
        /// <returns>An IAsyncResult that references the asynchronous creation of the Socket.</returns>
        public override IAsyncResult BeginConnect(IPEndPoint destinationEndPoint, AsyncCallback asyncCallback, object state)
        {
            // A null name makes ConnectToHost skip DNS and use the address as given. A null end
            // point throws here, before any request starts.
            return BeginRequest(asyncCallback, state, "Connect", new ConnectDelegate(this.ConnectToHost), null, destinationEndPoint.Address, destinationEndPoint.Port);
        }

        /// <summary>
        /// [Asynchronous method] Begin an asynchronous request for an incoming connection attempt.
        /// </summary>
        /// <param name="asyncCallback">AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        /// <param name="state">A user-defined object containing information about the accept operation. This object is passed to the callback delegate when the operation is complete.</param>
        /// <returns>An IAsyncResult that references the asynchronous creation of the Socket.</returns>
        public override IAsyncResult BeginAccept(AsyncCallback asyncCallback, object state)
        {
            return BeginRequest(asyncCallback, state, "Accept", new AcceptDelegate(this.AcceptConnection));
        }

        /// <summary>
        /// [Asynchronous method] Begin an asynchronous request to listen for incoming connections.
        /// </summary>
        /// <param name="controlSocket"></param>
        /// <param name="asyncCallback">AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        /// <param name="state">A user-defined object containing information about the accept operation. This object is passed to the callback delegate when the operation is complete.</param>
        /// <returns>An IAsyncResult that references the asynchronous creation of the Socket.</returns>
        public override IAsyncResult BeginListen(ProxySocket controlSocket, AsyncCallback asyncCallback, object state)
        {
            return BeginRequest(asyncCallback, state, "Listen", new ListenDelegate(this.CreateListener), controlSocket);
        }

        /// <summary>
        /// [Asynchronous method] Completes an asynchronous connection.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult that references the asynchronous creation of the Socket.</param>
        public override void EndConnect(IAsyncResult asyncResult)
        {
            EndRequest(asyncResult, "Connect"); // no return value to handle for connections
        }

        public override void EndAccept(IAsyncResult asyncResult)
        {
            EndRequest(asyncResult, "Accept");
        }

        public override IPEndPoint EndListen(IAsyncResult asyncResult)
        {
            return (IPEndPoint)EndRequest(asyncResult, "Listen");
        }


        #region Private internal methods

        internal void ConnectToHost(string serverName, IPAddress serverAddress, int serverPort)
        {
            IPEndPoint dest;

            if (serverName != null)
            {
                IPHostEntry hostEntry;

                //Resolve the destination host name via Dns:
                try
                {
                    hostEntry = Dns.GetHostEntry(serverName);
                }
                catch (Exception e)
                {
                    // Dns lookup failure                    
                    throw new ProxySocketException("Unable to resolve host name: " + e.Message, ProxySocketExceptionStatus.NameResolutionFailure, e);
                }

                // The socket is created for the resolved end point's address family, so both IPv4
                // and IPv6 targets work.
                dest = ToEndPoint(hostEntry, serverPort);
            }
            else
            {
                dest = new IPEndPoint(serverAddress, serverPort);
            }

            // Initialise proxy socket handling:
            InitialiseSocketControl(CreateSocket(dest.AddressFamily), true);

            //Perform a direct connection on the underlying socket:
            try
            {
                this.Socket.Connect(dest);
            }
            catch (SocketException e)
            {
                // The SocketException overload is used so the socket error details are carried
                // into the proxy exception.
                throw new ProxySocketException(e, ProxySocketExceptionStatus.ConnectFailure);
            }
            catch (Exception e)
            {
                throw new ProxySocketException(e.Message, ProxySocketExceptionStatus.ConnectFailure, e);
            }
        }

        /// <summary>
        /// The listener uses the control connection's local address and address family, so the data
        /// connection arrives on the same interface as the control connection.
        /// </summary>
        public IPEndPoint CreateListener(ProxySocket controlSocket)
        {
            try
            {
                IPEndPoint localEP = (IPEndPoint)controlSocket.Socket.LocalEndPoint;

                this.listenSocket = CreateSocket(localEP.AddressFamily);

                // portRange decides which local port is bound.
                this.portRange.Bind(this.listenSocket, localEP.Address);

                // Listen for incoming connections:
                this.listenSocket.Listen(0);

                // The bound end point is read back because the port is chosen while binding, not
                // known beforehand.
                return (IPEndPoint)this.listenSocket.LocalEndPoint;
            }
            catch (SocketException e)
            {
                // Only socket errors are wrapped here. Any other exception passes out unchanged.
                throw new ProxySocketException(e);
            }
        }

        /// <summary>
        /// CreateListener must have run first. Otherwise listenSocket is null. Accept blocks until
        /// one connection arrives.
        /// </summary>
        public void AcceptConnection()
        {
            try
            {
                Socket connSocket = this.listenSocket.Accept();
                this.InitialiseSocketControl(connSocket, false);

                // If Accept throws, this line is skipped, and the listener stays open until Close.
                this.listenSocket.Close(); // Close the listening socket, so the port can be re-bound to another listening socket, if needed.
            }
            catch (SocketException e)
            {
                throw new ProxySocketException(e);
            }
        }

        public override void Close()
        {
            base.Close();

            // The listener may never have been created. It may also have been closed already after
            // an accept, and closing it again does no harm.
            if (this.listenSocket != null)
                this.listenSocket.Close();
        }

        #endregion Private internal methods

        #endregion Asynchronous methods


        /// <summary>
        /// These signatures must match the order of the arguments given to BeginRequest, which
        /// passes them by position.
        /// </summary>
        private delegate void ConnectDelegate(string serverName, IPAddress serverAddress, int serverPort);

        private delegate void AcceptDelegate();

        private delegate IPEndPoint ListenDelegate(ProxySocket controlSocket);
    }
}
