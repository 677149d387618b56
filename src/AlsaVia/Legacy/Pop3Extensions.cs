using System;
using System.IO;
using AlsaVia.Net;
using AlsaVia.Mime;
using AlsaVia.Mail;

namespace AlsaVia.Legacy
{
	/// <summary>Contains extension methods for the <see cref="Pop3"/> class.</summary>
	public static class Pop3Extensions
	{
		/// <summary>Asynchronously opens a POP3 connection.</summary>
		/// <param name="serverName">The host name of the MIME server.</param>
		/// <param name="serverPort">The port number of the MIME server.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>serverName</i> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>serverPort</i> is less than 0.</exception>
		/// <exception cref="InvalidOperationException"><see cref="Pop3"/> component is already connected, or a connection is being established.</exception>
		/// <exception cref="Pop3Exception">An error occurs while connecting to POP3 server.</exception>
		/// <example>
		/// <code>
		/// C#:
		/// void PerformConnect()
		/// {
		///		Pop3 client = new Pop3();
		///		client.BeginConnect("MyServer", 25, new AsyncCallback(this.OnConnected), client);
		/// }
		/// void OnConnected(IAsyncResult asyncResult)
		/// {
		///		Pop3 client = (Pop3)asyncResult.AsyncState;
		///		string greetingMessage = client.EndConnect(asyncResult);
		/// }
		/// </code>
		/// </example>
		public static IAsyncResult BeginConnect(this Pop3 instance, string serverName, int serverPort, AsyncCallback callback, object state)
		{
			// Each extension forwards to the matching Internal member of Pop3 unchanged. Argument
			// checks, state checks and exceptions all come from that member.
			return instance.BeginConnectInternal(serverName, serverPort, callback, state);
		}

		/// <summary>Asynchronously opens a POP3 connection.</summary>
		/// <param name="serverName">The host name of the MIME server.</param>
		/// <param name="serverPort">The port number of the MIME server.</param>
		/// <param name="parameters"><see cref="TlsParameters"/> that represents initial parameters of the session.
		/// Will be ignored if <see cref="Pop3.SecurityMode"/> equals to <see cref="Pop3Security.None"/>.</param>
		/// <param name="security">One of the <see cref="Pop3Security"/> values.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>serverName</i> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>serverPort</i> is less than 0.</exception>
		/// <exception cref="InvalidOperationException"><see cref="Pop3"/> component is already connected, or a connection is being established.</exception>
		/// <exception cref="Pop3Exception">An error occurs while connecting to POP3 server.</exception>
		/// <example>
		/// <code>
		/// C#:
		/// void PerformConnect()
		/// {
		///		Pop3 client = new Pop3();
		///		client.BeginConnect("MyServer", 25, new AsyncCallback(this.OnConnected), client);
		/// }
		/// void OnConnected(IAsyncResult asyncResult)
		/// {
		///		Pop3 client = (Pop3)asyncResult.AsyncState;
		///		string greetingMessage = client.EndConnect(asyncResult);
		/// }
		/// </code>
		/// </example>
		public static IAsyncResult BeginConnect(this Pop3 instance, string serverName, int serverPort, TlsParameters parameters, Pop3Security security, AsyncCallback callback, object state)
		{
			// The security parameters are passed through together. Per the documentation,
			// parameters are ignored when the security mode is None.
			return instance.BeginConnectInternal(serverName, serverPort, parameters, security, callback, state);
		}

		/// <summary>Asynchronously opens a POP3 connection.</summary>
		/// <param name="serverName">The host name of the MIME server.</param>
		/// <param name="security">One of the <see cref="SslMode"/> values.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>serverName</i> is null.</exception>
		/// <exception cref="InvalidOperationException"><see cref="Pop3"/> component is already connected, or a connection is being established.</exception>
		/// <exception cref="Pop3Exception">An error occurs while connecting to POP3 server.</exception>
		/// <example>
		/// <code>
		/// C#:
		/// void PerformConnect()
		/// {
		///		Pop3 client = new Pop3();
		///		client.BeginConnect("MyServer", 25, new AsyncCallback(this.OnConnected), client);
		/// }
		/// void OnConnected(IAsyncResult asyncResult)
		/// {
		///		Pop3 client = (Pop3)asyncResult.AsyncState;
		///		string greetingMessage = client.EndConnect(asyncResult);
		/// }
		/// </code>
		/// </example>
		public static IAsyncResult BeginConnect(this Pop3 instance, string serverName, SslMode security, AsyncCallback callback, object state)
		{
			// No port is given here, so the port is chosen by the Internal overload according to
			// the security mode.
			return instance.BeginConnectInternal(serverName, security, callback, state);
		}

