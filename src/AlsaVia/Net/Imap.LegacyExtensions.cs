using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.ComponentModel;

using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net {
	/// <summary>
	/// Implements the IMAP service.
	/// </summary>
	public partial class Imap {

		/// <summary>
		/// The two IMAP mailbox-name wildcards: '*' matches across hierarchy levels and '%' stops
		/// at the hierarchy delimiter.
		/// </summary>
		private static readonly char[] RefNameChars = new char[]{'*','%'};
		/// <summary>
		/// Capability names from the IMAP protocol, held as one shared array that must not be
		/// modified.
		/// </summary>
		private static readonly string[] AuthExt = new string[]{"IMAP4", "IMAP4rev1"};

	}
}

#region Extensions

namespace AlsaVia.Legacy {

	using AlsaVia.Net;
	
	/// <summary>
	/// Offers extensions to the IMAP base class for legacy support.
	/// </summary>
	public static class ImapExtensions {
		
		/// <summary>
		/// Begins an asynchronous call to "Connect" function.
		/// </summary>
		/// <param name="serverName">FQDN or IP address of the IMAP server to connect to.</param>
		/// <param name="serverPort">Port number on the IMAP server to connect to.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginConnect(this Imap instance, string serverName, int serverPort, AsyncCallback callback, object state) {
			// Forwards unchanged; the wrappers below follow the same pattern and add no validation
			// of their own.
			return instance.BeginConnect(serverName, serverPort, callback, state);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "Connect" function.
		/// </summary>
		/// <param name="serverName">FQDN or IP address of the IMAP server to connect to.</param>
		/// <param name="serverPort">Port number on the IMAP server to connect to.</param>
		/// <param name="parameters">TLS/SSL parameters.</param>
		/// <param name="security">Security mode.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginConnect(this Imap instance, string serverName, int serverPort, TlsParameters parameters, ImapSecurity security, AsyncCallback callback, object state) {
			return instance.BeginConnect(serverName, serverPort, parameters, security, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "Connect" function.
		/// </summary>
		/// <param name="serverName">FQDN or IP address of the IMAP server to connect to.</param>
		/// <param name="security">SSL mode.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginConnect(this Imap instance, string serverName, SslMode security, AsyncCallback callback, object state) {
			return instance.BeginConnect(serverName, security, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "Connect" function.
		/// </summary>
		/// <param name="serverName">FQDN or IP address of the IMAP server to connect to.</param>
		/// <param name="serverPort">Port number on the IMAP server to connect to.</param>
		/// <param name="security">SSL mode.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginConnect(this Imap instance, string serverName, int serverPort, SslMode security, AsyncCallback callback, object state) {
			return instance.BeginConnect(serverName, serverPort, security, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "Connect" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		/// <returns>Server welcome message or Null.</returns>
		public static string EndConnect(this Imap instance, IAsyncResult asyncResult) {
			// Returns whatever the class returns, which per the summary may be null when no
			// welcome text is available.
			return instance.EndConnect(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "Disconnect" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginDisconnect(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginDisconnect(callback, state);
		}
		
		/// <summary>
		/// Asynchronously ends a call to "Disconnect" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		/// <returns>The server bye-bye message.</returns>
		public static string EndDisconnect(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndDisconnect(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "Secure" function.
		/// </summary>
		/// <param name="parameters">TLS/SSL parameters.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false)]
		public static IAsyncResult BeginSecure(this Imap instance, TlsParameters parameters, AsyncCallback callback, object state) {
			// The attributes hide this overload from editor completion and from property browsers,
			// but it remains public and callable.
			return instance.BeginSecure(parameters, callback, state);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "Secure" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSecure(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginSecure(callback, state);
		}
		
		/// <summary>
		/// Asynchronously ends a call to "Secure" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false)]
		public static void EndSecure(this Imap instance, IAsyncResult asyncResult) {
			// Hidden in the same way as the matching Begin overload. It ends results from either
			// BeginSecure form.
			instance.EndSecure(asyncResult);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "Login" function.
		/// </summary>
		/// <param name="method">Authentication method, defaults to 'PLAIN'.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginLogin(this Imap instance, ImapAuthentication method, AsyncCallback callback, object state) {
			return instance.BeginLogin(method, callback, state);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "Login" function.
		/// </summary>
		/// <param name="provider">GSSAPI provider instance.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginLogin(this Imap instance, GssApiProvider provider, AsyncCallback callback, object state) {
			return instance.BeginLogin(provider, callback, state);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "Login" function.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="password">Password.</param>
		/// <param name="method">Authentication method, defaults to 'PLAIN'.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginLogin(this Imap instance, string userName, string password, ImapAuthentication method, AsyncCallback callback, object state) {
			return instance.BeginLogin(userName, password, method, callback, state);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "Login" function.
		/// </summary>
		/// <param name="token">OAuth token.</param>
		/// <param name="method">Authentication method, defaults to 'PLAIN'.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginLogin(this Imap instance, string token, ImapAuthentication method, AsyncCallback callback, object state) {
			return instance.BeginLogin(token, method, callback, state);
		}
		
		/// <summary>
		/// Asynchronously ends a call to "Login" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndLogin(this Imap instance, IAsyncResult asyncResult) {
			instance.EndLogin(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "CheckForUpdates" function.
		/// </summary>
		/// <param name="duration">Maximum time to wait for such responses.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginCheckForUpdates(this Imap instance, int duration, AsyncCallback callback, object state) {
			return instance.BeginCheckForUpdates(duration, callback, state);
		}
		
		/// <summary>
		/// Begins an asynchronous call to "CheckForUpdates" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginCheckForUpdates(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginCheckForUpdates(callback, state);
		}
		
		/// <summary>
		/// Asynchronously ends a call to "CheckForUpdates" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static bool EndCheckForUpdates(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndCheckForUpdates(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "FolderExists" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginFolderExists(this Imap instance, string folder, AsyncCallback callback, object state) {
			return instance.BeginFolderExists(folder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "FolderExists" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static bool EndFolderExists(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndFolderExists(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetFolderList" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="mode">Folder list mode.</param>
		/// <param name="recursive">Whether to include sub-folders.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetFolderList(this Imap instance, string folder, ImapFolderListMode mode, bool recursive, AsyncCallback callback, object state) {
			return instance.BeginGetFolderList(folder, mode, recursive, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetFolderList" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapFolderCollection EndGetFolderList(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndGetFolderList(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "UnselectFolder" function.
		/// </summary>
		/// <param name="purgeDeleted">Whether to purge deleted messages.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginUnselectFolder(this Imap instance, bool purgeDeleted, AsyncCallback callback, object state) {
			return instance.BeginUnselectFolder(purgeDeleted, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "UnselectFolder" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginUnselectFolder(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginUnselectFolder(callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "UnselectFolder" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndUnselectFolder(this Imap instance, IAsyncResult asyncResult) {
			instance.EndUnselectFolder(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "SelectFolder" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="readOnly">Whether to open the folder in read-only mode.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSelectFolder(this Imap instance, string folder, bool readOnly, AsyncCallback callback, object state) {
			return instance.BeginSelectFolder(folder, readOnly, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "SelectFolder" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndSelectFolder(this Imap instance, IAsyncResult asyncResult) {
			instance.EndSelectFolder(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "CreateFolder" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginCreateFolder(this Imap instance, string folder, AsyncCallback callback, object state) {
			return instance.BeginCreateFolder(folder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "CreateFolder" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndCreateFolder(this Imap instance, IAsyncResult asyncResult) {
			instance.EndCreateFolder(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "DeleteFolder" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginDeleteFolder(this Imap instance, string folder, AsyncCallback callback, object state) {
			return instance.BeginDeleteFolder(folder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "DeleteFolder" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndDeleteFolder(this Imap instance, IAsyncResult asyncResult) {
			instance.EndDeleteFolder(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "RenameFolder" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="newFolderName">New folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginRenameFolder(this Imap instance, string folder, string newFolderName, AsyncCallback callback, object state) {
			return instance.BeginRenameFolder(folder, newFolderName, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "RenameFolder" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndRenameFolder(this Imap instance, IAsyncResult asyncResult) {
			instance.EndRenameFolder(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "Subscribe" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSubscribe(this Imap instance, string folder, AsyncCallback callback, object state) {
			return instance.BeginSubscribe(folder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "Subscribe" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndSubscribe(this Imap instance, IAsyncResult asyncResult) {
			instance.EndSubscribe(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "Unsubscribe" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginUnsubscribe(this Imap instance, string folder, AsyncCallback callback, object state) {
			return instance.BeginUnsubscribe(folder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "Unsubscribe" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndUnsubscribe(this Imap instance, IAsyncResult asyncResult) {
			instance.EndUnsubscribe(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetFolderInfo" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetFolderInfo(this Imap instance, string folder, AsyncCallback callback, object state) {
			return instance.BeginGetFolderInfo(folder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetFolderInfo" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapFolder EndGetFolderInfo(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndGetFolderInfo(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "RequestCheckpoint" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginRequestCheckpoint(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginRequestCheckpoint(callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "RequestCheckpoint" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndRequestCheckpoint(this Imap instance, IAsyncResult asyncResult) {
			instance.EndRequestCheckpoint(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "Purge" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginPurge(this Imap instance, ImapMessageSet messageSet, AsyncCallback callback, object state) {
			return instance.BeginPurge(messageSet, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "Purge" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginPurge(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginPurge(callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "Purge" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndPurge(this Imap instance, IAsyncResult asyncResult) {
			instance.EndPurge(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "Search" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="fields">Combination of "ImapListFields" values indicating the information to retrieve.</param>
		/// <param name="parameters">Search parameters.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSearch(this Imap instance, ImapMessageSet messageSet, ImapListFields fields, ImapSearchParameter[] parameters, AsyncCallback callback, object state) {
			return instance.BeginSearch(messageSet, fields, parameters, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "Search" function.
		/// </summary>
		/// <param name="fields">Combination of "ImapListFields" values indicating the information to retrieve.</param>
		/// <param name="parameters">Search parameters.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSearch(this Imap instance, ImapListFields fields, ImapSearchParameter[] parameters, AsyncCallback callback, object state) {
			return instance.BeginSearch(fields, parameters, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "Search" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapMessageCollection EndSearch(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndSearch(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="action">Flag action.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSetMessageFlags(this Imap instance, ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginSetMessageFlags(messageSet, action, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="action">Flag action.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSetMessageFlags(this Imap instance, ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginSetMessageFlags(messageSet, action, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="action">Flag action.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSetMessageFlags(this Imap instance, int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginSetMessageFlags(sequenceNumber, action, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="action">Flag action.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSetMessageFlags(this Imap instance, string uniqueId, ImapFlagAction action, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginSetMessageFlags(uniqueId, action, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="action">Flag action.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSetMessageFlags(this Imap instance, int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginSetMessageFlags(sequenceNumber, action, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="action">Flag action.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSetMessageFlags(this Imap instance, string uniqueId, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginSetMessageFlags(uniqueId, action, flags, keywords, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "SetMessageFlags" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndSetMessageFlags(this Imap instance, IAsyncResult asyncResult) {
			instance.EndSetMessageFlags(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "CopyMessage" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="destinationFolder">Destination folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginCopyMessage(this Imap instance, ImapMessageSet messageSet, string destinationFolder, AsyncCallback callback, object state) {
			return instance.BeginCopyMessage(messageSet, destinationFolder, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "CopyMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="destinationFolder">Destination folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginCopyMessage(this Imap instance, int sequenceNumber, string destinationFolder, AsyncCallback callback, object state) {
			return instance.BeginCopyMessage(sequenceNumber, destinationFolder, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "CopyMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="destinationFolder">Destination folder name.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginCopyMessage(this Imap instance, string uniqueId, string destinationFolder, AsyncCallback callback, object state) {
			return instance.BeginCopyMessage(uniqueId, destinationFolder, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "CopyMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapCopyResult EndCopyMessage(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndCopyMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="message">MIME message.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, message, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="message">Mail message.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, message, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="from">Sender.</param>
		/// <param name="to">Recipients.</param>
		/// <param name="subject">Subject.</param>
		/// <param name="body">Body.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, from, to, subject, body, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="input">Input stream.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, Stream input, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, input, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="path">Path of the local file.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, string path, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, path, flags, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="message">MIME message.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, MimeMessage message, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, message, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="message">Mail message.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, MailMessage message, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, message, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="from">Sender.</param>
		/// <param name="to">Recipients.</param>
		/// <param name="subject">Subject.</param>
		/// <param name="body">Body.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, string from, string to, string subject, string body, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, from, to, subject, body, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="input">Input stream.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, Stream input, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, input, flags, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="path">Path of the local file.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreMessage(this Imap instance, string folder, string path, ImapMessageFlags flags, AsyncCallback callback, object state) {
			return instance.BeginStoreMessage(folder, path, flags, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "StoreMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static string EndStoreMessage(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndStoreMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreRawMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="input">Input stream.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="internalDate">Message internal date.</param>
		/// <param name="keywords">Message keywords.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreRawMessage(this Imap instance, string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, AsyncCallback callback, object state) {
			return instance.BeginStoreMessageWithDate(folder, input, flags, internalDate, keywords, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "StoreRawMessage" function.
		/// </summary>
		/// <param name="folder">Folder name.</param>
		/// <param name="input">Input stream.</param>
		/// <param name="flags">Message flags.</param>
		/// <param name="internalDate">Message internal date.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginStoreRawMessage(this Imap instance, string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, AsyncCallback callback, object state) {
			return instance.BeginStoreRawMessage(folder, input, flags, internalDate, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "StoreRawMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static string EndStoreRawMessage(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndStoreRawMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "SendCommand" function.
		/// </summary>
		/// <param name="command">Command to send.</param>
		/// <param name="parameters">Command parameters.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginSendCommand(this Imap instance, string command, object[] parameters, AsyncCallback callback, object state) {
			return instance.BeginSendCommand(command, parameters, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "SendCommand" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndSendCommand(this Imap instance, IAsyncResult asyncResult) {
			instance.EndSendCommand(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "ReadResponse" function.
		/// </summary>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginReadResponse(this Imap instance, AsyncCallback callback, object state) {
			return instance.BeginReadResponse(callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "ReadResponse" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapResponse EndReadResponse(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndReadResponse(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "DeleteMessage" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginDeleteMessage(this Imap instance, ImapMessageSet messageSet, AsyncCallback callback, object state) {
			return instance.BeginDeleteMessage(messageSet, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "DeleteMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginDeleteMessage(this Imap instance, int sequenceNumber, AsyncCallback callback, object state) {
			return instance.BeginDeleteMessage(sequenceNumber, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "DeleteMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginDeleteMessage(this Imap instance, string uniqueId, AsyncCallback callback, object state) {
			return instance.BeginDeleteMessage(uniqueId, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "DeleteMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndDeleteMessage(this Imap instance, IAsyncResult asyncResult) {
			instance.EndDeleteMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "UndeleteMessage" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginUndeleteMessage(this Imap instance, ImapMessageSet messageSet, AsyncCallback callback, object state) {
			return instance.BeginUndeleteMessage(messageSet, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "UndeleteMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginUndeleteMessage(this Imap instance, int sequenceNumber, AsyncCallback callback, object state) {
			return instance.BeginUndeleteMessage(sequenceNumber, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "UndeleteMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginUndeleteMessage(this Imap instance, string uniqueId, AsyncCallback callback, object state) {
			return instance.BeginUndeleteMessage(uniqueId, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "UndeleteMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static void EndUndeleteMessage(this Imap instance, IAsyncResult asyncResult) {
			instance.EndUndeleteMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="remoteOffset">Offset in the remote message.</param>
		/// <param name="length">Number of bytes to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, int sequenceNumber, Stream output, long remoteOffset, int length, AsyncCallback callback, object state) {
			// The remote offset is a long while the length is an int, so a single ranged read is
			// limited to Int32.MaxValue bytes.
			return instance.BeginGetMessage(sequenceNumber, output, remoteOffset, length, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="remoteOffset">Offset in the remote message.</param>
		/// <param name="length">Number of bytes to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, string uniqueId, Stream output, long remoteOffset, int length, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(uniqueId, output, remoteOffset, length, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, int sequenceNumber, Stream output, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(sequenceNumber, output, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, string uniqueId, Stream output, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(uniqueId, output, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="fileName">Path of the local file.</param>
		/// <param name="remoteOffset">Offset in the remote message.</param>
		/// <param name="length">Number of bytes to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, int sequenceNumber, string fileName, long remoteOffset, int length, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(sequenceNumber, fileName, remoteOffset, length, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="fileName">Path of the local file.</param>
		/// <param name="remoteOffset">Offset in the remote message.</param>
		/// <param name="length">Number of bytes to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, string uniqueId, string fileName, long remoteOffset, int length, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(uniqueId, fileName, remoteOffset, length, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="fileName">Path of the local file.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, int sequenceNumber, string fileName, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(sequenceNumber, fileName, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="fileName">Path of the local file.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessage(this Imap instance, string uniqueId, string fileName, AsyncCallback callback, object state) {
			return instance.BeginGetMessage(uniqueId, fileName, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static long EndGetMessage(this Imap instance, IAsyncResult asyncResult) {
			// Returns a long byte count, which ends any of the GetMessage forms whether they write
			// to a stream or to a file.
			return instance.EndGetMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMimeMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMimeMessage(this Imap instance, int sequenceNumber, AsyncCallback callback, object state) {
			return instance.BeginGetMimeMessage(sequenceNumber, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMimeMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMimeMessage(this Imap instance, string uniqueId, AsyncCallback callback, object state) {
			return instance.BeginGetMimeMessage(uniqueId, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMimeMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static MimeMessage EndGetMimeMessage(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndGetMimeMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMailMessage" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMailMessage(this Imap instance, int sequenceNumber, AsyncCallback callback, object state) {
			return instance.BeginGetMailMessage(sequenceNumber, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMailMessage" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMailMessage(this Imap instance, string uniqueId, AsyncCallback callback, object state) {
			return instance.BeginGetMailMessage(uniqueId, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMailMessage" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static MailMessage EndGetMailMessage(this Imap instance, IAsyncResult asyncResult) {
			return instance.EndGetMailMessage(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessageHeaders" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessageHeaders(this Imap instance, int sequenceNumber, Stream output, AsyncCallback callback, object state) {
			return instance.BeginGetMessageHeaders(sequenceNumber, output, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessageHeaders" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessageHeaders(this Imap instance, string uniqueId, Stream output, AsyncCallback callback, object state) {
			return instance.BeginGetMessageHeaders(uniqueId, output, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMessageHeaders" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static long EndGetMessageHeaders(this Imap instance, IAsyncResult asyncResult) {
			// Returns a long count for the headers written to the caller's stream.
			return instance.EndGetMessageHeaders(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessagePart" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="partId">Part identifier.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessagePart(this Imap instance, int sequenceNumber, string partId, AsyncCallback callback, object state) {
			return instance.BeginGetMessagePart(sequenceNumber, partId, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessagePart" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="partId">Part identifier.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessagePart(this Imap instance, string uniqueId, string partId, AsyncCallback callback, object state) {
			return instance.BeginGetMessagePart(uniqueId, partId, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessagePart" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="partId">Part identifier.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessagePart(this Imap instance, int sequenceNumber, string partId, Stream output, AsyncCallback callback, object state) {
			return instance.BeginGetMessagePart(sequenceNumber, partId, output, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessagePart" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="partId">Part identifier.</param>
		/// <param name="output">Output stream.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessagePart(this Imap instance, string uniqueId, string partId, Stream output, AsyncCallback callback, object state) {
			return instance.BeginGetMessagePart(uniqueId, partId, output, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMessagePart" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static byte[] EndGetMessagePart(this Imap instance, IAsyncResult asyncResult) {
			// Returns the part as a byte array. For the overloads that take an output stream, what
			// this returns depends on the class implementation.
			return instance.EndGetMessagePart(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessageList" function.
		/// </summary>
		/// <param name="messageSet">Set of messages.</param>
		/// <param name="fields">Combination of "ImapListFields" values indicating the information to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessageList(this Imap instance, ImapMessageSet messageSet, ImapListFields fields, AsyncCallback callback, object state) {
			return instance.BeginGetMessageList(messageSet, fields, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessageList" function.
		/// </summary>
		/// <param name="fields">Combination of "ImapListFields" values indicating the information to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessageList(this Imap instance, ImapListFields fields, AsyncCallback callback, object state) {
			return instance.BeginGetMessageList(fields, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMessageList" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapMessageCollection EndGetMessageList(this Imap instance, IAsyncResult asyncResult) {
			// This completes through EndGetMessageList, which checks the GetMessageList tag. It
			// therefore accepts results from both BeginGetMessageList overloads above, provided
			// they start that operation.
			return instance.EndGetMessageList(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessageInfo" function.
		/// </summary>
		/// <param name="sequenceNumber">Message sequence number.</param>
		/// <param name="fields">Combination of "ImapListFields" values indicating the information to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessageInfo(this Imap instance, int sequenceNumber, ImapListFields fields, AsyncCallback callback, object state) {
			// Every wrapper in this class relies on Imap having an accessible instance method with
			// the same signature. Instance methods win over extension methods during overload
			// resolution, so the call reaches the class. If that member were removed or became
			// inaccessible, this call would bind to the extension itself and recurse until the
			// stack overflows.
			return instance.BeginGetMessageInfo(sequenceNumber, fields, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous call to "GetMessageInfo" function.
		/// </summary>
		/// <param name="uniqueId">Message unique ID.</param>
		/// <param name="fields">Combination of "ImapListFields" values indicating the information to retrieve.</param>
		/// <param name="callback">User defined callback function.</param>
		/// <param name="state">Stores any user defined state.</param>
		public static IAsyncResult BeginGetMessageInfo(this Imap instance, string uniqueId, ImapListFields fields, AsyncCallback callback, object state) {
			// This binds to the internal unique-ID overload on Imap, which is reachable only
			// because this class lives in the same assembly.
			return instance.BeginGetMessageInfo(uniqueId, fields, callback, state);
		}

		/// <summary>
		/// Asynchronously ends a call to "GetMessageInfo" function.
		/// </summary>
		/// <param name="asyncResult">Asynchronous call returned object.</param>
		public static ImapMessageInfo EndGetMessageInfo(this Imap instance, IAsyncResult asyncResult) {
			// This completes through EndGetMessageInfo, which accepts results started by either the
			// sequence-number overload or the unique-ID overload.
			return instance.EndGetMessageInfo(asyncResult);
		}

	}
}
#endregion Extensions
