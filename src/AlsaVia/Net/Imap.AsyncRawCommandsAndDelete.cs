using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.IO;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net {
	public partial class Imap {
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
			return StartTask<string>(this, ImapCommand.StoreStreamMessageWithDate, state, new object[] { folder, input, flags, internalDate, keywords });
		}
		internal IAsyncResult BeginStoreRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, AsyncCallback callback, object state) {
			// This overload has no keyword parameter, so it forwards null keywords. Only the
			// public task method lets a caller set keywords.
			return BeginStoreMessageWithDate(folder, input, flags, internalDate, null, callback, state);
		}
		internal string EndStoreRawMessage(IAsyncResult ar) {
			// The result is cast to string, so this End method may only complete operations
			// started with ImapCommand.StoreStreamMessageWithDate.
			return (string)EndOperation(ar, this, "StoreRawMessage", ImapCommand.StoreStreamMessageWithDate);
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
			return BeginOperation(false, this, ImapCommand.SendCommand, callback, state, new object[] { command, parameters });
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
			return StartTask<object>(this, ImapCommand.SendCommand, state, new object[] { command, parameters });
		}
		internal void EndSendCommand(IAsyncResult ar) {
			EndOperation(ar, this, "SendCommand", ImapCommand.SendCommand);
		}
		#endregion
		#region ReadResponseAsync
		internal IAsyncResult BeginReadResponse(AsyncCallback callback, object state) {
			return BeginOperation(false, this, ImapCommand.ReadResponse, callback, state);
		}
		/// <summary>
		/// Reads a response from the IMAP server. This method is used to handle responses after a command has been sent. A call to this method doesn't wait for the command to finish, but whenever the server program sends a response.
		/// </summary>
		public Task<ImapResponse> ReadResponseAsync(object state=null) {
			// Reads whatever response the server sends next. The caller must pair this with a
			// command sent earlier, because no command is sent here.
			return StartTask<ImapResponse>(this, ImapCommand.ReadResponse, state, new object[0]);
		}
		internal ImapResponse EndReadResponse(IAsyncResult ar) {
			return (ImapResponse)EndOperation(ar, this, "ReadResponse", ImapCommand.ReadResponse);
		}
		#endregion
		#region DeleteMessageAsync overloads
		internal IAsyncResult BeginDeleteMessage(ImapMessageSet messageSet, AsyncCallback callback, object state) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			// Deleting only adds the Deleted flag to the message set. It is the same flag action
			// that undelete reverses, so both go through ImapCommand.DeleteMessage.
			return BeginOperation(false, this, ImapCommand.DeleteMessage, callback, state, new object[] { messageSet, ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Deletes messages.
		/// </summary>
		/// <param name="messageSet">A message set object specifying the messages to delete.</param>
		public Task DeleteMessageAsync(ImapMessageSet messageSet, object state=null) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			return StartTask<object>(this, ImapCommand.DeleteMessage, state, new object[] { messageSet, ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		internal IAsyncResult BeginDeleteMessage(int sequenceNumber, AsyncCallback callback, object state) {
			// The sequence number is converted to a one-item message set and is not range-checked
			// before queuing. Any rejection comes from FromValue or from the server.
			return BeginOperation(false, this, ImapCommand.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromSingle(sequenceNumber), ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Deletes a message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to delete.</param>
		public Task DeleteMessageAsync(int sequenceNumber, object state=null) {
			return StartTask<object>(this, ImapCommand.DeleteMessage, state, new object[] { ImapMessageSet.FromSingle(sequenceNumber), ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		internal IAsyncResult BeginDeleteMessage(string uniqueId, AsyncCallback callback, object state) {
			// As with the sequence-number overload, the unique ID is wrapped in a one-item set
			// without a separate null or format check here.
			return BeginOperation(false, this, ImapCommand.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromSingle(uniqueId), ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Deletes a message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to delete.</param>
		public Task DeleteMessageAsync(string uniqueId, object state=null) {
			return StartTask<object>(this, ImapCommand.DeleteMessage, state, new object[] { ImapMessageSet.FromSingle(uniqueId), ImapFlagAction.Add, ImapMessageFlags.Deleted });
		}
		internal void EndDeleteMessage(IAsyncResult ar) {
			EndOperation(ar, this, "DeleteMessage", ImapCommand.DeleteMessage);
		}
		#endregion
		#region UndeleteMessageAsync overloads
		internal IAsyncResult BeginUndeleteMessage(ImapMessageSet messageSet, AsyncCallback callback, object state) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			// Undelete reuses the delete command with ImapFlagAction.Remove, so it clears the
			// Deleted flag instead of setting it.
			return BeginOperation(false, this, ImapCommand.DeleteMessage, callback, state, new object[] { messageSet, ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Undeletes deleted messages.
		/// </summary>
		/// <param name="messageSet">A message set object specifying the messages to undelete.</param>
		public Task UndeleteMessageAsync(ImapMessageSet messageSet, object state=null) {
			if ( messageSet==null )
				throw new ArgumentNullException("messageSet");
			return StartTask<object>(this, ImapCommand.DeleteMessage, state, new object[] { messageSet, ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		internal IAsyncResult BeginUndeleteMessage(int sequenceNumber, AsyncCallback callback, object state) {
			return BeginOperation(false, this, ImapCommand.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromSingle(sequenceNumber), ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Undeletes a deleted message.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number of the message to undelete.</param>
		public Task UndeleteMessageAsync(int sequenceNumber, object state=null) {
			return StartTask<object>(this, ImapCommand.DeleteMessage, state, new object[] { ImapMessageSet.FromSingle(sequenceNumber), ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		internal IAsyncResult BeginUndeleteMessage(string uniqueId, AsyncCallback callback, object state) {
			return BeginOperation(false, this, ImapCommand.DeleteMessage, callback, state, new object[] { ImapMessageSet.FromSingle(uniqueId), ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		/// <summary>
		/// Undeletes a deleted message.
		/// </summary>
		/// <param name="uniqueId">The unique ID of the message to undelete.</param>
		public Task UndeleteMessageAsync(string uniqueId, object state=null) {
			return StartTask<object>(this, ImapCommand.DeleteMessage, state, new object[] { ImapMessageSet.FromSingle(uniqueId), ImapFlagAction.Remove, ImapMessageFlags.Deleted });
		}
		internal void EndUndeleteMessage(IAsyncResult ar) {
			// Undelete operations are started under ImapCommand.DeleteMessage, so this End method
			// must pass that code and not a separate undelete code.
			EndOperation(ar, this, "UndeleteMessage", ImapCommand.DeleteMessage);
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
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return BeginOperation(false, this, ImapCommand.GetMessageStream, callback, state, new object[] { sequenceNumber, output, remoteOffset, length });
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
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return StartTask<long>(this, ImapCommand.GetMessageStream, state, new object[] { sequenceNumber, output, remoteOffset, length });
		}
		internal IAsyncResult BeginGetMessage(string uniqueId, Stream output, long remoteOffset, int length, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			if ( remoteOffset<0 )
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return BeginOperation(false, this, ImapCommand.GetMessageUidStream, callback, state, new object[] { uniqueId, output, remoteOffset, length });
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
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			return StartTask<long>(this, ImapCommand.GetMessageUidStream, state, new object[] { uniqueId, output, remoteOffset, length });
		}
		internal IAsyncResult BeginGetMessage(int sequenceNumber, Stream output, AsyncCallback callback, object state) {
			if ( output==null )
				throw new ArgumentNullException("output");
			if ( !output.CanWrite )
				throw new IOException("Stream is not writable.");
			// -1L and -1 mean "from the start, whole message". The ranged overloads reject a
			// negative remoteOffset, so callers can reach this sentinel offset only through the
			// overloads without range arguments.
			return BeginOperation(false, this, ImapCommand.GetMessageStream, callback, state, new object[] { sequenceNumber, output, -1L, -1 });
		}
		#endregion
	}
}