		/// <summary>Asynchronously opens a POP3 connection.</summary>
		/// <param name="serverName">The host name of the MIME server.</param>
		/// <param name="serverPort">The port number of the MIME server.</param>
		/// <param name="security">One of the <see cref="SslMode"/> values.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>serverName</i> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>serverPort</i> is less than 0.</exception>
		/// <exception cref="InvalidOperationException"><see cref="Pop3"/> component is already connected, or a connection is being established.</exception>
		/// <exception cref="Pop3Exception">An error occurs while connecting to POP3 server.</exception>
		/// <example>
		/// <code>
		/// C#:
		/// void PerformConnect()
		/// {
		///		Pop3 client = new Pop3();
		///		client.BeginConnect("MyServer", 25, SslMode.Implicit, new AsyncCallback(this.OnConnected), client);
		/// }
		/// void OnConnected(IAsyncResult asyncResult)
		/// {
		///		Pop3 client = (Pop3)asyncResult.AsyncState;
		///		string greetingMessage = client.EndConnect(asyncResult);
		/// }
		/// </code>
		/// </example>
		public static IAsyncResult BeginConnect(this Pop3 instance, string serverName, int serverPort, SslMode security, AsyncCallback callback, object state)
		{
			return instance.BeginConnectInternal(serverName, serverPort, security, callback, state);
		}

		/// <summary>Finishes asynchronous connection attempt.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginConnect(Pop3, string, int, AsyncCallback, object)"/> call.</param>
		/// <returns>A <see cref="String">string</see> representing the greeting message, sent by POP3 server.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginConnect(Pop3, string, int, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndConnect is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while connecting to POP3 server.</exception>
		/// <example><include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3/method[@name="BeginConnect"][4]/example'/></example>
		public static string EndConnect(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Must be given the IAsyncResult from a BeginConnect on the same instance. It returns
			// the server greeting.
			return instance.EndConnectInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous POP3 log out procedure.</summary>
		/// <param name="rollbackChanges">Determines whether to rollback changes made on the server
		/// during transaction.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.</exception>
		/// <exception cref="Pop3Exception">An error occurs while disconnecting to POP3 server.</exception>
		/// <example><include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3/method[@name="BeginDisconnect"]/example'/></example>
		public static IAsyncResult BeginDisconnect(this Pop3 instance, bool rollbackChanges, AsyncCallback callback, object state)
		{
			// rollbackChanges is passed through to the disconnect operation unchanged.
			return instance.BeginDisconnectInternal(rollbackChanges, callback, state);
		}

		/// <summary>Finishes asynchronous POP3 log out procedure.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginDisconnect"/> call.</param>
		/// <returns>An <see cref="String">string</see> representing a termination message, sent by POP3 server.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginDisconnect"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndDisconnect is called multiple times with the same <i>asyncResult</i>.</exception>
		public static string EndDisconnect(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Returns the termination message from the server.
			return instance.EndDisconnectInternal(asyncResult);
		}

		/// <summary>Asynchronously sends an explicit SSL/TLS transfer initiation request.</summary>
		/// <param name="parameters">An instance of <see cref="TlsParameters"/> which specify parameters of the session. If null, current values will be used.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server>.- or - 
		/// POP3 component is already connected over SSL/TLS connection.</exception>
		/// <exception cref="Pop3Exception">An error occurs while performing a TLS transfer initiation request.</exception>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public static IAsyncResult BeginSecure(this Pop3 instance, TlsParameters parameters, AsyncCallback callback, object state)
		{
			// Hidden from the editor and designer, but still callable. A null parameters value
			// keeps the current TLS settings.
			return instance.BeginSecureInternal(parameters, callback, state);
		}

		/// <summary>Asynchronously sends an explicit SSL/TLS transfer initiation request.</summary>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.- or - 
		/// POP3 component is already connected over SSL/TLS connection.</exception>
		/// <exception cref="Pop3Exception">An error occurs while performing a TLS transfer initiation request.</exception>
		public static IAsyncResult BeginSecure(this Pop3 instance, AsyncCallback callback, object state)
		{
			// Uses the instance's current TLS settings.
			return instance.BeginSecureInternal(callback, state);
		}

		/// <summary>Finishes a Transport Layer Security connection sequence.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginSecure(Pop3, TlsParameters, AsyncCallback, object)"/> call.</param>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginSecure(Pop3, TlsParameters, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndSecure is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while initiating a TLS session.</exception>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public static void EndSecure(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Completes either BeginSecure overload. Nothing is returned, so failures appear only
			// as exceptions.
			instance.EndSecureInternal(asyncResult);
		}

