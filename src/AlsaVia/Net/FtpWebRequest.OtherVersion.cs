/*
 * Implements a WebRequest for FTP that downloads one file with GET (RETR) or uploads one with PUT
 * (STOR) through an Ftp session object. Settings such as method, credentials, headers and timeout
 * live on the request, and most setters refuse changes while an asynchronous call is pending.
 * GetResponse and GetRequestStream create the session in _ftp, forward its events through this
 * request, run ConnectAndLogin and wrap the opened data stream. The Begin/End pairs hand the work
 * to an AsyncResult, and once ended they clear _asyncResult and _ftp. Protocol failures reach the
 * caller as WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Connection;

namespace AlsaVia.Net
{
    public class FtpWebRequest : WebRequest
    {
        private string _contentType;
        private NetworkCredential _credentials;
        private WebHeaderCollection _headers;
        /// <summary>
        /// Only GET and PUT exist; the Method setter maps RETR onto GET and STOR onto PUT.
        /// </summary>
        private _verbs _method;
        private Uri _requestUri;
        /// <summary>
        /// Milliseconds. It starts at 60000 and is copied to the session in ConnectAndLogin only
        /// for synchronous calls.
        /// </summary>
        private int _timeout;
        /// <summary>
        /// The session for the current transfer; non-null means a transfer is in progress. A
        /// successful synchronous call leaves it set, so a second GetRequestStream, or a GET
        /// GetResponse, on the same request throws InvalidOperationException.
        /// </summary>
        private Ftp _ftp;
        /// <summary>
        /// Set by the Begin methods and cleared by the End methods. While it is set,
        /// EnsureNotPending blocks property changes, and it is what Abort checks for.
        /// </summary>
        private AsyncResult _asyncResult;
        public TlsDebugLevel TlsDebugLevel
        {
            get { return _tlsDebugLevel; }
            set { _tlsDebugLevel = value; }
        }
        public TlsParameters TlsParameters
        {
            get { return _tlsParameters; }
            set
            {
                // A null assignment is replaced with a default TlsParameters, so the getter never
                // returns null.
                if (null == value)
                    value = new TlsParameters();

                _tlsParameters = value;
            }
        }

        /// <summary>
        /// Passed unchanged to Ftp.Connect in ConnectAndLogin.
        /// </summary>
        public FtpSecurity Security
        {
            get { return _security; }
            set { _security = value; }
        }
        public event FtpTlsDebugEventHandler TlsDebug;
        public event FtpResponseReadEventHandler ResponseRead;
        public event FtpCommandSentEventHandler CommandSent;
        public event FtpStateChangedEventHandler StateChanged;
        public event FtpTransferProgressEventHandler TransferProgress;

        private FtpSecurity _security;

        /// <summary>
        /// Internal, so instances come from Creator. The defaults are GET, null credentials
        /// (anonymous login) and a 60-second timeout.
        /// </summary>
        internal FtpWebRequest(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            _contentType = null;
            _credentials = null;
            _headers = new WebHeaderCollection();
            _method = _verbs.GET;
            _requestUri = uri;
            _timeout = 60000;
        }
        /// <summary>
        /// Each On* handler re-raises a session event with this request as sender, so subscribers
        /// see the request rather than the internal Ftp object.
        /// </summary>
        private void OnTlsDebug(object sender, FtpTlsDebugEventArgs e)
        {
            if (TlsDebug != null)
            {
                TlsDebug(this, e);
            }
        }
        private void OnResponseRead(object sender, FtpResponseReadEventArgs e)
        {
            if (ResponseRead != null)
            {
                ResponseRead(this, e);
            }
        }
        private void OnCommandSent(object sender, FtpCommandSentEventArgs e)
        {
            if (CommandSent != null)
            {
                CommandSent(this, e);
            }
        }

        private void OnStateChanged(object sender, FtpStateChangedEventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }
        private void OnTransferProgress(object sender, FtpTransferProgressEventArgs e)
        {
            if (TransferProgress != null)
            {
                TransferProgress(this, e);
            }
        }
        /// <summary>
        /// ConnectAndLogin hands the proxy to the session only when it is an FtpProxy; other
        /// IWebProxy values are stored but not passed on.
        /// </summary>
        private IWebProxy _proxy = new FtpProxy();
        private TlsDebugLevel _tlsDebugLevel = TlsDebugLevel.Standard;
        private TlsParameters _tlsParameters = new TlsParameters();
        private enum _verbs
        {
            GET,
            PUT
        }
        /// <summary>
        /// Factory behind Creator; each Create call returns a new FtpWebRequest for the given URI.
        /// </summary>
        private class WebRequestCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return new FtpWebRequest(uri);
            }
        }
        /// <summary>
        /// Shared IWebRequestCreate, suitable for WebRequest.RegisterPrefix, that builds
        /// FtpWebRequest instances.
        /// </summary>
        public static IWebRequestCreate Creator
        {
            get { return _creator; }
        }
        /// <summary>
        /// Both get and set always throw NotSupportedException.
        /// </summary>
        public override long ContentLength
        {
            get
            {
                throw new NotSupportedException(string.Format("FtpWebRequest does not support {0}.", "ContentLength"));
            }
            set
            {
                throw new NotSupportedException(string.Format("FtpWebRequest does not support {0}.", "ContentLength"));
            }
        }
        public override string ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }
        public override ICredentials Credentials
        {
            get
            {
                return _credentials;
            }
            set
            {
                lock (this)
                {
                    // Only a NetworkCredential or null is accepted, because ConnectAndLogin reads
                    // UserName and Password from it. Null means anonymous login.
                    if (null != value && !(value is NetworkCredential))
                    {
                        throw new NotSupportedException("Unsupported credential type.");
                    }
                    EnsureNotPending();
                    _credentials = (NetworkCredential)value;
                }
            }
        }
        public override IWebProxy Proxy
        {
            get { return _proxy; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                _proxy = value;
            }
        }

        public override WebHeaderCollection Headers
        {
            get { return _headers; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                lock (this)
                {
                    EnsureNotPending();
                    _headers = value;
                }
            }
        }
        public override string Method
        {
            // Reports the internal verb rather than the text that was set, so after setting "retr"
            // this returns "GET".
            get { return _method.ToString().ToUpper(); }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                lock (this)
                {
                    EnsureNotPending();
                    // The match ignores case, because the value is upper-cased first.
                    switch (value.ToUpper())
                    {
                        case "GET":
                        case "RETR":
                            _method = _verbs.GET;
                            break;
                        case "PUT":
                        case "STOR":
                            _method = _verbs.PUT;
                            break;
                        default:
                            throw new ArgumentException(string.Format("Unsupported verb-type.", value));

                    }
                }
            }
        }

        public override bool PreAuthenticate
        {
            // Always false, and the setter discards its value.
            get { return false; }
            set { }
        }
        public override Uri RequestUri
        {
            get { return _requestUri; }
        }
        public override int Timeout
        {
            get { return _timeout; }
            set
            {
                // Worked values: -5 throws, -1 and 0 become Timeout.Infinite (-1), 500 is raised
                // to 1000, and 60000 is kept as is.
                if (value < System.Threading.Timeout.Infinite)
                {
                    throw ExceptionHelper.CreateArgumentOutOfRange("value", value, "Timeout is out of range of valid values.");
                }
                else if (value < 1)
                {
                    value = System.Threading.Timeout.Infinite;
                }
                else if (value < 1000)
                {
                    value = 1000;
                }
                _timeout = value;
            }
        }

        /// <summary>
        /// Throws while a Begin call has not yet been ended. Setters call it inside their own lock
        /// on this, which the same thread can re-enter.
        /// </summary>
        private void EnsureNotPending()
        {
            lock (this)
            {
                if (null != _asyncResult)
                {
                    throw new System.InvalidOperationException("Cannot set the property while operation is pending.");
                }
            }
        }
        /// <summary>
        /// Acts only while an asynchronous call owns a session. The session is detached under the
        /// lock and aborted outside it, so the lock is not held during the network abort.
        /// </summary>
        public override void Abort()
        {
            Ftp ftp = null;
            lock (this)
            {
                if (null == _asyncResult || null == _ftp)
                {
                    return;
                }
                ftp = _ftp;
                _ftp = null;
            }
            ftp.Abort();
        }
        public override System.IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            lock (this)
            {
                // Both a pending Begin and a live session block a new call, and uploads require
                // PUT.
                if (null != _asyncResult || null != _ftp)
                {
                    throw new System.InvalidOperationException("Another operation is pending.");
                }
                else if (_verbs.PUT != _method)
                {
                    throw new ProtocolViolationException("Cannot send data with this verb-type.");
                }
            }
            // The AsyncMethod tag stored here must match the one passed to End in
            // EndGetRequestStream.
            _asyncResult = new AsyncResult(this, AsyncMethod.GetRequestStream, callback, state, new object[0]);
            _asyncResult.Start();
            return _asyncResult;
        }
        public override Stream EndGetRequestStream(System.IAsyncResult asyncResult)
        {
            AsyncResult ar = asyncResult as AsyncResult;
            // Rejects a result from another request or from a different call, and a second End for
            // the same call, because _asyncResult is cleared the first time.
            if (null == ar || null == _asyncResult || _asyncResult != ar)
            {
                throw new System.ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetRequestStream"));
            }
            // The value from End is either the upload stream or an Exception, which is told apart
            // by type below.
            object obj = ar.End(this, AsyncMethod.GetRequestStream);
            lock (this)
            {
                // State is cleared before the error checks, so even a failed call leaves the
                // request free for another operation.
                _asyncResult = null;
                _ftp = null;
            }
            Exception ae = obj as Exception;
            if (null != ae)
            {
                if (ae is FtpException)
                {
                    // FtpException keeps its own mapping through ToWebException; any other
                    // exception becomes a WebException with status RequestCanceled.
                    throw ((FtpException)ae).ToWebException();
                }
                throw new WebException("Asynchronous call exception.", ae, WebExceptionStatus.RequestCanceled, null);
            }
            return (FtpTransferStream)obj;
        }
        /// <summary>
        /// Synchronous upload: it connects, logs in and returns a stream whose writes go to the
        /// file named by the URI path. It is allowed only for PUT.
        /// </summary>
        public override Stream GetRequestStream()
        {
            lock (this)
            {
                if (null != _ftp)
                {
                    throw new System.InvalidOperationException("Another operation is pending.");
                }
                else if (_verbs.PUT != _method)
                {
                    throw new ProtocolViolationException("Cannot send data with this verb-type.");
                }

                // The session is created and its events are wired under the lock, so a concurrent
                // call sees _ftp already set and throws.
                _ftp = new Ftp();
                _ftp.ResponseRead += new FtpResponseReadEventHandler(OnResponseRead);
                _ftp.CommandSent += new FtpCommandSentEventHandler(OnCommandSent);
                _ftp.TransferProgress += new FtpTransferProgressEventHandler(OnTransferProgress);
                _ftp.StateChanged += new FtpStateChangedEventHandler(OnStateChanged);
            }
            Stream cs = null;
            try
            {
                ConnectAndLogin();

                cs = _ftp.GetUploadStream(_requestUri.PathAndQuery);

                // The returned stream carries the session, which stays open until that stream is
                // done with.
                return new FtpTransferStream(cs, _ftp);
            }
            catch (FtpException fe)
            {
                throw fe.ToWebException();
            }
            catch (Exception e)
            {
                throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null);
            }
            finally
            {
                // cs is still null on any failure, so the half-open session is disposed and
                // cleared. On success the session lives on inside the returned stream.
                if (null == cs)
                {
                    lock (this)
                    {
                        if (null != _ftp)
                        {
                            _ftp.Dispose();
                            _ftp = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike BeginGetRequestStream, there is no verb check here.
        /// </summary>
        public override System.IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            lock (this)
            {
                if (null != _asyncResult || null != _ftp)
                {
                    throw new System.InvalidOperationException("Another operation is pending.");
                }
            }
            _asyncResult = new AsyncResult(this, AsyncMethod.GetResponse, callback, state, new object[0]);
            _asyncResult.Start();
            return _asyncResult;
        }
        public override WebResponse EndGetResponse(System.IAsyncResult asyncResult)
        {
            AsyncResult ar = asyncResult as AsyncResult;
            if (null == ar || null == _asyncResult || _asyncResult != ar)
            {
                throw new System.ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetResponse"));
            }
            object obj = ar.End(this, AsyncMethod.GetResponse);
            lock (this)
            {
                _asyncResult = null;
                _ftp = null;
            }
            Exception ae = obj as Exception;
            if (null != ae)
            {
                if (ae is FtpException)
                {
                    throw ((FtpException)ae).ToWebException();
                }
                throw new WebException("Asynchronous call exception.", ae, WebExceptionStatus.RequestCanceled, null);
            }
            return (FtpWebResponse)obj;
        }
        /// <summary>
        /// For GET it downloads the file named by the URI path and returns a response whose stream
        /// reads its bytes.
        /// </summary>
        public override WebResponse GetResponse()
        {
            lock (this)
            {
                // With PUT the data was already sent through GetRequestStream, so an empty
                // response is returned without touching the network or the pending checks.
                if (_verbs.PUT == _method)
                {
                    return new FtpWebResponse(new MemoryStream(new Byte[0], false), _requestUri);
                }
                else if (null != _ftp)
                {
                    throw new System.InvalidOperationException("Another operation is pending.");
                }
                else if (_verbs.GET != _method)
                {
                    throw new ProtocolViolationException("Cannot send data with this verb-type.");
                }


                _ftp = new Ftp();
                _ftp.ResponseRead += new FtpResponseReadEventHandler(OnResponseRead);
                _ftp.CommandSent += new FtpCommandSentEventHandler(OnCommandSent);
                _ftp.TransferProgress += new FtpTransferProgressEventHandler(OnTransferProgress);
                _ftp.StateChanged += new FtpStateChangedEventHandler(OnStateChanged);
                // Only the download path subscribes to TLS debug output and copies the debug level
                // to the session.
                _ftp.TlsDebug += new FtpTlsDebugEventHandler(OnTlsDebug);
                _ftp.TlsDebugLevel = _tlsDebugLevel;
            }
            Stream cs = null;
            try
            {
                ConnectAndLogin();

                cs = _ftp.GetDownloadStream(_requestUri.PathAndQuery);

                return new FtpWebResponse(new FtpTransferStream(cs, _ftp), _requestUri);
            }
            catch (FtpException fe)
            {
                throw fe.ToWebException();
            }
            catch (Exception e)
            {
                throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null);
            }
            finally
            {
                if (null == cs)
                {
                    lock (this)
                    {
                        if (null != _ftp)
                        {
                            _ftp.Dispose();
                            _ftp = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Requires _ftp to be set by the caller. The steps run in order: timeout and proxy, then
        /// Connect, Login, and finally binary mode.
        /// </summary>
        private void ConnectAndLogin()
        {
            // When called for an asynchronous operation, the session keeps its own timeout.
            if (null == _asyncResult)
            {
                _ftp.Timeout = Timeout;
            }
            if (this._proxy is FtpProxy)
            {
                _ftp.Proxy = (FtpProxy)this._proxy;
            }
            _ftp.ServerName = _requestUri.Host;
            _ftp.ServerPort = _requestUri.Port;
            _ftp.Connect(_security);
            string u, p;
            // Without credentials it logs in as anonymous with password guest.
            if (null == _credentials)
            {
                u = "anonymous";
                p = "guest";
            }
            else
            {
                u = _credentials.UserName;
                p = _credentials.Password;
            }
            _ftp.Login(u, p);
            // Binary type keeps file bytes unchanged in both directions.
            _ftp.TransferType = FtpTransferType.Binary;
        }
        private static IWebRequestCreate _creator = new WebRequestCreator();
    }
}
