using AlsaVia;
using AlsaVia.Net;
using AlsaVia.TerminalEmulation;
using AlsaVia.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlsaVia.Net
{
  /// <summary>
  /// Represents a TELNET client.
  /// </summary>
  public class Telnet : ISslCertificateHandler, IShellChannelFactory, IVerboseLoggerOwner
  {
    /// <summary>
    /// The default port for TELNET servers.
    /// </summary>
    public const int DefaultPort = 23;

    internal const string ProtocolName = "Telnet";

    private const int DefaultColumns = 80;
    private const int DefaultRows = 25;

    private readonly string hostName;
    private readonly int port;
    private readonly SslMode sslMode;

    private ForwardingLogger logWriter;
    private ISocketFactory socketFactory;
    private int timeout = 60000;

    private TelnetSettings settings;

    private AsyncOperationResult pendingOperation;
    private AsyncOperationRunner operationRunner;
    private bool asyncInProgress;
    private readonly object syncObj = new object();

    /// <summary>
    /// Creates a new instance of Telnet object, using specified host name.
    /// </summary>
    /// <param name="serverName">The host name of TELNET server.</param>
    public Telnet(string serverName)
      : this(serverName, DefaultPort, SslMode.None)
    {
    }

    /// <summary>
    /// Creates a new instance of Telnet object, using specified host name and TCP port number.
    /// </summary>
    /// <param name="serverName">The host name of TELNET server.</param>
    /// <param name="serverPort">The TCP port number of TELNET server.</param>
    public Telnet(string serverName, int serverPort)
      : this(serverName, serverPort, SslMode.None)
    {
    }

    /// <summary>
    /// Creates a new instance of Telnet object, using specified host name and SSL/TLS mode.
    /// </summary>
    /// <param name="serverName">The host name of TELNET server.</param>
    /// <param name="security">The requested SSL/TLS mode.</param>
    public Telnet(string serverName, SslMode security)
      : this(serverName, DefaultPort, security)
    {
    }

    /// <summary>
    /// Creates a new instance of Telnet object, using specified host name, TCP port number and SSL/TLS mode.
    /// </summary>
    /// <param name="serverName">The host name of TELNET server.</param>
    /// <param name="serverPort">The TCP port number of TELNET server.</param>
    /// <param name="security">The requested SSL/TLS mode.</param>
    public Telnet(string serverName, int serverPort, SslMode security)
    {
      // Fails before any argument is checked, so an unsupported platform is reported even when the
      // host name or port is also bad.
      SystemUtilities.ThrowIfUnsupportedPlatform();

      if (serverName == null)
        throw new ArgumentNullException("serverName", "Hostname cannot be null.");

      // The name is trimmed before the empty and validity checks, so a name of only spaces is
      // rejected as empty and the stored HostName never has surrounding whitespace.
      serverName = serverName.Trim();
      if (serverName.Length == 0)
        throw new ArgumentException("Hostname cannot be empty.", "serverName");

      if (!ProxySocket.IsValidHost(serverName))
        throw new ArgumentException("Hostname is invalid.", "serverName");

      // Valid ports run from 1 to IPEndPoint.MaxPort (65535); zero and negative values are
      // rejected.
      if (serverPort < 1 || serverPort > System.Net.IPEndPoint.MaxPort)
        throw ArgumentHelper.CreateOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

      // Only the three known modes pass; a value cast from an integer outside the enum throws here
      // rather than reaching the channel code.
      switch (security)
      {
        case SslMode.None:
        case SslMode.Explicit:
        case SslMode.Implicit:
          break;
        default:
          throw ArgumentHelper.CreateOutOfRangeException("security", security, "Invalid enum value.");
      }

      hostName = serverName;
      port = serverPort;
      sslMode = security;
      settings = new TelnetSettings();

      logWriter = new ForwardingLogger();
    }

    internal IVerboseLogger InternalLogger
    {
      get { return logWriter; }
    }

    #region Asynchronous calls

    /// <summary>
    /// Static entry point for every Begin call. With an instance, the call goes through the locked
    /// overload that allows one pending operation; with a null instance, the invocation starts
    /// unguarded.
    /// </summary>
    private static IAsyncResult BeginAsyncCall(bool pollingMode, Telnet telnet, OperationKind operation, AsyncCallback callback,
      object state, params object[] parameters)
    {
      if (telnet != null)
        return telnet.BeginAsyncCall(pollingMode, operation, callback, state, parameters);

      AsyncOperationResult ar;
      ar = new AsyncOperationResult(pollingMode, new AsyncOperationResult.OperationCallback(ExecuteAsync), null, operation, null, callback,
        state, parameters);

      ar.Start();

      return ar;
    }

    private IAsyncResult BeginAsyncCall(bool pollingMode, OperationKind operation, AsyncCallback callback,
      object state, params object[] parameters)
    {
      // The check and the setting of both flags happen under one lock, so two threads cannot both
      // start an operation on the same object.
      lock (syncObj)
      {
        // Only one asynchronous operation may be pending per Telnet object until its End call
        // clears the flags.
        if (asyncInProgress || pendingOperation != null)
          throw new TelnetException("Another operation is pending.");

        var ar = new AsyncOperationResult(pollingMode, new AsyncOperationResult.OperationCallback(ExecuteAsync), this, operation, null, callback,
          state, parameters);

        asyncInProgress = true;
        pendingOperation = ar;

        // The runner is created before Start so that events raised during the operation can be
        // marshalled through it by Notify.
        operationRunner = new AsyncOperationRunner();

        try
        {
          ar.Start();
          return ar;
        }
        catch
        {
          // If Start throws, only the runner is dropped. asyncInProgress and pendingOperation stay
          // set, so later Begin calls on this object will report another operation as pending.
          operationRunner = null;
          throw;
        }
      }
    }

    /// <summary>
    /// Gets the result and any captured error without throwing. It also releases the instance's
    /// pending-operation state so a new operation can begin.
    /// </summary>
    private static object EndAsyncCall(IAsyncResult ar, Telnet telnet, string methodName, out Exception error,
      params Enum[] validOperations)
    {
      var asyncResult = AsyncOperationResult.Finish(ar, telnet, methodName, validOperations);

      if (telnet != null)
      {
        // The cleanup runs under the same lock that BeginAsyncCall uses, so a new Begin cannot see
        // half-cleared state.
        lock (telnet.syncObj)
        {
          if (telnet.operationRunner != null)
            telnet.operationRunner.Dispose();
          telnet.pendingOperation = null;
          telnet.asyncInProgress = false;
          telnet.operationRunner = null;
        }
      }

      error = asyncResult.Error;
      return asyncResult.Result;
    }

    /// <summary>
    /// Throwing form of EndAsyncCall used by the End methods. Errors always surface as
    /// TelnetException: a TelnetException is rewrapped with its message and status, and any other
    /// error is wrapped with UnknownError status.
    /// </summary>
    private static object EndAsyncCall(IAsyncResult ar, Telnet telnet, string methodName,
      params Enum[] validOperations)
    {
      Exception ex;

      var result = EndAsyncCall(ar, telnet, methodName, out ex, validOperations);

      if (ex != null)
      {
        var telnetEx = ex as TelnetException;
        if (telnetEx != null)
          throw new TelnetException(telnetEx.Message, telnetEx, telnetEx.Status);
        else
          throw new TelnetException("Asynchronous call exception.", ex, NetConnectionExceptionStatus.UnclassifiableError);
      }

      return result;
    }

    /// <summary>
    /// Always returns false, so TaskMethodAsync never reads Task.Exception after completion.
    /// </summary>
    private static bool IsPollable(object instance, OperationKind operationType)
    {
      return false;
    }

    /// <summary>
    /// While an asynchronous operation owns a runner, handlers run through PostEventAndWait,
    /// which blocks the worker until the handler returns, unless Settings asks for events on the
    /// current thread. Without a runner, handlers run directly.
    /// </summary>
    private void Notify<T>(AlsaVia.Threading.EventCallback<T> eventHandler, T sender)
      where T : EventArgs
    {
      if (operationRunner != null && !Settings.RaiseEventsFromCurrentThread)
        operationRunner.PostEventAndWait(eventHandler, sender);
      else
        eventHandler(sender);
    }
    #endregion

    #region ISslCertificateHandler implementation

    private EventHandler<SslCertificateValidationEventArgs> validatingCertificate;

    /// <summary>
    /// Occurs when server certificate needs to be validated.
    /// </summary>
    public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate
    {
      add
      {
        EventHandler<SslCertificateValidationEventArgs> @new;
        EventHandler<SslCertificateValidationEventArgs> original;
        // Lock-free add: retries until no other thread has swapped the delegate between the read
        // and the CompareExchange, so concurrent subscriptions are not lost.
        do
        {
          original = validatingCertificate;
          @new = (EventHandler<SslCertificateValidationEventArgs>)Delegate.Combine(original, value);
        }
        while (Interlocked.CompareExchange(ref validatingCertificate, @new, original) != original);
      }
      remove
      {
        EventHandler<SslCertificateValidationEventArgs> @new;
        EventHandler<SslCertificateValidationEventArgs> original;
        // Same compare-and-swap retry as add, so concurrent removals are not lost.
        do
        {
          original = validatingCertificate;
          @new = (EventHandler<SslCertificateValidationEventArgs>)Delegate.Remove(original, value);
        }
        while (Interlocked.CompareExchange(ref validatingCertificate, @new, original) != original);
      }
    }

    SslSettings ISslCertificateHandler.SecurityOptions
    {
      get { return Settings; }
    }

    bool ISslCertificateHandler.AllowsSsl
    {
      // Reads as true only while at least one ValidatingCertificate handler is attached.
      get { return validatingCertificate != null; }
    }

    private void OnValidatingCertificate(SslCertificateValidationEventArgs e)
    {
      // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it between the
      // check and the call.
      var handler = validatingCertificate;
      if (handler != null)
        handler(this, e);
    }

    void ISslCertificateHandler.ValidateCertificate(SslCertificateValidationEventArgs e)
    {
      // With no handlers attached, nothing is raised and the event args are left as the caller set
      // them.
      if (((ISslCertificateHandler)this).AllowsSsl)
        Notify<SslCertificateValidationEventArgs>(OnValidatingCertificate, e);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the host name of TELNET server.
    /// </summary>
    public string HostName
    {
      get { return hostName; }
    }

    /// <summary>
    /// Gets the TCP port number of TELNET server.
    /// </summary>
    public int Port
    {
      get { return port; }
    }

    /// <summary>
    /// Gets or sets verbose information logger used for logging network activity.
    /// </summary>
    public IVerboseLogger LogWriter
    {
      get { return logWriter.Logger; }
      set { logWriter.Logger = value; }
    }

    /// <summary>
    /// Gets or sets the proxy settings.
    /// </summary>
    public NetProxy Proxy
    {
      get
      {
        lock (syncObj)
        {
          // The first read creates a default NetProxy. If a custom ISocketFactory was set through
          // SetSocketFactory, the "as" cast makes this getter return null.
          if (socketFactory == null)
            socketFactory = new NetProxy();

          return socketFactory as NetProxy;
        }
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");

        lock (syncObj)
          socketFactory = value;
      }
    }

    /// <summary>
    /// Sets a custom socket factory.
    /// </summary>
    /// <param name="factory">Specifies an ISocketFactory instance.</param>
    public void SetSocketFactory(ISocketFactory factory)
    {
      // Null is accepted here, unlike in the Proxy setter; the shell and channel are then built
      // with a null factory.
      lock (syncObj)
        socketFactory = factory;
    }

    /// <summary>
    /// Gets or sets the network operation timeout of TELNET objects in milliseconds.
    /// Network operation means all methods that communicate with server.
    /// Use -1 or 0 for infinite timeout. Minimal valid timeout is 1000 ms, lower positive values are set to 1000 ms.
    /// Default value is 60000 ms.
    /// </summary>
    public int Timeout
    {
      // Infinite is stored as -1 by the setter; Int32.MaxValue is also reported as -1.
      get { return timeout == Int32.MaxValue ? -1 : timeout; }
      set
      {
        // Examples: -1 or 0 gives -1 (infinite), 500 gives 1000, 1500 stays 1500, and -2 throws.
        if (value < -1)
          throw ArgumentHelper.CreateOutOfRangeException("value", value, "Timeout is out of range of valid values.");
        else if (value < 1)
          timeout = -1;
        else if (value < 1000)
          timeout = 1000;
        else
          timeout = value;
      }
    }

    /// <summary>
    /// Gets or sets the SSL/TLS settings of Telnet object.
    /// </summary>
    public TelnetSettings Settings
    {
      get { return settings; }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value", "Value cannot be null.");

        settings = value;
      }
    }
    #endregion

    #region Shell

    /// <summary>
    /// Starts a telnet shell session.
    /// </summary>
    /// <returns>Returns a <see cref="Shell">Shell</see> object.</returns>
    public Shell StartShell()
    {
      // Unlike CreateShellChannel, this reads socketFactory without taking syncObj.
      return new TelnetShell(this.socketFactory, this, this.sslMode, CreateTlsParameters());
    }

    /// <summary>
    /// Starts an interactive scripted telnet shell session.
    /// </summary>
    /// <returns>Returns a <see cref="Scripting">Scripting</see> object.</returns>
    [AsyncStyle]
    public Scripting StartScripting()
    {
      return StartScripting((TerminalOptions)null, DefaultColumns, DefaultRows);
    }

    /// <summary>
    /// Starts an interactive scripted telnet shell session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <returns>Returns a <see cref="Scripting">Scripting</see> object.</returns>
    [AsyncStyle]
    public Scripting StartScripting(TerminalOptions options)
    {
      // Explicit sizes in options win; a null options object or unset Columns or Rows falls back
      // to 80 by 25.
      int cols = options != null ? options.Columns ?? DefaultColumns : DefaultColumns;
      int rows = options != null ? options.Rows ?? DefaultRows : DefaultRows;

      return StartScripting(options, cols, rows);
    }

    /// <summary>
    /// Starts an interactive scripted telnet shell session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="columns">Specifies the number of columns for virtual terminal rendering.</param>
    /// <param name="rows">Specifies the number of rows for virtual terminal rendering.</param>
    /// <returns>Returns a <see cref="Scripting">Scripting</see> object.</returns>
    [AsyncStyle]
    public Scripting StartScripting(TerminalOptions options, int columns, int rows)
    {
      ITerminal terminal = StartVirtualTerminal(options, columns, rows);
      return terminal.Scripting;
    }

    /// <summary>
    /// Starts an interactive virtual telnet terminal session.
    /// </summary>
    /// <returns>Returns a <see cref="VirtualTerminal">VirtualTerminal</see> object.</returns>
    [AsyncStyle]
    public VirtualTerminal StartVirtualTerminal()
    {
      return StartVirtualTerminal(null, DefaultColumns, DefaultRows);
    }

    /// <summary>
    /// Starts an interactive virtual telnet terminal session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <returns>Returns a <see cref="VirtualTerminal">VirtualTerminal</see> object.</returns>
    [AsyncStyle]
    public VirtualTerminal StartVirtualTerminal(TerminalOptions options)
    {
      int cols = options != null ? options.Columns ?? DefaultColumns : DefaultColumns;
      int rows = options != null ? options.Rows ?? DefaultRows : DefaultRows;

      return StartVirtualTerminal(options, cols, rows);
    }

    /// <summary>
    /// Starts an interactive virtual telnet terminal session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="columns">Specifies the number of columns for virtual terminal rendering.</param>
    /// <param name="rows">Specifies the number of rows for virtual terminal rendering.</param>
    /// <returns>Returns a <see cref="VirtualTerminal">VirtualTerminal</see> object.</returns>
    [AsyncStyle]
    public VirtualTerminal StartVirtualTerminal(TerminalOptions options, int columns, int rows)
    {
      // The explicit columns and rows override any size inside the cloned options.
      var terminal = new VirtualTerminal(columns, rows);

      if (options != null)
        terminal.Options = options.Clone();

      terminal.Options.Columns = columns;
      terminal.Options.Rows = rows;

      bool success = false;
      try
      {
        // Bind can fail, for example on connect or TLS errors. The success flag then lets finally
        // dispose the terminal, so a half-built terminal is never returned.
        terminal.Bind(this);

        success = true;
        return terminal;
      }
      finally
      {
        if (!success)
          terminal.Dispose();
      }
    }

    ShellChannel IShellChannelFactory.CreateShellChannel(TerminalOptions options, int columns, int rows)
    {
      // Taking the lock means a concurrent Proxy or SetSocketFactory call cannot switch the
      // factory while the channel is being created.
      lock (syncObj)
        return new TelnetChannel(this.socketFactory, this, options, columns, rows, this.sslMode, CreateTlsParameters());
    }
    #endregion

    private TlsParameters CreateTlsParameters()
    {
      // Returns null with no SSL mode, so plain connections never touch the TLS settings.
      if (this.sslMode == SslMode.None)
        return null;

      var result = settings.ToTlsParameters();

      SocketErrorMessages.EnsureValid<TelnetException>(result, NetConnectionExceptionStatus.UnclassifiableError);

      // With no common name set, the certificate name is checked against the host name given to
      // the constructor.
      if (result.CommonName == null || result.CommonName.Length == 0)
        result.CommonName = this.HostName;

      // Wraps any existing verifier so the ValidatingCertificate event takes part in verification.
      result.CertificateVerifier = new TelnetCertificateVerifier(this, result.CertificateVerifier);

      return result;
    }

    #region Async replacement methods

    /// <summary>
    /// Runs on the worker. The parameters must be exactly the options, columns and rows, in that
    /// order, as packed by the Begin methods.
    /// </summary>
    private static object ExecuteAsync(object instance, Enum operation, object[] parameters)
    {
      var telnet = (Telnet)instance;
      switch ((OperationKind)operation)
      {
        case OperationKind.Scripting: return telnet.StartScripting((TerminalOptions)parameters[0], (int)parameters[1], (int)parameters[2]);
        case OperationKind.VirtualTerminal: return telnet.StartVirtualTerminal((TerminalOptions)parameters[0], (int)parameters[1], (int)parameters[2]);
        default:
          throw new InvalidOperationException("Invalid asynchronous method.");
      }
    }

    private static Task<T> TaskMethodAsync<T, U>(Telnet telnet, OperationKind operation,
      SourceConverter<T, U> getResultCallback, object state, params object[] parameters)
    {
      var completionSource = new TaskCompletionSource<T>(state);
      // IsPollable always returns false, so the exception-observing read below is never reached.
      bool observeException = IsPollable(telnet, operation);

      AsyncCallback callback = (iar) =>
      {
        try
        {
          Exception exception;
          T result;

          // Passing null as methodName together with the single expected operation kind checks
          // that the callback received the result it started.
          var returnValue = EndAsyncCall(iar, telnet, null, out exception, operation);

          if (exception == null)
          {
            if (getResultCallback != null)
              result = getResultCallback((U)returnValue);
            else
              result = (T)returnValue;
            completionSource.TrySetResult(result);
          }
          else
          {
            // A cancellation becomes a cancelled task rather than a faulted one.
            if (exception is OperationCanceledException)
              completionSource.TrySetCanceled();
            else
              completionSource.TrySetException(exception);
          }
        }
        catch (OperationCanceledException)
        {
          completionSource.TrySetCanceled();
        }
        catch (Exception ex)
        {
          completionSource.TrySetException(ex);
        }

        if (observeException)
          { var ex = completionSource.Task.Exception; }
      };

      // The IAsyncResult is discarded; the callback alone completes the task and releases the
      // pending-operation state.
      BeginAsyncCall(true, telnet, operation, callback, state, parameters);

      return completionSource.Task;
    }

    private static Task<T> TaskMethodAsync<T>(Telnet telnet, OperationKind operation, object state,
      params object[] parameters)
    {
      return TaskMethodAsync<T, T>(telnet, operation, null, state, parameters);
    }
    #endregion

    #region Asynchronous methods

    internal IAsyncResult BeginStartScriptingDefault(AsyncCallback callback, object state)
    {
      return BeginStartScriptingWithSize(null, DefaultColumns, DefaultRows, callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive scripted telnet shell session.
    /// </summary>
    /// <param name="state">An object containing state information for this asynchronous request.</param>
    /// <returns>Returns a <see cref="Task">Task</see> object that represents this asynchronous operation.</returns>
    public Task<Scripting> StartScriptingAsync(object state = null)
    {
      return StartScriptingAsync(null, DefaultColumns, DefaultRows, state);
    }

    internal IAsyncResult BeginStartScriptingWithOptions(TerminalOptions options, AsyncCallback callback, object state)
    {
      int cols = options != null ? options.Columns ?? DefaultColumns : DefaultColumns;
      int rows = options != null ? options.Rows ?? DefaultRows : DefaultRows;

      return BeginStartScriptingWithSize(options, cols, rows, callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive scripted telnet shell session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="state">An object containing state information for this asynchronous request.</param>
    /// <returns>Returns a <see cref="Task">Task</see> object that represents this asynchronous operation.</returns>
    public Task<Scripting> StartScriptingAsync(TerminalOptions options, object state = null)
    {
      int cols = options != null ? options.Columns ?? DefaultColumns : DefaultColumns;
      int rows = options != null ? options.Rows ?? DefaultRows : DefaultRows;

      return StartScriptingAsync(options, cols, rows, state);
    }

    internal IAsyncResult BeginStartScriptingWithSize(TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
    {
      return BeginAsyncCall(false, this, OperationKind.Scripting, callback, state, options, columns, rows);
    }

    internal Scripting EndStartScripting(IAsyncResult ar)
    {
      return ((Scripting)EndAsyncCall(ar, this, "StartScripting", OperationKind.Scripting));
    }

    /// <summary>
    /// Begins to asynchronously start an interactive scripted telnet shell session with the specified terminal options and rendering size.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="columns">Specifies the number of columns for virtual terminal rendering.</param>
    /// <param name="rows">Specifies the number of rows for virtual terminal rendering.</param>
    /// <param name="state">An object containing state information for this asynchronous request.</param>
    /// <returns>Returns a <see cref="Task">Task</see> object that represents this asynchronous operation.</returns>
    public Task<Scripting> StartScriptingAsync(TerminalOptions options, int columns, int rows, object state = null)
    {
      return TaskMethodAsync<Scripting>(this, OperationKind.Scripting, state, options, columns, rows);
    }

    internal IAsyncResult BeginStartVirtualTerminalDefault(AsyncCallback callback, object state)
    {
      return BeginStartVirtualTerminalWithSize(null, DefaultColumns, DefaultRows, callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive virtual terminal telnet shell session.
    /// </summary>
    /// <param name="state">An object containing state information for this asynchronous request.</param>
    /// <returns>Returns a <see cref="Task">Task</see> object that represents this asynchronous operation.</returns>
    public Task<VirtualTerminal> StartVirtualTerminalAsync(object state = null)
    {
      return StartVirtualTerminalAsync(null, DefaultColumns, DefaultRows, state);
    }

    internal IAsyncResult BeginStartVirtualTerminalWithOptions(TerminalOptions options, AsyncCallback callback, object state)
    {
      int cols = options != null ? options.Columns ?? DefaultColumns : DefaultColumns;
      int rows = options != null ? options.Rows ?? DefaultRows : DefaultRows;

      return BeginStartVirtualTerminalWithSize(options, cols, rows, callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive virtual terminal telnet shell session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="state">An object containing state information for this asynchronous request.</param>
    /// <returns>Returns a <see cref="Task">Task</see> object that represents this asynchronous operation.</returns>
    public Task<VirtualTerminal> StartVirtualTerminalAsync(TerminalOptions options, object state = null)
    {
      int cols = options != null ? options.Columns ?? DefaultColumns : DefaultColumns;
      int rows = options != null ? options.Rows ?? DefaultRows : DefaultRows;

      return StartVirtualTerminalAsync(options, cols, rows, state);
    }

    internal IAsyncResult BeginStartVirtualTerminalWithSize(TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
    {
      return BeginAsyncCall(false, this, OperationKind.VirtualTerminal, callback, state, options, columns, rows);
    }

    internal VirtualTerminal EndStartVirtualTerminalOperation(IAsyncResult ar)
    {
      return ((VirtualTerminal)EndAsyncCall(ar, this, "StartVirtualTerminal", OperationKind.VirtualTerminal));
    }

    /// <summary>
    /// Begins to asynchronously start an interactive virtual terminal telnet shell session with the specified terminal options and rendering size.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="columns">Specifies the number of columns for virtual terminal rendering.</param>
    /// <param name="rows">Specifies the number of rows for virtual terminal rendering.</param>
    /// <param name="state">An object containing state information for this asynchronous request.</param>
    /// <returns>Returns a <see cref="Task">Task</see> object that represents this asynchronous operation.</returns>
    public Task<VirtualTerminal> StartVirtualTerminalAsync(TerminalOptions options, int columns, int rows, object state = null)
    {
      return TaskMethodAsync<VirtualTerminal>(this, OperationKind.VirtualTerminal, state, options, columns, rows);
    }
    #endregion

    private enum OperationKind
    {
      Scripting,
      VirtualTerminal
    }

    private delegate T SourceConverter<out T, U>(U source);
  }
}

namespace AlsaVia.Legacy
{
  /// <summary>
  /// Provides a general factory to asynchronous Telnet operations.
  /// </summary>
  public static class TelnetExtensions
  {
    /// <summary>
    /// Begins to asynchronously start an interactive scripted telnet shell session.
    /// </summary>
    /// <returns>Returns an <see cref="IAsyncResult">IAsyncResult</see> object that represents this asynchronous operation. 
    /// Call <see cref="EndStartScripting">EndStartScripting()</see> to retrieve result.</returns>
    public static IAsyncResult BeginStartScripting(this Telnet instance, AsyncCallback callback, object state)
    {
      return instance.BeginStartScriptingDefault(callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive scripted telnet shell session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <returns>Returns an <see cref="IAsyncResult">IAsyncResult</see> object that represents this asynchronous operation. 
    /// Call <see cref="EndStartScripting">EndStartScripting()</see> to retrieve result.</returns>
    public static IAsyncResult BeginStartScripting(this Telnet instance, TerminalOptions options, AsyncCallback callback, object state)
    {
      return instance.BeginStartScriptingWithOptions(options, callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive scripted telnet shell session with the specified terminal options and rendering size.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="columns">Specifies the number of columns for virtual terminal rendering.</param>
    /// <param name="rows">Specifies the number of rows for virtual terminal rendering.</param>
    /// <returns>Returns an <see cref="IAsyncResult">IAsyncResult</see> object that represents this asynchronous operation.
    /// Call <see cref="EndStartScripting">EndStartScripting()</see> to retrieve result.</returns>
    public static IAsyncResult BeginStartScripting(this Telnet instance, TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
    {
      return instance.BeginStartScriptingWithSize(options, columns, rows, callback, state);
    }

    /// <summary>
    /// Ends an asynchronous operation started with BeginStartScripting().
    /// Blocks the calling thread until the asynchronous operation finishes.
    /// Returns <see cref="Scripting">Scripting</see> object.
    /// </summary>
    /// <param name="asyncResult">The IAsyncResult that was returned from a call to BeginStartScripting().</param>
    public static Scripting EndStartScripting(this Telnet instance, IAsyncResult asyncResult)
    {
      return instance.EndStartScripting(asyncResult);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive virtual terminal telnet shell session.
    /// </summary>
    /// <returns>Returns an <see cref="IAsyncResult">IAsyncResult</see> object that represents this asynchronous operation.
    /// Call <see cref="EndStartVirtualTerminal">EndStartVirtualTerminal()</see> to retrieve result.</returns>
    public static IAsyncResult BeginStartVirtualTerminal(this Telnet instance, AsyncCallback callback, object state)
    {
      return instance.BeginStartVirtualTerminalDefault(callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive virtual terminal telnet shell session with the specified terminal options.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <returns>Returns an <see cref="IAsyncResult">IAsyncResult</see> object that represents this asynchronous operation.
    /// Call <see cref="EndStartVirtualTerminal">EndStartVirtualTerminal()</see> to retrieve result.</returns>
    public static IAsyncResult BeginStartVirtualTerminal(this Telnet instance, TerminalOptions options, AsyncCallback callback, object state)
    {
      return instance.BeginStartVirtualTerminalWithOptions(options, callback, state);
    }

    /// <summary>
    /// Begins to asynchronously start an interactive virtual terminal telnet shell session with the specified terminal options and rendering size.
    /// </summary>
    /// <param name="options">Specifies the terminal options. If null, default options are used.</param>
    /// <param name="columns">Specifies the number of columns for virtual terminal rendering.</param>
    /// <param name="rows">Specifies the number of rows for virtual terminal rendering.</param>
    /// <returns>Returns an <see cref="IAsyncResult">IAsyncResult</see> object that represents this asynchronous operation.
    /// Call <see cref="EndStartVirtualTerminal">EndStartVirtualTerminal()</see> to retrieve result.</returns>
    public static IAsyncResult BeginStartVirtualTerminal(this Telnet instance, TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
    {
      return instance.BeginStartVirtualTerminalWithSize(options, columns, rows, callback, state);
    }

    /// <summary>
    /// Ends an asynchronous operation started with BeginStartVirtualTerminal().
    /// Blocks the calling thread until the asynchronous operation finishes.
    /// Returns <see cref="VirtualTerminal">VirtualTerminal</see> object.
    /// </summary>
    /// <param name="asyncResult">The IAsyncResult that was returned from a call to BeginStartVirtualTerminal().</param>
    public static VirtualTerminal EndStartVirtualTerminal(this Telnet instance, IAsyncResult asyncResult)
    {
      return instance.EndStartVirtualTerminalOperation(asyncResult);
    }
  }
}