		/// <summary>Asynchronously attempts to authenticate a user to the POP3 server using specified method.</summary>
		/// <param name="method">The authentication method to use.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.</exception>
		/// <exception cref="Pop3Exception">An error occurs while authenticating user. Use Status property for error details.</exception>
		public static IAsyncResult BeginLogin(this Pop3 instance, Pop3Authentication method, AsyncCallback callback, object state)
		{
			// The credentials come from the instance rather than from this call.
			return instance.BeginLoginInternal(method, callback, state);
		}

		/// <summary>Asynchronously performs authentication of the client using Generic Security services Application Program Interface (GSSAPI).</summary>
		/// <param name="provider">An instance of <see cref="GssApiProvider"/> class that provides authentication services.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.</exception>	
		/// <exception cref="Pop3Exception">An error occurs while authenticating user. Use Status property for error details.</exception>
		public static IAsyncResult BeginLogin(this Pop3 instance, GssApiProvider provider, AsyncCallback callback, object state)
		{
			// Authenticates through the supplied GSSAPI provider instead of a user name and
			// password.
			return instance.BeginLoginInternal(provider, callback, state);
		}

		/// <summary>Asynchronously attempts to authenticate a user to the POP3 server using specified method.</summary>
		/// <param name="userName">The client UserName to authenticate by.</param>
		/// <param name="password">The client Password to authenticate by.</param>
		/// <param name="method">The authentication method to use.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>userName</i> is null.- or -
		/// <i>password</i> is null.- or -
		/// <i>method</i> is <see cref="Pop3Authentication.GssApi"/>.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.</exception>
		/// <exception cref="Pop3Exception">An error occurs while authenticating user. Use Status property for error details.</exception>
		public static IAsyncResult BeginLogin(this Pop3 instance, string userName, string password, Pop3Authentication method, AsyncCallback callback, object state)
		{
			// Per the documentation, GssApi is rejected as a method here, because that method
			// needs a provider.
			return instance.BeginLoginInternal(userName, password, method, callback, state);
		}

		/// <summary>Finishes asynchronous authentication of the user to the POP3 server.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginLogin(Pop3, string, string, Pop3Authentication, AsyncCallback, object)"/> call.</param>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginLogin(Pop3, string, string, Pop3Authentication, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndLogin is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while authenticating user. Use Status property for error details.</exception>
		public static void EndLogin(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Completes any BeginLogin overload. A failed login surfaces here as Pop3Exception,
			// with its Status set.
			instance.EndLoginInternal(asyncResult);
		}

		/// <summary>Asynchronously resurrects any messages that are currently marked as deleted in the server-based mail drop.</summary>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while un-marking messages. Use Status property for error details.</exception>
		public static IAsyncResult BeginUndelete(this Pop3 instance, AsyncCallback callback, object state)
		{
			// Un-marks all messages marked for deletion, not a chosen subset.
			return instance.BeginUndeleteInternal(callback, state);
		}

		/// <summary>Finishes asynchronous operation of resurrecting deleted message the server-based mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginUndelete"/> call.</param>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginUndelete"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndUndelete is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while un-marking messages. Use Status property for error details.</exception>
		public static void EndUndelete(this Pop3 instance, IAsyncResult asyncResult)
		{
			instance.EndUndeleteInternal(asyncResult);
		}

		/// <summary>Asynchronously tags a mail message for deletion from server-based mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while marking message deleted. Use Status property for error details.</exception>
		public static IAsyncResult BeginDelete(this Pop3 instance, int sequenceNumber, AsyncCallback callback, object state)
		{
			// The sequence number is validated by the Internal member against the mailbox count.
			return instance.BeginDeleteInternal(sequenceNumber, callback, state);
		}

