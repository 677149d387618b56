using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.IO;
using AlsaVia.Connection;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net {
	public partial class Imap : ClientConnector, IDisposable {
		#region StoreRawMessageAsync
		/// <summary>
		/// Appends a message to a folder.
		/// </summary>
		/// <param name="folder">The folder in which the message should be stored.</param>
		/// <param name="input">A stream to read the raw message data from.</param>
		/// <param name="flags">Flags indicating the message's state.</param>
		/// <param name="internalDate">The message's date and time.</param>
		/// <param name="keywords">The keywords to set on the message.</param>
		public Task<string> StoreRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, object state=null) {
			// Each argument is checked before the operation is queued, so invalid input throws
			// synchronously and never produces a failed task.
			if ( folder==null )
				throw new ArgumentNullException("folder");
			if ( folder.Length==0 )
				throw new ArgumentException("String cannot have zero length.", "folder");
			if ( input==null )
				throw new ArgumentNullException("input");
			if ( internalDate==null )
				throw new ArgumentNullException("internalDate");
			// Reading Length throws on streams that cannot seek, so the raw message must come from
			// a seekable stream. The size is checked here, before any command is queued.
			long length=input.Length;
			// A message longer than int.MaxValue bytes (2,147,483,647) is refused at once rather
			// than partway through the upload.
			if ( length>int.MaxValue )
				throw new InvalidOperationException("Stream is too long.");
			return insync_op<string>(Commands.StoreRawMessage, state, folder, input, flags, internalDate, keywords);
		}
		internal IAsyncResult BeginStoreRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, AsyncCallback callback, object state) {
			// This overload has no keyword parameter, so it forwards null keywords. Only the
			// public task method lets a caller set keywords.
			return BeginStoreRawMessage(folder, input, flags, internalDate, null, callback, state);
		}
		internal string EndStoreRawMessage(IAsyncResult ar) {
			// The result is cast to string, so this End method may only complete operations
			// started with Commands.StoreRawMessage.
			return (string)end_op(ar, "StoreRawMessage", Commands.StoreRawMessage);
		}
		#endregion
		#region SendCommand
		internal IAsyncResult BeginSendCommand(string command, object[] parameters, AsyncCallback callback, object state) {
			if ( command==null )
				throw new ArgumentNullException("command");
			if ( command.Length==0 )
				throw new ArgumentException("Command has zero length.", "command");
			if ( parameters==null )
				throw new ArgumentNullException("parameters");
			// The parameter array is wrapped as one element, so the operation gets exactly two
			// arguments: the command string and the whole parameter array. Without the wrapper the
			// array's items would become separate operation arguments.
			return begin_op(false, Commands.SendCommand, callback, state, new object[] { command, parameters });
		}
		/// <summary>
		/// Sends a raw command to the IMAP server.
		/// </summary>
		/// <param name="command">The command string.</param>
		/// <param name="parameters">An array of the command's tagged parameters. The corresponding tag must exist in the command string. Each tag may appear more than once, in this case each value in the array is used. For example, the following command string: EXAMPLE={0}{0}, and the following parameter list: 1, 2, requires a parameter list with the following values: 1, 1, 2, 2.</param>
		public Task SendCommandAsync(string command, object[] parameters, object state=null) {
			if ( command==null )
				throw new ArgumentNullException("command");
			if ( command.Length==0 )
				throw new ArgumentException("Command has zero length.", "command");
			if ( parameters==null )
				throw new ArgumentNullException("parameters");
			// Gives the same two-argument shape as BeginSendCommand: the command string, then the
			// parameter array as a single object.
			return insync_op<object>(Commands.SendCommand, state, command, parameters);
		}
		internal void EndSendCommand(IAsyncResult ar) {
			end_op(ar, "SendCommand", Commands.SendCommand);
		}
		#endregion
		#region ReadResponseAsync
		internal IAsyncResult BeginReadResponse(AsyncCallback callback, object state) {
			return begin_op(false, Commands.ReadResponse, callback, state);
		}
		/// <summary>
		/// Reads a response from the IMAP server. This method is used to handle responses after a command has been sent. A call to this method doesn't wait for the command to finish, but whenever the server program sends a response.
		/// </summary>
		public Task<ImapResponse> ReadResponseAsync(object state=null) {
			// Reads whatever response the server sends next. The caller must pair this with a
			// command sent earlier, because no command is sent here.
			return insync_op<ImapResponse>(Commands.ReadResponse, state);
		}
		internal ImapResponse EndReadResponse(IAsyncResult ar) {
			return (ImapResponse)end_op(ar, "ReadResponse", Commands.ReadResponse);
		}
		#endregion
		#region DeleteMessageAsync overloads
		internal IAsyncResult BeginDeleteMessage(ImapMessageSet messageSet, AsyncCallback callback, object state) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			// Deleting only adds the Deleted flag to the message set. It is the same flag action
			// that undelete reverses, so both go through Commands.DeleteMessage.
			return begin_op(false, Commands.DeleteMessage, callback, state, new object[] { messageSet, ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Deletes messages.
		/// </summary>
		/// <param name="messageSet">A message set object specifying the messages to delete.</param>
		public Task DeleteMessageAsync(ImapMessageSet messageSet, object state=null) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			return insync_op<object>(Commands.DeleteMessage, state, messageSet, ImapFlagAction.Add, ImapMessageFlags.Deleted);
		}
		internal IAsyncResult BeginDeleteMessage(int sequenceNumber, AsyncCallback callback, object state) {
			// The sequence number is converted to a one-item message set and is not range-checked
			// before queuing. Any rejection comes from FromValue or from the server.
			return begin_op(false, Commands.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromValue(sequenceNumber), ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Deletes a message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to delete.</param>
		public Task DeleteMessageAsync(int sequenceNumber, object state=null) {
			return insync_op<object>(Commands.DeleteMessage, state, ImapMessageSet.FromValue(sequenceNumber), ImapFlagAction.Add, ImapMessageFlags.Deleted);
		}
		internal IAsyncResult BeginDeleteMessage(string uniqueId, AsyncCallback callback, object state) {
			// As with the sequence-number overload, the unique ID is wrapped in a one-item set
			// without a separate null or format check here.
			return begin_op(false, Commands.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromValue(uniqueId), ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Deletes a message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to delete.</param>
		public Task DeleteMessageAsync(string uniqueId, object state=null) {
			return insync_op<object>(Commands.DeleteMessage, state, ImapMessageSet.FromValue(uniqueId), ImapFlagAction.Add, ImapMessageFlags.Deleted);
		}
		internal void EndDeleteMessage(IAsyncResult ar) {
			end_op(ar, "DeleteMessage", Commands.DeleteMessage);
		}
		#endregion
		#region UndeleteMessageAsync overloads
		internal IAsyncResult BeginUndeleteMessage(ImapMessageSet messageSet, AsyncCallback callback, object state) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			// Undelete reuses the delete command with ImapFlagAction.Remove, so it clears the
			// Deleted flag instead of setting it.
			return begin_op(false, Commands.DeleteMessage, callback, state, new object[] { messageSet, ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Undeletes deleted messages.
		/// </summary>
		/// <param name="messageSet">A message set object specifying the messages to undelete.</param>
		public Task UndeleteMessageAsync(ImapMessageSet messageSet, object state=null) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			return insync_op<object>(Commands.DeleteMessage, state, messageSet, ImapFlagAction.Remove, ImapMessageFlags.Deleted);
		}
		internal IAsyncResult BeginUndeleteMessage(int sequenceNumber, AsyncCallback callback, object state) {
			return begin_op(false, Commands.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromValue(sequenceNumber), ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Undeletes a deleted message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to undelete.</param>
		public Task UndeleteMessageAsync(int sequenceNumber, object state=null) {
			return insync_op<object>(Commands.DeleteMessage, state, ImapMessageSet.FromValue(sequenceNumber), ImapFlagAction.Remove, ImapMessageFlags.Deleted);
		}
		internal IAsyncResult BeginUndeleteMessage(string uniqueId, AsyncCallback callback, object state) {
			return begin_op(false, Commands.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromValue(uniqueId), ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Undeletes a deleted message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to undelete.</param>
		public Task UndeleteMessageAsync(string uniqueId, object state=null) {
			return insync_op<object>(Commands.DeleteMessage, state, ImapMessageSet.FromValue(uniqueId), ImapFlagAction.Remove, ImapMessageFlags.Deleted);
		}
		internal void EndUndeleteMessage(IAsyncResult ar) {
			// Undelete operations are started under Commands.DeleteMessage, so this End method
			// must pass that code and not a separate undelete code.
			end_op(ar, "UndeleteMessage", Commands.DeleteMessage);
		}
		#endregion
		#region GetMessageAsync overloads
		internal IAsyncResult BeginGetMessage(int sequenceNumber, Stream output, long remoteOffset, int length, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			// Only the start offset is checked. Length is passed through unchecked, and -1 means
			// the whole message.
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return begin_op(false, Commands.GetMessage, callback, state, new object[] { sequenceNumber, output, remoteOffset, length });
		}
		/// <summary>
		/// Receives a message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to receive.</param>
		/// <param name="output">A stream to receive the message.</param>
		/// <param name="remoteOffset">The offset within the message at which to start receiving data.</param>
		/// <param name="length">The maximum number of bytes to receive, -1 to receive the whole message.</param>
		public Task<long> GetMessageAsync(int sequenceNumber, Stream output, long remoteOffset, int length, object state=null) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return insync_op<long>(Commands.GetMessage, state, sequenceNumber, output, remoteOffset, length);
		}
		internal IAsyncResult BeginGetMessage(string uniqueId, Stream output, long remoteOffset, int length, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return begin_op(false, Commands.GetMessageUID, callback, state, new object[] { uniqueId, output, remoteOffset, length });
		}
		/// <summary>
		/// Receives a message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to receive.</param>
		/// <param name="output">A stream to receive the message.</param>
		/// <param name="remoteOffset">The offset within the message at which to start receiving data.</param>
		/// <param name="length">The maximum number of bytes to receive, -1 to receive the whole message.</param>
		public Task<long> GetMessageAsync(string uniqueId, Stream output, long remoteOffset, int length, object state=null) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return insync_op<long>(Commands.GetMessageUID, state, uniqueId, output, remoteOffset, length);
		}
		internal IAsyncResult BeginGetMessage(int sequenceNumber, Stream output, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			// -1L and -1 mean "from the start, whole message". The ranged overloads reject a
			// negative remoteOffset, so callers can reach this sentinel offset only through the
			// overloads without range arguments.
			return begin_op(false, Commands.GetMessage, callback, state, new object[] { sequenceNumber, output, -1L, -1 });
		}
		/// <summary>
		/// Receives a message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to receive.</param>
		/// <param name="output">A stream to receive the message.</param>
		public Task<long> GetMessageAsync(int sequenceNumber, Stream output, object state=null) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			// Uses the same whole-message sentinel as BeginGetMessage: offset -1L and length -1.
			return insync_op<long>(Commands.GetMessage, state, sequenceNumber, output, -1L, -1);
		}
		internal IAsyncResult BeginGetMessage(string uniqueId, Stream output, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			// Same whole-message sentinel, keyed by unique ID through Commands.GetMessageUID.
			return begin_op(false, Commands.GetMessageUID, callback, state, new object[] { uniqueId, output, -1L, -1 });
		}
		/// <summary>
		/// Receives a message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to receive.</param>
		/// <param name="output">A stream to receive the message.</param>
		public Task<long> GetMessageAsync(string uniqueId, Stream output, object state=null) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			return insync_op<long>(Commands.GetMessageUID, state, uniqueId, output, -1L, -1);
		}
		internal IAsyncResult BeginGetMessage(int sequenceNumber, string fileName, long remoteOffset, int length, AsyncCallback callback, object state) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			// File downloads validate the sequence number before the operation starts, so a bad
			// number fails synchronously. This happens before any file is touched or any command
			// is queued. The stream overloads do not validate it here.
			ImapMessageSet.Validate(sequenceNumber);
			return begin_op(false, Commands.GetFileRange, callback, state, new object[] { sequenceNumber, fileName, remoteOffset, length });
		}
		/// <summary>
		/// Receives a message and saves it to file.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to receive.</param>
		/// <param name="fileName">The path to the file to save the downloaded data to.</param>
		/// <param name="remoteOffset">The offset within the message at which to start receiving data.</param>
		/// <param name="length">The maximum number of bytes to receive, -1 to receive the whole message.</param>
		public Task<long> GetMessageAsync(int sequenceNumber, string fileName, long remoteOffset, int length, object state=null) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			ImapMessageSet.Validate(sequenceNumber);
			return insync_op<long>(Commands.GetFileRange, state, sequenceNumber, fileName, remoteOffset, length);
		}
		internal IAsyncResult BeginGetMessage(string uniqueId, string fileName, long remoteOffset, int length, AsyncCallback callback, object state) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			// The unique ID is validated up front for the same reason: a bad value throws to the
			// caller instead of failing inside the queued operation.
			ImapMessageSet.Validate(uniqueId);
			return begin_op(false, Commands.GetFileRangeUID, callback, state, new object[] { uniqueId, fileName, remoteOffset, length });
		}
		/// <summary>
		/// Receives a message and saves it to file.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to receive.</param>
		/// <param name="fileName">The path to the file to save the downloaded data to.</param>
		/// <param name="remoteOffset">The offset within the message at which to start receiving data.</param>
		/// <param name="length">The maximum number of bytes to receive, -1 to receive the whole message.</param>
		public Task<long> GetMessageAsync(string uniqueId, string fileName, long remoteOffset, int length, object state=null) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			if ( remoteOffset<0 )
				throw ExceptionHelper.OutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			ImapMessageSet.Validate(uniqueId);
			return insync_op<long>(Commands.GetFileRangeUID, state, uniqueId, fileName, remoteOffset, length);
		}
		internal IAsyncResult BeginGetMessage(int sequenceNumber, string fileName, AsyncCallback callback, object state) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			ImapMessageSet.Validate(sequenceNumber);
			// Without a range, the file variant uses Commands.GetFile with only two arguments, not
			// the -1 sentinels used by the stream variant.
			return begin_op(false, Commands.GetFile, callback, state, new object[] { sequenceNumber, fileName });
		}
		/// <summary>
		/// Receives a message and saves it to file.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to receive.</param>
		/// <param name="fileName">The path to the file to save the downloaded data to.</param>
		public Task<long> GetMessageAsync(int sequenceNumber, string fileName, object state=null) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			ImapMessageSet.Validate(sequenceNumber);
			return insync_op<long>(Commands.GetFile, state, sequenceNumber, fileName);
		}
		internal IAsyncResult BeginGetMessage(string uniqueId, string fileName, AsyncCallback callback, object state) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			ImapMessageSet.Validate(uniqueId);
			return begin_op(false, Commands.GetFileUID, callback, state, new object[] { uniqueId, fileName });
		}
		/// <summary>
		/// Receives a message and saves it to file.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to receive.</param>
		/// <param name="fileName">The path to the file to save the downloaded data to.</param>
		public Task<long> GetMessageAsync(string uniqueId, string fileName, object state=null) {
			if ( fileName==null )
				throw new ArgumentNullException("fileName");
			if ( fileName.Length==0 )
				throw new ArgumentException("Path cannot be empty.", "fileName");
			ImapMessageSet.Validate(uniqueId);
			return insync_op<long>(Commands.GetFileUID, state, uniqueId, fileName);
		}
		internal long EndGetMessage(IAsyncResult ar) {
			// Every GetMessage overload, whether by stream or file, sequence number or unique ID,
			// ranged or whole, ends here. All six command codes must therefore be listed. The
			// result is the byte count as a long.
			return (long)end_op(ar, "GetMessage", Commands.GetMessage, Commands.GetMessageUID, Commands.GetFileRange, Commands.GetFileRangeUID, Commands.GetFile, Commands.GetFileUID);
		}
		#endregion
		#region GetMimeMessageAsync overloads
		internal IAsyncResult BeginGetMimeMessage(int sequenceNumber, AsyncCallback callback, object state) {
			return begin_op(false, Commands.GetMimeMessage, callback, state, new object[] { sequenceNumber });
		}
		/// <summary>
		/// Retrieves a MIME message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to retrieve.</param>
		public Task<MimeMessage> GetMimeMessageAsync(int sequenceNumber, object state=null) {
			return insync_op<MimeMessage>(Commands.GetMimeMessage, state, sequenceNumber);
		}
		internal IAsyncResult BeginGetMimeMessage(string uniqueId, AsyncCallback callback, object state) {
			return begin_op(false, Commands.GetMimeMessageUID, callback, state, new object[] { uniqueId });
		}
		/// <summary>
		/// Retrieves a MIME message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to retrieve.</param>
		public Task<MimeMessage> GetMimeMessageAsync(string uniqueId, object state=null) {
			return insync_op<MimeMessage>(Commands.GetMimeMessageUID, state, uniqueId);
		}
		internal MimeMessage EndGetMimeMessage(IAsyncResult ar) {
			// Both the sequence-number and unique-ID forms end here, so both command codes are
			// listed.
			return (MimeMessage)end_op(ar, "GetMimeMessage", Commands.GetMimeMessage, Commands.GetMimeMessageUID);
		}
		#endregion
		#region GetMailMessageAsync overloads
		internal IAsyncResult BeginGetMailMessage(int sequenceNumber, AsyncCallback callback, object state) {
			return begin_op(false, Commands.GetMailMessage, callback, state, new object[] { sequenceNumber });
		}
		/// <summary>
		/// Retrieves a mail message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to retrieve.</param>
		public Task<MailMessage> GetMailMessageAsync(int sequenceNumber, object state=null) {
			return insync_op<MailMessage>(Commands.GetMailMessage, state, sequenceNumber);
		}
		internal IAsyncResult BeginGetMailMessage(string uniqueId, AsyncCallback callback, object state) {
			return begin_op(false, Commands.GetMailMessageUID, callback, state, new object[] { uniqueId });
		}
		/// <summary>
		/// Retrieves a mail message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to retrieve.</param>
		public Task<MailMessage> GetMailMessageAsync(string uniqueId, object state=null) {
			return insync_op<MailMessage>(Commands.GetMailMessageUID, state, uniqueId);
		}
		internal MailMessage EndGetMailMessage(IAsyncResult ar) {
			// Both the sequence-number and unique-ID forms end here, so both command codes are
			// listed.
			return (MailMessage)end_op(ar, "GetMailMessage", Commands.GetMailMessage, Commands.GetMailMessageUID);
		}
		#endregion
		#region GetMessageHeadersAsync overloads
		internal IAsyncResult BeginGetMessageHeaders(int sequenceNumber, Stream output, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			// Headers always go to the caller's stream. The stream must be writable, which is
			// checked before the operation is queued.
			return begin_op(false, Commands.GetMessageHeaders, callback, state, new object[] { sequenceNumber, output });
		}
		/// <summary>
		/// Retrieves message headers.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to retrieve.</param>
		/// <param name="output">A stream to receive the headers.</param>
		public Task<long> GetMessageHeadersAsync(int sequenceNumber, Stream output, object state=null) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			return insync_op<long>(Commands.GetMessageHeaders, state, sequenceNumber, output);
		}
		internal IAsyncResult BeginGetMessageHeaders(string uniqueId, Stream output, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			return begin_op(false, Commands.GetMessageHeadersUID, callback, state, new object[] { uniqueId, output });
		}
		/// <summary>
		/// Retrieves message headers.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to retrieve.</param>
		/// <param name="output">A stream to receive the headers.</param>
		public Task<long> GetMessageHeadersAsync(string uniqueId, Stream output, object state=null) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			return insync_op<long>(Commands.GetMessageHeadersUID, state, uniqueId, output);
		}
		internal long EndGetMessageHeaders(IAsyncResult ar) {
			// Both header variants end here. Like GetMessage, the result is the number of bytes
			// written, as a long.
			return (long)end_op(ar, "GetMessageHeaders", Commands.GetMessageHeaders, Commands.GetMessageHeadersUID);
		}
		#endregion
		#region GetMessagePartAsync overloads
		internal IAsyncResult BeginGetMessagePart(int sequenceNumber, string partId, AsyncCallback callback, object state) {
			// A null stream with false asks for the part to be returned as a byte array. The
			// (Stream) cast keeps the null typed, so the argument array has the same shape as the
			// stream overloads.
			return begin_op(false, Commands.GetMessagePart, callback, state, new object[] { ImapMessageSet.FromValue(sequenceNumber), partId, (Stream)null, false });
		}
		/// <summary>
		/// Retrieves a message part.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to retrieve.</param>
		/// <param name="partId">The part ID.</param>
		public Task<byte[]> GetMessagePartAsync(int sequenceNumber, string partId, object state=null) {
			return insync_op<byte[]>(Commands.GetMessagePart, state, ImapMessageSet.FromValue(sequenceNumber), partId, (Stream)null, false);
		}
		internal IAsyncResult BeginGetMessagePart(string uniqueId, string partId, AsyncCallback callback, object state) {
			return begin_op(false, Commands.GetMessagePart, callback, state, new object[] { ImapMessageSet.FromValue(uniqueId), partId, (Stream)null, false });
		}
		/// <summary>
		/// Retrieves a message part.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to retrieve.</param>
		/// <param name="partId">The part ID.</param>
		public Task<byte[]> GetMessagePartAsync(string uniqueId, string partId, object state=null) {
			return insync_op<byte[]>(Commands.GetMessagePart, state, ImapMessageSet.FromValue(uniqueId), partId, (Stream)null, false);
		}
		internal IAsyncResult BeginGetMessagePart(int sequenceNumber, string partId, Stream output, AsyncCallback callback, object state) {
			// A stream with true asks for the part to be written to the stream. The task overload
			// for this form returns a plain Task, not byte data.
			return begin_op(false, Commands.GetMessagePart, callback, state, new object[] { ImapMessageSet.FromValue(sequenceNumber), partId, output, true });
		}
		/// <summary>
		/// Retrieves a message part.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to retrieve.</param>
		/// <param name="partId">The part ID.</param>
		/// <param name="output">A stream to receive the data.</param>
		public Task GetMessagePartAsync(int sequenceNumber, string partId, Stream output, object state=null) {
			// insync_op<object> is used because data written to the stream is not returned as a
			// result.
			return insync_op<object>(Commands.GetMessagePart, state, ImapMessageSet.FromValue(sequenceNumber), partId, output, true);
		}
		internal IAsyncResult BeginGetMessagePart(string uniqueId, string partId, Stream output, AsyncCallback callback, object state) {
			return begin_op(false, Commands.GetMessagePart, callback, state, new object[] { ImapMessageSet.FromValue(uniqueId), partId, output, true });
		}
		/// <summary>
		/// Retrieves a message part.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to retrieve.</param>
		/// <param name="partId">The part ID.</param>
		/// <param name="output">A stream to receive the data.</param>
		public Task GetMessagePartAsync(string uniqueId, string partId, Stream output, object state=null) {
			return insync_op<object>(Commands.GetMessagePart, state, ImapMessageSet.FromValue(uniqueId), partId, output, true);
		}
		internal byte[] EndGetMessagePart(IAsyncResult ar) {
			// Every part variant, byte array or stream, by sequence number or unique ID, uses
			// Commands.GetMessagePart, so one command code covers them all.
			return (byte[])end_op(ar, "GetMessagePart", Commands.GetMessagePart);
		}
		#endregion
		#region GetMessageListAsync
		internal IAsyncResult BeginGetMessageList(ImapMessageSet messageSet, ImapListFields fields, AsyncCallback callback, object state) {
			// An empty field set is rejected before the message set is checked. If both arguments
			// are bad, the fields error is the one reported.
			if ( (int)fields==0 )
				throw new ArgumentException("No fields specified.", "fields");
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			return begin_op(false, Commands.GetMessageList, callback, state, new object[] { messageSet, fields });
		}
		/// <summary>
		/// Retrieves a list of the messages in the message set.
		/// </summary>
		/// <param name="messageSet">A message set object specifying the messages to retrieve.</param>
		/// <param name="fields">The fields to retrieve for each message.</param>
		public Task<ImapMessageCollection> GetMessageListAsync(ImapMessageSet messageSet, ImapListFields fields, object state=null) {
			if ( (int)fields==0 )
				throw new ArgumentException("No fields specified.", "fields");
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			return insync_op<ImapMessageCollection>(Commands.GetMessageList, state, messageSet, fields);
		}
		internal IAsyncResult BeginGetMessageList(ImapListFields fields, AsyncCallback callback, object state) {
			if ( (int)fields==0 )
				throw new ArgumentException("No fields specified.", "fields");
			// With no message set given, the list covers ImapMessageSet.All.
			return begin_op(false, Commands.GetMessageList, callback, state, new object[] { ImapMessageSet.All, fields });
		}
		#endregion
	}
}
