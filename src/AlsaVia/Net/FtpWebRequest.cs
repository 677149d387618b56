/*
 * Adapts the Ftp client to the WebRequest model, so that one request either downloads (RETR) or
 * uploads (STOR) the file named by its URI's path and query. GetResponse and GetRequestStream
 * create an Ftp under a lock on this object, connect, log in, open a data stream and wrap it, and
 * dispose the Ftp if no stream was obtained. Begin/End hand a reflected method to
 * MethodAsyncResult, and End clears the pending operation and Ftp fields and turns failures into
 * WebException. Ftp events are re-raised with this request as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using AlsaVia;

namespace AlsaVia.Net
{
	public class FtpWebRequest : System.Net.WebRequest
	{

        /// <summary>
        /// One factory instance is shared by all callers of Creator.
        /// </summary>
        private static IWebRequestCreate creator = new WebRequestCreator();

        private string contentType;
        private NetworkCredential credentials;
        private WebHeaderCollection headers;
        /// <summary>
        /// Starts as RETR and changes only through the Method setter.
        /// </summary>
        private FtpWebRequest.RequestVerb requestVerb;
        private Uri requestUri;
        private int timeout;
        /// <summary>
        /// Non-null while a connection exists for this request; CreateFtp refuses to build a second
        /// one.
        /// </summary>
        private Ftp ftp;
        /// <summary>
        /// Non-null while an asynchronous operation runs; property setters and a new Begin call are
        /// refused while it is set.
        /// </summary>
        private MethodAsyncResult pendingOperation;

		private IWebProxy proxy;
        private FtpResponseReadEventHandler responseReadHandler;
        private FtpCommandSentEventHandler commandSentHandler;
        private FtpStateChangedEventHandler stateChangedHandler;
        private FtpTransferProgressEventHandler transferProgressHandler;
        private IVerboseLogger logWriter;
        /// <summary>
        /// Copied into each new Ftp by CreateFtp, so a change made after that affects only later
        /// connections.
        /// </summary>
        private TlsDebugLevel tlsDebugLevel =  TlsDebugLevel.Detailed ;

        private SslMode sslMode;
        private TlsParameters tlsParameters = new TlsParameters() ;
        private FtpSecureUpgradeType secureUpgradeType = FtpSecureUpgradeType.Any ;

        private FtpTlsDebugEventHandler tlsDebugHandler;

        /// <summary>
        /// A null URI is rejected; the other defaults are an empty header collection, the RETR verb
        /// and a 60000 ms (60 second) timeout.
        /// </summary>
        internal FtpWebRequest( Uri uri )
		{
			if (uri == null)
			{
				throw new ArgumentNullException("uri");
			}
			
			this.contentType = null;
			this.credentials = null;
			this.headers = new WebHeaderCollection();

            requestVerb = FtpWebRequest.RequestVerb.RETR;
			requestUri = uri;
			timeout = 60000;
		}

        public event FtpResponseReadEventHandler ResponseRead
        {
            // Lock-free subscription: reads the current delegate, builds a combined one and swaps
            // it in with CompareExchange, retrying if another thread changed the field in between,
            // so no handler is lost to a race.
            add
            {
                FtpResponseReadEventHandler a = (FtpResponseReadEventHandler)(this.responseReadHandler);
                FtpResponseReadEventHandler b;

                do
                {
                    b = a;
                    FtpResponseReadEventHandler c = (FtpResponseReadEventHandler)Delegate.Combine(b, value);
                    
					a = Interlocked.CompareExchange<FtpResponseReadEventHandler>
					(ref this.responseReadHandler, c, b);
                } while (((object)a != (object)b));
            }
            
            remove
            {
                // Removal uses the same compare-and-swap retry loop as add, with Delegate.Remove
                // in place of Combine.
                FtpResponseReadEventHandler a = (FtpResponseReadEventHandler)(this.responseReadHandler);
                FtpResponseReadEventHandler b;

                do
                {
                    b = a;
                    FtpResponseReadEventHandler c = (FtpResponseReadEventHandler)Delegate.Remove(b, value);
                    
					a = Interlocked.CompareExchange<FtpResponseReadEventHandler>
					(ref this.responseReadHandler, c, b);
                } while (((object)a != (object)b));
            }
        }

		public event FtpCommandSentEventHandler CommandSent
        {
            // Same compare-and-swap loop as ResponseRead, applied to the command-sent handler
            // field.
            add
            {
                FtpCommandSentEventHandler a = (FtpCommandSentEventHandler)(this.commandSentHandler);
                FtpCommandSentEventHandler b;

                do
                {
                    b = a;
                    FtpCommandSentEventHandler c = (FtpCommandSentEventHandler)Delegate.Combine(b, value);
                    
					a = Interlocked.CompareExchange<FtpCommandSentEventHandler>
					(ref this.commandSentHandler, c, b);
                } while (((object)a != (object)b));
            }
            
            remove
            {
                FtpCommandSentEventHandler a = (FtpCommandSentEventHandler)(this.commandSentHandler);
                FtpCommandSentEventHandler b;

                do
                {
                    b = a;
                    FtpCommandSentEventHandler c = (FtpCommandSentEventHandler)Delegate.Remove(b, value);
                    
					a =  Interlocked.CompareExchange<FtpCommandSentEventHandler>
					(ref this.commandSentHandler, c, b);
                } while (((object)a != (object)b));
            }
        }
        
        public event FtpStateChangedEventHandler StateChanged
        {
            // Same compare-and-swap loop as ResponseRead, applied to the state-changed handler
            // field.
            add
            {
                FtpStateChangedEventHandler a = (FtpStateChangedEventHandler)(this.stateChangedHandler);
                FtpStateChangedEventHandler b;

                do
                {
                    b = a;
                    FtpStateChangedEventHandler c = (FtpStateChangedEventHandler)Delegate.Combine(b, value);
                    
					a =  Interlocked.CompareExchange<FtpStateChangedEventHandler>
					(ref this.stateChangedHandler, c, b);
                } while (((object)a != (object)b));
            }
            
            remove
            {
                FtpStateChangedEventHandler a = (FtpStateChangedEventHandler)(this.stateChangedHandler);
                FtpStateChangedEventHandler b;

                do
                {
                    b = a;
                    FtpStateChangedEventHandler c = (FtpStateChangedEventHandler)Delegate.Remove(b, value);
                    
					a =  Interlocked.CompareExchange<FtpStateChangedEventHandler>
					(ref this.stateChangedHandler, c, b);
                } while (((object)a != (object)b));
            }
        }
        
        public event FtpTransferProgressEventHandler TransferProgress
        {
            // Same compare-and-swap loop as ResponseRead, applied to the transfer-progress handler
            // field.
            add
            {
                FtpTransferProgressEventHandler a = (FtpTransferProgressEventHandler)(this.transferProgressHandler);
                FtpTransferProgressEventHandler b;

                do
                {
                    b = a;
                    FtpTransferProgressEventHandler c = (FtpTransferProgressEventHandler)Delegate.Combine(b, value);
                    
					a =  Interlocked.CompareExchange<FtpTransferProgressEventHandler>
					(ref this.transferProgressHandler, c, b);
                } while (((object)a != (object)b));
            }
            
            remove
            {
                FtpTransferProgressEventHandler a = (FtpTransferProgressEventHandler)(this.transferProgressHandler);
                FtpTransferProgressEventHandler b;

                do
                {
                    b = a;
                    FtpTransferProgressEventHandler c = (FtpTransferProgressEventHandler)Delegate.Remove(b, value);
                    
					a =  Interlocked.CompareExchange<FtpTransferProgressEventHandler>
					(ref this.transferProgressHandler, c, b);
                } while (((object)a != (object)b));
            }
        }

        public virtual IVerboseLogger LogWriter
        {
            get
            {
                return this.logWriter ;
            }

            set
            {
                this.logWriter = value ;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        public TlsDebugLevel TlsDebugLevel
        {
            get
            {
                return this.tlsDebugLevel ;
            }

            set
            {
                this.tlsDebugLevel = value ;
            }
        }

        public TlsParameters TlsParameters
        {
            get
            {
                return this.tlsParameters ;
            }

            set
            {
                // A null value is replaced by a fresh default instance, so Connect always receives
                // parameters.
                if (value == null)
                {
                    value = new TlsParameters() ;
                }
                
                this.tlsParameters = value ;
            }
        }

        public SslMode SslMode
        {
            get
            {
                return sslMode;
            }

            set
            {
                this.sslMode = value;
                // Choosing a mode resets the upgrade type to Any, which clears a tunnel choice
                // made through Security.
                this.secureUpgradeType = FtpSecureUpgradeType.Any;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [Obsolete("This enum is deprecated. Use SslMode instead.")]
        public FtpSecurity Security
        {
            get
            {
                // Explicit mode combined with the tunnel upgrade type reports the tunnel value;
                // every other case casts the mode numerically, so the two enums share values.
                if ((this.sslMode == SslMode.Explicit) &&
                    (this.secureUpgradeType == FtpSecureUpgradeType.TumbleweedTunnel))
                {
                    return FtpSecurity.TumbleweedTunnel;
                }

                return (FtpSecurity)this.sslMode ;
            }

            set
            {
                // The tunnel value maps to Explicit mode plus the tunnel upgrade type; other
                // values are cast straight to SslMode.
                if (value == FtpSecurity.TumbleweedTunnel)
                {
                    this.sslMode = SslMode.Explicit;
                    this.secureUpgradeType = FtpSecureUpgradeType.TumbleweedTunnel;
                }
                else
                {
                    this.sslMode = (SslMode)value;
                    this.secureUpgradeType = FtpSecureUpgradeType.Any;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("This event is deprecated. Use LogWriter instead.")]
        public event FtpTlsDebugEventHandler TlsDebug
        {
            add
            {
                // Same compare-and-swap subscription loop as the other events, for the TLS debug
                // handler.
                FtpTlsDebugEventHandler a = (FtpTlsDebugEventHandler)(this.tlsDebugHandler) ;
                FtpTlsDebugEventHandler b ;

                do
                {
                    b = a ;
                    FtpTlsDebugEventHandler c = (FtpTlsDebugEventHandler)Delegate.Combine(b, value) ;

                    a = Interlocked.CompareExchange<FtpTlsDebugEventHandler>
                    (ref this.tlsDebugHandler, c, b) ;
                } while (((object)a != (object)b));
            }
        
            remove
            {
                FtpTlsDebugEventHandler a = (FtpTlsDebugEventHandler)(this.tlsDebugHandler) ;
                FtpTlsDebugEventHandler b ;

                do
                {
                    b = a ;
                    FtpTlsDebugEventHandler c = (FtpTlsDebugEventHandler)Delegate.Remove(b, value) ;
                    
                    a =  Interlocked.CompareExchange<FtpTlsDebugEventHandler>
                    (ref this.tlsDebugHandler, c, b) ;
                } while (((object)a != (object)b));
            }
        }

        /// <summary>
        /// Re-raises the Ftp event with this request as sender; the matching handlers below do the
        /// same for their events.
        /// </summary>
        private void Ftp_TlsDebug(object sender, FtpTlsDebugEventArgs e)
        {
            if (tlsDebugHandler != null)
            {
                this.tlsDebugHandler(this, e) ;
            }
        }

        private void Ftp_ResponseRead(object sender, FtpResponseReadEventArgs e)
        {
            if (this.responseReadHandler != null)
            {
                this.responseReadHandler(this, e) ;
            }
        }

        private void Ftp_CommandSent(object sender, FtpCommandSentEventArgs e)
        {
            if (this.commandSentHandler != null)
            {
                this.commandSentHandler(this, e) ;
            }
        }

        private void Ftp_StateChanged(object sender, FtpStateChangedEventArgs e)
        {
            if (this.stateChangedHandler != null)
            {
                this.stateChangedHandler(this, e) ;
            }
        }

        private void Ftp_TransferProgress(object sender, FtpTransferProgressEventArgs e)
        {
            if (this.transferProgressHandler != null)
            {
                this.transferProgressHandler(this, e) ;
            }
        }

        /// <summary>
        /// Returns a factory whose Create builds an FtpWebRequest for the given URI.
        /// </summary>
        public static IWebRequestCreate Creator
		{
			get
			{
				return creator;
			}
		}

		/// <summary>
		/// Content length is neither readable nor settable; both accessors throw.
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
			get
			{
				return contentType;
			}
			
			set
			{
				contentType = value;
			}
		}
		
		public override ICredentials Credentials
		{
			get
			{
				 return credentials;
			}
			
			set
			{
				// The lock is on this request object, the same one every other guarded member
				// takes.
				bool lockTaken = false;

				FtpWebRequest lockObject = default(FtpWebRequest);
				
				try
				{
					Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
					// Only NetworkCredential or null is accepted, since ConnectAndLogin reads
					// UserName and Password from it.
					if (value != null && !(value is NetworkCredential))
					{
						throw new NotSupportedException("Unsupported credential type.");
					}
				
					// Runs while the lock is already held; Monitor locks are re-entrant, so taking
					// it again inside EnsureNotPending does not block.
					EnsureNotPending();
					this.credentials = (NetworkCredential)value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit((object)lockObject);
					}
				}
			}
		}
		
		public override IWebProxy Proxy
		{
			get
			{
				return this.proxy;
			}
			
			// Null is rejected; ConnectAndLogin uses the proxy only when it is an FtpProxy and
			// ignores any other type.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				this.proxy = value;
			}
		}
		
		public override WebHeaderCollection Headers
		{
			get
			{
				return this.headers;
			}
			
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				bool lockTaken = false;
				
				FtpWebRequest lockObject = default(FtpWebRequest);

				try
				{
					Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
					// The collection is stored here but is not read by the connect or transfer
					// code in this class.
					EnsureNotPending();
					this.headers = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit((object)lockObject);
					}
				}
			}
		}
		
		public override string Method
		{
			get
			{
				// Reports the verb as its upper-case name, RETR or STOR.
				return this.requestVerb.ToString().ToUpper();
			}
			
			set
			{
				FtpWebRequest lockObject = default(FtpWebRequest);
				
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				bool lockTaken = false;

				try
				{
					Monitor.Enter((object)(lockObject = this), ref lockTaken);
					
					EnsureNotPending();
					
					// Matching is case-insensitive: get and retr select RETR, put and stor select
					// STOR, and anything else throws.
					switch (value.ToUpper())
					{
						case "GET":
						case "RETR":
						{
							this.requestVerb = FtpWebRequest.RequestVerb.RETR;
							return;
						}
						
						case "PUT":
						case "STOR":
						{
							this.requestVerb = FtpWebRequest.RequestVerb.STOR;
							return;
						}
					}
					
					throw new ArgumentException(string.Format("Unsupported verb-type.", value));
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit((object)lockObject);
					}
				}
			}
		}
		
		/// <summary>
		/// Always false; values set are discarded.
		/// </summary>
		public override bool PreAuthenticate
		{
			get
			{
				return false;
			}
			
			set
			{
			}
		}
		
		public override Uri RequestUri
		{
			get
			{
				return this.requestUri;
			}
		}
		
		public override int Timeout
		{
			get
			{
				return this.timeout;
			}
			
			set
			{
				// Values below -1 throw; 0 becomes -1, and 1 to 999 are raised to 1000. For
				// example, 250 is stored as 1000, while 5000 stays 5000.
				if (value < -1)
				{
					throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Timeout is out of range of valid values.");
				}
				
				if (value < 1)
				{
					value = -1;
				}
				else if (value < 1000)
				{
					value = 1000;
				}
				
				this.timeout = value;
			}
		}
		
		/// <summary>
		/// Throws while an asynchronous operation is pending, so settings cannot change under a
		/// running transfer.
		/// </summary>
		private void EnsureNotPending()
		{
			bool lockTaken = false;
			
			FtpWebRequest lockObject = default(FtpWebRequest);

			try
			{
				Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
				if (this.pendingOperation != null)
				{
					throw new InvalidOperationException("Cannot set the property while operation is pending.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit((object)lockObject);
				}
			}
		}
		
		/// <summary>
		/// Callers hold the lock; a second Ftp for the same request is refused.
		/// </summary>
		private void CreateFtp()
		{
			if (ftp != null)
			{
				throw new InvalidOperationException("Another operation is pending.");
			}
			
			ftp = new Ftp();
			// The logger and TLS debug level are copied at creation, and each Ftp event is routed
			// through this request's handlers.
			ftp.LogWriter = logWriter;
			ftp.ResponseRead += new FtpResponseReadEventHandler(this.Ftp_ResponseRead) ;
            ftp.CommandSent += new FtpCommandSentEventHandler(this.Ftp_CommandSent) ;
            ftp.TransferProgress += new FtpTransferProgressEventHandler(this.Ftp_TransferProgress) ;
            ftp.StateChanged += new FtpStateChangedEventHandler(this.Ftp_StateChanged) ;
			ftp.TlsDebug += new FtpTlsDebugEventHandler(this.Ftp_TlsDebug) ;
			ftp.TlsDebugLevel = this.tlsDebugLevel ;
		}
		
		/// <summary>
		/// Detaches the Ftp under the lock but calls its Abort outside it, so other members are not
		/// blocked while the connection shuts down.
		/// </summary>
		public override void Abort()
		{
			FtpWebRequest lockObject = default(FtpWebRequest);

			Ftp ftpToAbort = null;
			
			bool lockTaken = false;
			
			try
			{
				Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
				// Only an asynchronous operation is aborted; a synchronous call leaves
				// pendingOperation null, so nothing is done.
				if (pendingOperation != null && ftp != null)
				{
					ftpToAbort = ftp;
					this.ftp = null;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit((object)lockObject);
				}
			}
			
			if (ftpToAbort != null)
			{
				ftpToAbort.Abort();
			}
		}
		
		public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
		{
			bool lockTaken = false;
			
			FtpWebRequest lockObject = default(FtpWebRequest);

			try
			{
				Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
				// Refuses to start while an asynchronous operation or an Ftp instance already
				// exists.
				if (this.pendingOperation != null || ftp != null)
				{
					throw new InvalidOperationException("Another operation is pending.");
				}
				
				// Only STOR requests have a body to send.
				if (requestVerb != FtpWebRequest.RequestVerb.STOR)
				{
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit((object)lockObject);
				}
			}
			
			// MethodAsyncResult runs the reflected request-stream method on this instance with no
			// arguments; Start begins it and the caller later passes the returned object to
			// EndGetRequestStream.
			this.pendingOperation = new MethodAsyncResult(this, ReflectedFtpMethods.GetRequestStreamMethod, callback, state, new object[] {

            });
			
			this.pendingOperation.Start();
			
			return this.pendingOperation;
		}
		
		/// <summary>
		/// Accepts only the exact result object that this request's BeginGetRequestStream returned;
		/// any other value, or null, gets an ArgumentException.
		/// </summary>
		public override System.IO.Stream EndGetRequestStream(IAsyncResult asyncResult)
		{
			FtpWebRequest lockObject = default(FtpWebRequest);
			
			MethodAsyncResult operation = asyncResult as MethodAsyncResult;
			
			if (operation != null)
			{
				if (this.pendingOperation == operation)
				{
					// End yields either the stream or the Exception that the operation produced.
					object result = operation.End(this, ReflectedFtpMethods.GetRequestStreamMethod);
					
					bool lockTaken = false;
					
					try
					{
						Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
						// Clearing both fields lets property setters and a new Begin call proceed.
						this.pendingOperation = null;
						this.ftp = null;
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit((object)lockObject);
						}
					}
					
					// A non-exception result is cast to FtpDataStream; an FtpException is
					// converted with ToWebException and any other exception is wrapped as a
					// canceled request.
					Exception exception = result as Exception;
					
					if (exception == null)
					{
						return (FtpDataStream)result;
					}
					
					if (exception is FtpException)
					{
						throw ((FtpException)exception).ToWebException();
					}
					
					throw new WebException("Asynchronous call exception.", exception, WebExceptionStatus.RequestCanceled, null);
				}
			}
			
			throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetRequestStream"));
		}
		
		/// <summary>
		/// Synchronous upload: checks the verb and creates the Ftp under the lock, then connects
		/// and opens the upload stream outside it.
		/// </summary>
		public override System.IO.Stream GetRequestStream()
		{
			FtpWebRequest lockObject = default(FtpWebRequest);
			
			bool lockTaken = false;
			
			try
			{
				Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
				if (requestVerb != FtpWebRequest.RequestVerb.STOR)
				{
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
				}
				
				CreateFtp();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit((object)lockObject);
				}
			}
			
			System.IO.Stream uploadStream = null;
			
			try
			{
				// ConnectAndLogin sets the timeout, proxy, TLS settings and credentials before the
				// path is used.
				ConnectAndLogin();
				
                uploadStream = ftp.GetUploadStream(requestUri.PathAndQuery);

                // The returned stream wraps both the upload stream and the Ftp it came from.
                return new FtpDataStream(uploadStream, ftp);
			}
			catch (FtpException ftpExceptionUpload)
			{
				throw ftpExceptionUpload.ToWebException() ;
			}
			catch (Exception exceptionUpload)
			{
				throw new WebException(exceptionUpload.Message, exceptionUpload, WebExceptionStatus.ConnectFailure, null);
			}
			finally
			{
				// A null stream means the upload never opened, so the Ftp is disposed and cleared;
				// on success the field keeps the instance, and a later CreateFtp call on this
				// request is refused.
				if (uploadStream == null)
				{
					lockTaken = false;
					
					try
					{
						Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
						if (ftp != null)
						{
							ftp.Dispose();
							ftp = null;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit((object)lockObject);
						}
					}
				}
			}
		}
		
		public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
		{
			bool lockTaken = false;
			
			FtpWebRequest lockObject = default(FtpWebRequest);

			try
			{
				Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
				if (this.pendingOperation != null || ftp != null)
				{
					throw new InvalidOperationException("Another operation is pending.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit((object)lockObject);
				}
			}
			
			// Runs the reflected response method the same way BeginGetRequestStream runs the
			// request-stream method.
			this.pendingOperation = new MethodAsyncResult(this, ReflectedFtpMethods.GetResponseMethod, callback, state, new object[] {

            });
			
			this.pendingOperation.Start();
			
			return this.pendingOperation;
		}
		
		/// <summary>
		/// Mirrors EndGetRequestStream: accepts only this request's pending result, clears state,
		/// then returns an FtpWebResponse or converts the failure.
		/// </summary>
		public override WebResponse EndGetResponse(IAsyncResult asyncResult)
		{
			FtpWebRequest lockObject = default(FtpWebRequest);
			MethodAsyncResult operation = asyncResult as MethodAsyncResult;
			
			if (operation != null)
			{
				if (this.pendingOperation == operation)
				{
					object result = operation.End(this, ReflectedFtpMethods.GetResponseMethod);
					
					bool lockTaken = false;

					try
					{
						Monitor.Enter((object)(lockObject = this), ref lockTaken);
						
						this.pendingOperation = null;
						this.ftp = null;
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit((object)lockObject);
						}
					}
					
					Exception exception = result as Exception;
					
					if (exception == null)
					{
						return (FtpWebResponse)result;
					}

					if (exception is FtpException)
					{
						throw ((FtpException)exception).ToWebException();
					}

					throw new WebException("Asynchronous call exception.", exception, WebExceptionStatus.RequestCanceled, null);
				}
			}
			
			throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetResponse"));
		}
		
		/// <summary>
		/// Synchronous download; for STOR it returns a response at once without connecting.
		/// </summary>
		public override WebResponse GetResponse()
		{
			FtpWebRequest lockObject = default(FtpWebRequest);
			
			bool lockTaken = false;
			
			try
			{
				Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
				if (requestVerb == FtpWebRequest.RequestVerb.STOR)
				{
					// The response wraps an empty, read-only MemoryStream, so reading it gives no
					// data.
					return new FtpWebResponse(new MemoryStream(new byte[0], false), requestUri);
				}
				
				if (requestVerb != FtpWebRequest.RequestVerb.RETR)
				{
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
				}
				
				CreateFtp();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit((object)lockObject);
				}
			}

            System.IO.Stream downloadStream = null;
			
			try
			{
				ConnectAndLogin();
 
                downloadStream = ftp.GetDownloadStream(requestUri.PathAndQuery);
                
                // The download stream and its Ftp are wrapped in an FtpDataStream, and that stream
                // becomes the response body.
                return new FtpWebResponse(new FtpDataStream(downloadStream, ftp), requestUri);
			}
			catch (FtpException ftpExceptionDownload)
			{
				throw ftpExceptionDownload.ToWebException() ;
			}
			catch (Exception exceptionDownload)
			{
				throw new WebException(exceptionDownload.Message, exceptionDownload, WebExceptionStatus.ConnectFailure, null);
			}
			finally
			{
				// As in GetRequestStream, the Ftp is disposed only when no stream was opened.
				if (downloadStream == null)
				{
					lockTaken = false;
					
					try
					{
						Monitor.Enter((object)(lockObject = this), ref lockTaken);
				
						if (ftp != null)
						{
							ftp.Dispose();
							ftp = null;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit((object)lockObject);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Requires ftp to be set by CreateFtp. Connects to the URI's host and port with the TLS
		/// settings, logs in, and switches to binary transfers.
		/// </summary>
		private void ConnectAndLogin()
		{
			// The timeout is applied only on the synchronous path; during an asynchronous
			// operation the Ftp keeps its own value.
			if (pendingOperation == null)
			{
				ftp.Timeout = Timeout;
			}
			
			if (this.proxy is FtpProxy)
			{
				ftp.Proxy = (FtpProxy)proxy;
			}

			ftp.Connect(	this.requestUri.Host,
							this.requestUri.Port,
                            this.tlsParameters,
							this.sslMode,
                            this.secureUpgradeType);

            string userName;
			string password;

			// Without credentials, it logs in as anonymous with the password guest.
			if (credentials == null)
			{
				userName = "anonymous";
				
				password = "guest";
			}
			else
			{
				userName = credentials.UserName;
				
				password = credentials.Password;
			}

            ftp.Login(userName, password);
            // Binary type is set after login, so file bytes are transferred unchanged.
            ftp.TransferType = FtpTransferType.Binary;
		}
			
		/// <summary>
		/// RETR is the default verb; STOR is selected through Method.
		/// </summary>
		private enum RequestVerb
		{
			RETR,
			
			STOR
		}
		
		private class WebRequestCreator : IWebRequestCreate
		{
			public WebRequestCreator()
			{
			}
			
			public WebRequest Create(Uri uri)
			{
				return new FtpWebRequest(uri);
			}
		}
	}
}