		/// <summary>Finishes asynchronous operation of tagging a mail message for deletion from the server-based mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginDelete(Pop3, int, AsyncCallback, object)"/> call.</param>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginDelete(Pop3, int, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndDelete is called multiple times with the same <i>asyncResult</i>.</exception> 
		/// <exception cref="Pop3Exception">An error occurs while marking message deleted. Use Status property for error details.</exception>
		public static void EndDelete(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Completes the delete started by BeginDelete. Nothing is returned, so failures appear
			// only as Pop3Exception.
			instance.EndDeleteInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving list of messages along with their UIDs and sizes from the server-based mail drop.</summary>
		/// <param name="fields">One or more combination of <see cref="Pop3ListFields"/> values.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving list of messages from the mail drop. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessageList(this Pop3 instance, Pop3ListFields fields, AsyncCallback callback, object state)
		{
			// fields is a flags combination choosing which per-message data to request.
			return instance.BeginGetMessageListInternal(fields, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving list of messages along with their UIDs and sizes from the server-based mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMessageList(Pop3, Pop3ListFields, AsyncCallback, object)"/> call.</param>
		/// <returns>A <see cref="Pop3MessageCollection"/> instance representing a collection of messages that are present in the mail drop.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMessageList(Pop3, Pop3ListFields, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMessageList is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving list of messages from the mail drop. Use Status property for error details.</exception>
		public static Pop3MessageCollection EndGetMessageList(this Pop3 instance, IAsyncResult asyncResult)
		{
			// The returned collection is filled from the server listing. Duplicate keys in that
			// listing can surface here as Pop3Exception with status ServerProtocolViolation.
			return instance.EndGetMessageListInternal(asyncResult);
		}

		/// <summary>Asynchronously retrieves the headers for a mail message from the server-based mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="output">The <see cref="Stream"/> object to write the retrieved headers to.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="ArgumentNullException"><i>output</i> is null.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.- or -
		/// POP3 component was recently connected to a server and the user was not authenticated.- or -
		/// Another message-transfer operation is already in progress.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message headers. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessageHeaders(this Pop3 instance, int sequenceNumber, Stream output, AsyncCallback callback, object state)
		{
			// The caller owns output, and it receives only the headers. Only one message transfer
			// may run at a time.
			return instance.BeginGetMessageHeadersInternal(sequenceNumber, output, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving headers for a mail message from the server-based mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMessageHeaders(Pop3, int, Stream, AsyncCallback, object)"/> call.</param>
		/// <returns>An actual amount of bytes read from the server.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMessageHeaders(Pop3, int, Stream, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMessageHeaders is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message headers. Use Status property for error details.</exception>
		public static long EndGetMessageHeaders(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Returns the number of bytes read from the server, not the number written to output.
			return instance.EndGetMessageHeadersInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving information about message from the server-based mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="fields">One or more combination of <see cref="Pop3ListFields"/> values.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving information about message from the mail drop. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessageInfo(this Pop3 instance, int sequenceNumber, Pop3ListFields fields, AsyncCallback callback, object state)
		{
			// Requests the listed fields for the single message with this sequence number.
			return instance.BeginGetMessageInfoInternal(sequenceNumber, fields, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving information about message from the server-based mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMessageInfo(Pop3, int, Pop3ListFields, AsyncCallback, object)"/> call.</param>
		/// <returns>A <see cref="Pop3MessageInfo"/> object that represents a message in the mail drop, identifed by specified sequence number.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMessageInfo(Pop3, int, Pop3ListFields, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMessageInfo is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving information about message from the mail drop. Use Status property for error details.</exception>
		public static Pop3MessageInfo EndGetMessageInfo(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Returns the message info for the sequence number given to BeginGetMessageInfo.
			return instance.EndGetMessageInfoInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of sending an arbitrary command to POP3 server.</summary>
		/// <param name="command">Command to send to POP3 server, without ending &lt;CR&gt;&lt;LF&gt;.</param>
		/// <param name="multiline">Identifies whether to read multiple response.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>command</i> is null.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.- or -
		/// POP3 component was recently connected to a server and the user was not authenticated.</exception>
		/// <exception cref="Pop3Exception">An error occurs while sending a command. Use Status property for error details.</exception>
		public static IAsyncResult BeginSendCommand(this Pop3 instance, string command, bool multiline, AsyncCallback callback, object state)
		{
			// The command is sent without a trailing CRLF, which is added by the Internal member.
			// multiline selects whether a multi-line response is read.
			return instance.BeginSendCommandInternal(command, multiline, callback, state);
		}

		/// <summary>Finishes an asynchronous operation of sending an arbitrary command to POP3 server.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginSendCommand"/> call.</param>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginSendCommand"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndSendCommand is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while sending a command. Use Status property for error details.</exception>
		/// <example><include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3/method[@name="BeginSendCommand"][1]/example'/></example>
		public static void EndSendCommand(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Nothing is returned. The response is read with BeginReadResponse or observed through
			// the ResponseReceived event.
			instance.EndSendCommandInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of reading a response from the POP3 server. Can be used after executing the <see cref="Pop3.SendCommand(string, bool)"/> method.</summary>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.</exception>
		/// <exception cref="Pop3Exception">An error occurs while reading a response. Use Status property for error details.</exception>
		public static IAsyncResult BeginReadResponse(this Pop3 instance, AsyncCallback callback, object state)
		{
			// Meant to follow a command sent earlier. It reads the next response without sending
			// anything.
			return instance.BeginReadResponseInternal(callback, state);
		}

		/// <summary>Finishes an asynchronous operation of reading a response from the POP3 server.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginReadResponse"/> call.</param>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginReadResponse"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndSendCommand is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while reading a response. Use Status property for error details.</exception>
		/// <example><include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3/method[@name="BeginSendCommand"][1]/example'/></example>
		public static string EndReadResponse(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Returns the response text read from the server.
			return instance.EndReadResponseInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving a mail message from the server-based mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="output">The <see cref="Stream"/> object to write the retrieved message to.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="ArgumentNullException"><i>output</i> is null.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.- or -
		/// Another message-transfer operation is already in progress.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message headers. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessage(this Pop3 instance, int sequenceNumber, Stream output, AsyncCallback callback, object state)
		{
			// The caller owns output, and it is not disposed here. Only one message transfer may
			// run at a time.
			return instance.BeginGetMessageInternal(sequenceNumber, output, callback, state);
		}

		/// <overloads>Starts an asynchronous operation of retrieving a mail message from the server-based mail drop.</overloads>
		/// <summary>Starts an asynchronous operation of retrieving a mail message from the server-based mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="fileName">The filename to write the retrieved message to.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="ArgumentNullException"><i>fileName</i> is null.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.- or -
		/// POP3 component was recently connected to a server and the user was not authenticated.- or -
		/// Another message-transfer operation is already in progress.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message headers. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessage(this Pop3 instance, int sequenceNumber, string fileName, AsyncCallback callback, object state)
		{
			// Writes to a file named by the caller instead of a caller-owned stream.
			return instance.BeginGetMessageInternal(sequenceNumber, fileName, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving a mail message from the server-based mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMessage(Pop3, int, Stream, AsyncCallback, object)"/> or <see cref="BeginGetMessage(Pop3, int, string, AsyncCallback, object)"/> call.</param>
		/// <returns>An actual amount of bytes read from the server.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMessage(Pop3, int, Stream, AsyncCallback, object)"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMessage is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message headers. Use Status property for error details.</exception>
		public static long EndGetMessage(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Completes either BeginGetMessage overload and returns the byte count read.
			return instance.EndGetMessageInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving the total number of mail messages in the mail drop.</summary>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving message count. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessageCount(this Pop3 instance, AsyncCallback callback, object state)
		{
			// Asks the server for the number of messages in the mailbox.
			return instance.BeginGetMessageCountInternal(callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving the total number of mail messages in the mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMessageCount"/> call.</param>
		/// <returns>An <see cref="Int32">integer</see> value that represents the total number of mail messages in the mail drop.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMessageCount"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMessageCount is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving message count. Use Status property for error details.</exception>
		/// <example><include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3/method[@name="BeginGetMessageCount"]/example'/></example>
		public static int EndGetMessageCount(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Returns the total number of messages in the mailbox.
			return instance.EndGetMessageCountInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving the total size of all mail messages in the mail drop.</summary>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving mailbox size. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMailboxSize(this Pop3 instance, AsyncCallback callback, object state)
		{
			// Asks the server for the total size of all messages in the mailbox.
			return instance.BeginGetMailboxSizeInternal(callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving the total size of all mail messages in the mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMailboxSize"/> call.</param>
		/// <returns>An <see cref="Int64">integer</see> value that represents the total size of all mail messages in the mail drop.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMailboxSize"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMailboxSize is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while retrieving mailbox size. Use Status property for error details.</exception>
		public static long EndGetMailboxSize(this Pop3 instance, IAsyncResult asyncResult)
		{
			// The total is returned as a long, so mailboxes over 2 GB do not overflow.
			return instance.EndGetMailboxSizeInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving a message from the the mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message and creating MimeMessage. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMimeMessage(this Pop3 instance, int sequenceNumber, AsyncCallback callback, object state)
		{
			// Downloads the whole message and parses it into a MimeMessage.
			return instance.BeginGetMimeMessageInternal(sequenceNumber, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving a message from the mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMimeMessage"/> call.</param>
		/// <returns>A <see cref="MimeMessage"/> instance that contains message downloaded from the mail drop. Can be null if the message is corrupted and Pop3 has Clean parameter set to true.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMimeMessage"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMimeMessage is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message and constructing a <see cref="MimeMessage"/>. Use Status property for error details.</exception>
		public static MimeMessage EndGetMimeMessage(this Pop3 instance, IAsyncResult asyncResult)
		{
			// May return null for a corrupted message when Clean is set, so callers must check the
			// result.
			return instance.EndGetMimeMessageInternal(asyncResult);
		}

		/// <summary>Starts an asynchronous operation of retrieving a message from the the mail drop.</summary>
		/// <param name="sequenceNumber">The sequence number of a message on the server.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><i>sequenceNumber</i> is less than 0 or grater than number of messages in the mail drop.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message and creating <see cref="MailMessage"/>.
		/// Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMailMessage(this Pop3 instance, int sequenceNumber, AsyncCallback callback, object state)
		{
			// Downloads the whole message and converts it to a MailMessage.
			return instance.BeginGetMailMessageInternal(sequenceNumber, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving a message from the mail drop.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMailMessage"/> call.</param>
		/// <returns>A <see cref="MailMessage"/> instance that contains message downloaded from the mail drop.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMailMessage"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMailMessage is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while downloading message and constructing a <see cref="MailMessage"/>. Use Status property for error details.</exception>
		/// <exception cref="ArgumentException">Invalid characters in one or more addresses: To, CC, Bcc or From.
		/// MessageId or one or more headers of MailMessage contain invalid characters.</exception>
		public static MailMessage EndGetMailMessage(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Besides Pop3Exception, address or header characters that MailMessage rejects raise
			// ArgumentException here.
			return instance.EndGetMailMessageInternal(asyncResult);
		}

		/// <summary>Asynchronously retrieves a message sequence number in the mail drop that is associated with specified message UIDL.</summary>
		/// <param name="uniqueId">The UIDL of a message on the server.</param>
		/// <param name="callback">The delegate to be executed when the asynchronous operation is completed. Can be null.</param>
		/// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="IAsyncResult"/> instance that references the asynchronous request.</returns>
		/// <exception cref="ArgumentNullException"><i>uniqueId</i> is null.</exception>
		/// <exception cref="InvalidOperationException">POP3 component is not connected to a server.
		/// User is not authenticated with appropriate method.</exception>
		/// <exception cref="Pop3Exception">An error occurs while searching for a message with specified UID. Use Status property for error details.</exception>
		public static IAsyncResult BeginGetMessageSequenceNumber(this Pop3 instance, string uniqueId, AsyncCallback callback, object state)
		{
			// uniqueId must not be null. A non-null ID that is not in the mailbox is reported
			// through the End call, not thrown.
			return instance.BeginGetMessageSequenceNumberInternal(uniqueId, callback, state);
		}

		/// <summary>Finishes asynchronous operation of retrieving a message sequence number in the mail drop that is associated with specified message UIDL.</summary>
		/// <param name="asyncResult"><see cref="IAsyncResult"/> returned from <see cref="BeginGetMessageSequenceNumber"/> call.</param>
		/// <returns>An <see cref="Int32">integer</see> value that represents the sequence number of the message in the mail drop, identified by specified timestamp.
		/// null if such message does not exist.</returns>
		/// <exception cref="ArgumentNullException"><i>asyncResult</i> is null.</exception>
		/// <exception cref="ArgumentException"><i>asyncResult</i> did not originate from a <see cref="BeginGetMessageSequenceNumber"/> method on the current instance.</exception>
		/// <exception cref="InvalidOperationException">EndGetMessageSequenceNumber is called multiple times with the same <i>asyncResult</i>.</exception>
		/// <exception cref="Pop3Exception">An error occurs while searching for a message with specified UID. Use Status property for error details.</exception>
		public static int? EndGetMessageSequenceNumber(this Pop3 instance, IAsyncResult asyncResult)
		{
			// Returns null when no message has this unique ID, so a missing message is not an
			// error.
			return instance.EndGetMessageSequenceNumberInternal(asyncResult);
		}
	}
}
