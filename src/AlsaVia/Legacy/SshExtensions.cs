using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ComponentModel;

using AlsaVia.Net;
using AlsaVia.TerminalEmulation;

namespace AlsaVia.Legacy
{
    /// <summary>
    /// Provides extension methods for the <see cref="Ssh"/> class.
    /// </summary>
    public static class SshExtensions
    {
        #region Connect / Disconnect

        /// <summary>
        /// Initiates an asynchronous connect operation to the specified server on a well-known port.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="serverName">The server name.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndConnect method.</returns>
        public static IAsyncResult BeginConnect(this Ssh instance, string serverName, AsyncCallback callback, object state)
        {
            // Only the server name is passed on, so the port is chosen by the Core method rather
            // than by this wrapper; the overload taking serverPort is the one to use for a
            // non-standard port.
            return instance.BeginConnect(serverName, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous connect operation to a remote host.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="serverName">Server name.</param>
        /// <param name="serverPort">Server port.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndConnect method.</returns>
        public static IAsyncResult BeginConnect(this Ssh instance, string serverName, int serverPort, AsyncCallback callback, object state)
        {
            // Forwards the port unchanged, so any range check on serverPort happens in the Core
            // method and not here.
            return instance.BeginConnectWithPort(serverName, serverPort, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous connect operation to a remote host.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="serverName">Server name.</param>
        /// <param name="serverPort">Server port.</param>
        /// <param name="parameters">Parameters to connect to the server.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndConnect method.</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.")]
        public static IAsyncResult BeginConnect(this Ssh instance, string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
        {
            // Kept callable for existing callers, but hidden from the editor and marked obsolete;
            // the parameters passed here are handed to the Core method directly, apart from the
            // Settings.SshParameters path that the obsolete message points to.
            return instance.BeginConnectWithParameters(serverName, serverPort, parameters, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous connect operation started with a call to BeginConnect.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        public static void EndConnect(this Ssh instance, IAsyncResult asyncResult)
        {
            // Every Begin method in this class returns the IAsyncResult from its Core counterpart,
            // so the matching End method must receive that same object; an IAsyncResult from
            // another operation or another instance is passed through here without any check.
            instance.EndConnect(asyncResult);
        }

        /// <summary>
        /// Initiates an asynchronous disconnect operation.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndDisconnect method.</returns>
        public static IAsyncResult BeginDisconnect(this Ssh instance, AsyncCallback callback, object state)
        {
            // Disconnect follows the same pairing rule as connect: the returned result is meant
            // for EndDisconnect on this same instance.
            return instance.BeginDisconnect(callback, state);
        }

        /// <summary>
        /// Ends an asynchronous disconnect operation started with a call to BeginDisconnect.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        public static void EndDisconnect(this Ssh instance, IAsyncResult asyncResult)
        {
            // Any failure of the disconnect surfaces from the Core method when this End call is
            // made, not from BeginDisconnect.
            instance.EndDisconnect(asyncResult);
        }

        #endregion

        #region Login

        /// <summary>
        /// Initiates an asynchronous login operation to the server.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndLogin method.</returns>
        /// <remarks>The AuthenticationRequest event must be registered before calling BeginLogin.</remarks>
        public static IAsyncResult BeginLogin(this Ssh instance, AsyncCallback callback, object state)
        {
            // This overload supplies no credentials, so the remarks require the
            // AuthenticationRequest event to be registered before the call; the matching error
            // text in SshErrorMessages covers the case where it is not.
            return instance.BeginLogin(callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous login operation to the server.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="userName">User name.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndLogin method.</returns>
        public static IAsyncResult BeginLogin(this Ssh instance, string userName, AsyncCallback callback, object state)
        {
            // Only a user name is given, so any further credentials are left to the Core method to
            // obtain.
            return instance.BeginLoginWithUser(userName, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous login operation to the server.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="userName">User name.</param>
        /// <param name="password">User password.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndLogin method.</returns>
        public static IAsyncResult BeginLogin(this Ssh instance, string userName, string password, AsyncCallback callback, object state)
        {
            // Password login forwards both values untouched; any empty or null handling belongs to
            // the Core method.
            return instance.BeginLoginWithPassword(userName, password, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous login operation to the server.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="userName">User name.</param>
        /// <param name="privateKey">User's private key.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndLogin method.</returns>
        public static IAsyncResult BeginLogin(this Ssh instance, string userName, SshPrivateKey privateKey, AsyncCallback callback, object state)
        {
            // Key-based login forwards the private key object as given; this wrapper does not
            // inspect or load it.
            return instance.BeginLoginWithKey(userName, privateKey, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous login operation to the server.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="userName">User name.</param>
        /// <param name="password">User password.</param>
        /// <param name="privateKey">User's private key.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndLogin method.</returns>
        public static IAsyncResult BeginLogin(this Ssh instance, string userName, string password, SshPrivateKey privateKey, AsyncCallback callback, object state)
        {
            // Both password and key are forwarded together, which lets the Core method use either;
            // the SshErrorMessages text says at least one of them must be specified.
            return instance.BeginLoginCore(userName, password, privateKey, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous login operation to the server.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="credentials">GSSAPI credentials.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndLogin method.</returns>
        public static IAsyncResult BeginLogin(this Ssh instance, SshGssApiCredentials credentials, AsyncCallback callback, object state)
        {
            // GSSAPI login takes no user name here; the SshErrorMessages text notes that a target
            // host name is needed for GSSAPI authentication.
            return instance.BeginLoginGssApi(credentials, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous login operation started with a call to BeginLogin.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        public static void EndLogin(this Ssh instance, IAsyncResult asyncResult)
        {
            // All BeginLogin overloads end here, whichever credentials they started with.
            instance.EndLogin(asyncResult);
        }
        #endregion

        #region StartOutgoingTunnel

        /// <summary>
        /// Initiates an asynchronous operation that starts an outgoing tunnel.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="localEndPoint">Local client's listening end-point.</param>
        /// <param name="targetEndPoint">Remote end-point of the destination the remote host should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartOutgoingTunnel method.</returns>
        public static IAsyncResult BeginStartOutgoingTunnel(this Ssh instance, IPEndPoint localEndPoint, IPEndPoint targetEndPoint, AsyncCallback callback, object state)
        {
            // Outgoing tunnels listen on the local end-point and have the remote host connect to
            // the target; both end-points are passed as given.
            return instance.BeginStartOutgoingTunnel(localEndPoint, targetEndPoint, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an outgoing tunnel.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="localHostName">Local client's listening host name.</param>
        /// <param name="localPort">Local client's listening port.</param>
        /// <param name="targetHostName">Host name of the destination the remote host should connect to via the established tunnel.</param>
        /// <param name="targetPort">Port number of the destination the remote host should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartOutgoingTunnel method.</returns>
        public static IAsyncResult BeginStartOutgoingTunnel(this Ssh instance, string localHostName, int localPort, string targetHostName, int targetPort, AsyncCallback callback, object state)
        {
            // The host-name overload forwards names and ports unchanged, so name resolution and
            // port validation are up to the Core method.
            return instance.BeginStartOutgoingTunnelByName(localHostName, localPort, targetHostName, targetPort, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an outgoing tunnel.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="localEndPoint">Local client's listening end-point.</param>
        /// <param name="targetHostName">Host name of the destination the remote host should connect to via the established tunnel.</param>
        /// <param name="targetPort">Port number of the destination the remote host should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartOutgoingTunnel method.</returns>
        public static IAsyncResult BeginStartOutgoingTunnel(this Ssh instance, IPEndPoint localEndPoint, string targetHostName, int targetPort, AsyncCallback callback, object state)
        {
            // Mixed overload: the local side is an end-point, the target side a host name and
            // port.
            return instance.BeginStartOutgoingTunnelCore(localEndPoint, targetHostName, targetPort, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that started an outgoing tunnel with a call to BeginStartOutgoingTunnel.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns>Established SSH tunnel.</returns>
        public static SshTunnel EndStartOutgoingTunnel(this Ssh instance, IAsyncResult asyncResult)
        {
            // Returns the tunnel created by whichever BeginStartOutgoingTunnel overload produced
            // this asyncResult.
            return instance.EndStartOutgoingTunnel(asyncResult);
        }

        #endregion

        #region StartIncomingTunnel

        /// <summary>
        /// Initiates an asynchronous operation that creates an incoming tunnel from the server to the client.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="remoteEndPoint">IP address and port on which the server should listen for incoming connections.</param>
        /// <param name="targetEndPoint">Local host address and port number the remote socket should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartIncomingTunnel method.</returns>
        public static IAsyncResult BeginStartIncomingTunnel(this Ssh instance, IPEndPoint remoteEndPoint, IPEndPoint targetEndPoint, AsyncCallback callback, object state)
        {
            // Incoming tunnels reverse the direction: the server listens on remoteEndPoint and
            // connects back through the tunnel to targetEndPoint on the client side.
            return instance.BeginStartIncomingTunnel(remoteEndPoint, targetEndPoint, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an incoming tunnel from the server to the client.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="remoteAddress">Remote address on which the server should listen for incoming connections.</param>
        /// <param name="remotePort">Remote port on which the server should listen for incoming connections.</param>
        /// <param name="targetEndPoint">Local host address and port number the remote socket should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartIncomingTunnel method.</returns>
        public static IAsyncResult BeginStartIncomingTunnel(this Ssh instance, string remoteAddress, int remotePort, IPEndPoint targetEndPoint, AsyncCallback callback, object state)
        {
            // The remote address is a string here, so the Core method decides how the server
            // should interpret it.
            return instance.BeginStartIncomingTunnelByAddress(remoteAddress, remotePort, targetEndPoint, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an incoming tunnel from the server to the client.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="remoteEndPoint">Remote address and port on which the server should listen for incoming connections.</param>
        /// <param name="targetHostName">Local host name the remote socket should connect to via the established tunnel.</param>
        /// <param name="targetPort">Local port number the remote socket should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartIncomingTunnel method.</returns>
        public static IAsyncResult BeginStartIncomingTunnel(this Ssh instance, IPEndPoint remoteEndPoint, string targetHostName, int targetPort, AsyncCallback callback, object state)
        {
            // The target is named by host and port, and the remote side by an end-point.
            return instance.BeginStartIncomingTunnelToHost(remoteEndPoint, targetHostName, targetPort, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an incoming tunnel from the server to the client.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="remoteAddress">Remote address on which the server should listen for incoming connections.</param>
        /// <param name="remotePort">Remote port on which the server should listen for incoming connections.</param>
        /// <param name="targetHostName">Local host name the remote socket should connect to via the established tunnel.</param>
        /// <param name="targetPort">Local port number the remote socket should connect to via the established tunnel.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartIncomingTunnel method.</returns>
        public static IAsyncResult BeginStartIncomingTunnel(this Ssh instance, string remoteAddress, int remotePort, string targetHostName, int targetPort, AsyncCallback callback, object state)
        {
            // All four values are forwarded as strings and ints with no checks in this wrapper.
            return instance.BeginStartIncomingTunnelCore(remoteAddress, remotePort, targetHostName, targetPort, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that started an incoming tunnel with a call to BeginStartIncomingTunnel.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns>Established SSH tunnel.</returns>
        public static SshTunnel EndStartIncomingTunnel(this Ssh instance, IAsyncResult asyncResult)
        {
            // An SshErrorMessages text says an incoming tunnel cannot be set up once a custom
            // ForwardingRequest handler is registered; such a failure would surface from this
            // call.
            return instance.EndStartIncomingTunnel(asyncResult);
        }
        #endregion

        #region StartCommand

        /// <summary>
        /// Initiates an asynchronous operation that sends a command to the server to be executed and returns a terminal emulation object to interact with. 
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="command">Command to execute.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartCommand method.</returns>
        public static IAsyncResult BeginStartCommand(this Ssh instance, string command, AsyncCallback callback, object state)
        {
            // StartCommand gives back an interactive Shell for the command, whereas RunCommand
            // only collects its output.
            return instance.BeginStartCommand(command, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that started a command execution with a call to BeginStartCommand.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns><see cref="Shell"/> instance for interacting with the command.</returns>
        public static Shell EndStartCommand(this Ssh instance, IAsyncResult asyncResult)
        {
            // The returned Shell stays open for interaction, so the caller takes responsibility
            // for it.
            return instance.EndStartCommand(asyncResult);
        }

        /// <summary>
        /// Initiates an asynchronous operation that sends a command to the server to be executed and reads the result.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="command">Command to execute.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndRunCommand method.</returns>
        public static IAsyncResult BeginRunCommand(this Ssh instance, string command, AsyncCallback callback, object state)
        {
            // Use this instead of StartCommand when only the final output text is needed.
            return instance.BeginRunCommand(command, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that reads results of an executed command, that started executing with a call to BeginRunCommand.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns>Output of the executed command.</returns>
        public static string EndRunCommand(this Ssh instance, IAsyncResult asyncResult)
        {
            // Returns the command output as one string once the operation ends.
            return instance.EndRunCommand(asyncResult);
        }
        #endregion

        #region StartShell / StartScripting

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="mode">Terminal emulation mode to enable.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartShell method.</returns>
        public static IAsyncResult BeginStartShell(this Ssh instance, ShellMode mode, AsyncCallback callback, object state)
        {
            // The mode is forwarded unchanged; the resulting Shell is picked up with
            // EndStartShell.
            return instance.BeginStartShell(mode, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that started an interactive shell with a call to BeginStartShell.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns><see cref="Shell"/> instance for interacting with the shell.</returns>
        public static Shell EndStartShell(this Ssh instance, IAsyncResult asyncResult)
        {
            // Only results from BeginStartShell belong here; scripting and virtual terminal
            // sessions have their own End methods.
            return instance.EndStartShell(asyncResult);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartScripting method.</returns>
        public static IAsyncResult BeginStartScripting(this Ssh instance, AsyncCallback callback, object state)
        {
            // With no command or options, every default is left to the Core method.
            return instance.BeginStartScripting(callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="command">Optional command line to execute.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartScripting method.</returns>
        public static IAsyncResult BeginStartScripting(this Ssh instance, string command, AsyncCallback callback, object state)
        {
            // The command is optional, so a null value is forwarded as it is.
            return instance.BeginStartScriptingWithCommand(command, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="options">Terminal options.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartScripting method.</returns>
        public static IAsyncResult BeginStartScripting(this Ssh instance, TerminalOptions options, AsyncCallback callback, object state)
        {
            // Terminal options are forwarded without a command line.
            return instance.BeginStartScriptingWithOptions(options, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="command">Optional command line to execute.</param>
        /// <param name="options">Terminal options.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartScripting method.</returns>
        public static IAsyncResult BeginStartScripting(this Ssh instance, string command, TerminalOptions options, AsyncCallback callback, object state)
        {
            // Command and options are both forwarded; the terminal size is left to the Core
            // default.
            return instance.BeginStartScriptingWithCommandAndOptions(command, options, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="command">Optional command line to execute.</param>
        /// <param name="options">Terminal options.</param>
        /// <param name="columns">Number of columns of the terminal.</param>
        /// <param name="rows">Number of rows of the terminal.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartScripting method.</returns>
        public static IAsyncResult BeginStartScripting(this Ssh instance, string command, TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
        {
            // Columns and rows are forwarded without range checks in this wrapper.
            return instance.BeginStartScriptingCore(command, options, columns, rows, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that started an interactive shell with a call to BeginStartScripting.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns><see cref="Scripting"/> instance for interacting with the terminal.</returns>
        public static Scripting EndStartScripting(this Ssh instance, IAsyncResult asyncResult)
        {
            // Returns a Scripting object, not a Shell, so the result must be paired with a
            // BeginStartScripting overload.
            return instance.EndStartScripting(asyncResult);
        }
        #endregion

        #region StartVirtualTerminal

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartVirtualTerminal method.</returns>
        public static IAsyncResult BeginStartVirtualTerminal(this Ssh instance, AsyncCallback callback, object state)
        {
            // Defaults for options and size are chosen by the Core method.
            return instance.BeginStartVirtualTerminal(callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="options">Virtual terminal options.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartVirtualTerminal method.</returns>
        public static IAsyncResult BeginStartVirtualTerminal(this Ssh instance, TerminalOptions options, AsyncCallback callback, object state)
        {
            // Options are forwarded and the terminal size is left at the Core default.
            return instance.BeginStartVirtualTerminalWithOptions(options, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous operation that starts an interactive shell from the server and returns a terminal emulation object to interact with.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="options">Virtual terminal options.</param>
        /// <param name="columns">Number of columns of the terminal.</param>
        /// <param name="rows">Number of rows of the terminal.</param>
        /// <param name="callback">AsyncCallback.</param>
        /// <param name="state">User defined state.</param>
        /// <returns>AsyncResult that can be passed to the EndStartVirtualTerminal method.</returns>
        public static IAsyncResult BeginStartVirtualTerminal(this Ssh instance, TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
        {
            // Size is given explicitly here; zero or negative values are not checked in this
            // wrapper.
            return instance.BeginStartVirtualTerminalCore(options, columns, rows, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous operation that started an interactive shell with a call to BeginStartVirtualTerminal.
        /// </summary>
        /// <param name="instance"><see cref="Ssh"/> instance.</param>
        /// <param name="asyncResult">The reference to the pending asynchronous request.</param>
        /// <returns><see cref="VirtualTerminal"/> instance for interacting with the terminal.</returns>
        public static VirtualTerminal EndStartVirtualTerminal(this Ssh instance, IAsyncResult asyncResult)
        {
            // Returns a VirtualTerminal, and only accepts results from the
            // BeginStartVirtualTerminal overloads.
            return instance.EndStartVirtualTerminal(asyncResult);
        }
        #endregion
    }
}
