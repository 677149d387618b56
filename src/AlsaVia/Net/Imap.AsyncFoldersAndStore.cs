/*
 * Runs IMAP folder and message commands in two asynchronous forms: internal Begin/End pairs built
 * on IAsyncResult, and public methods that return a Task. Each entry point checks its arguments on
 * the calling thread. It then passes an ImapCommand value and an object[] of arguments to
 * BeginOperation or StartTask. Each End method hands the IAsyncResult, an operation name and the
 * command values it accepts to EndOperation, and casts the result where there is one. Creating,
 * deleting, renaming and subscribing to folders all share ExecuteCommand with an IMAP verb and
 * encoded mailbox names. Overloads for a single message wrap a sequence number or unique ID with
 * ImapMessageSet.FromSingle, and overloads without keywords pass null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Mail;

namespace AlsaVia.Net
{
	public partial class Imap
	{
		/// <summary>
		/// The purgeDeleted value goes into the argument array unchanged, and no argument is
		/// checked, so this call never throws before the task is started.
		/// </summary>
		public Task UnselectFolderAsync(bool purgeDeleted, object state = null)
		{
			return StartTask<object>(this, ImapCommand.UnselectFolder, state, new object[] { purgeDeleted });
		}

		internal IAsyncResult BeginUnselectFolder(AsyncCallback callback, object state)
		{
			// Forwards purgeDeleted as false to the Begin overload that takes the flag, so this
			// form always unselects without that option set.
			return BeginUnselectFolder(false, callback, state);
		}

		public Task UnselectFolderAsync(object state = null)
		{
			return UnselectFolderAsync(false, state);
		}

		internal void EndUnselectFolder(IAsyncResult asyncResult)
		{
			// Passes the operation name and the command values this End accepts; the array here
			// holds only UnselectFolder, so a result from any other command is not meant for it.
			EndOperation(asyncResult, this, "UnselectFolder", new Enum[] { ImapCommand.UnselectFolder });
		}

		internal IAsyncResult BeginSelectFolder(string folder, bool readOnly, AsyncCallback callback, object state)
		{
			// Only null is rejected here; an empty name is allowed, and the raw name is sent
			// without the ImapHelpers.EncodeMailboxName step used by create, delete and rename.
			if(folder == null)
				throw new ArgumentNullException("folder");

			return BeginOperation(false, this, ImapCommand.SelectFolder, callback, state, new object[] { folder, readOnly });
		}

		public Task SelectFolderAsync(string folder, bool readOnly, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			// Builds the same two-element array as BeginSelectFolder (folder, then readOnly), so
			// both forms reach the SelectFolder handler with the same argument layout.
			return StartTask<object>(this, ImapCommand.SelectFolder, state, new object[] { folder, readOnly });
		}

		internal void EndSelectFolder(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult, this, "SelectFolder", new Enum[] { ImapCommand.SelectFolder });
		}

		internal IAsyncResult BeginCreateFolder(string folder, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// The verb string comes first, then a nested array of already encoded names; encoding
			// runs now, at call time, so any exception from EncodeMailboxName comes from this call
			// and not from the operation.
			return BeginOperation(false, this, ImapCommand.ExecuteCommand, callback, state, new object[] { "CREATE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}
	
		public Task CreateFolderAsync(string folder, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// Carries the same payload as BeginCreateFolder; keep the two in step, since both are
			// read by one ExecuteCommand handler.
			return StartTask<object>(this, ImapCommand.ExecuteCommand, state, new object[] { "CREATE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		internal void EndCreateFolder(IAsyncResult asyncResult)
		{
			// Create, delete, rename and the subscribe calls all run as ImapCommand.ExecuteCommand, so each
			// End method accepts that one value.
			EndOperation(asyncResult, this, "CreateFolder", new Enum[] { ImapCommand.ExecuteCommand });
		}

		internal IAsyncResult BeginDeleteFolder(string folder, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// DELETE uses the same layout as CREATE: the verb, then a one-element array holding
			// the encoded name.
			return BeginOperation(false, this, ImapCommand.ExecuteCommand, callback, state, new object[] { "DELETE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		public Task DeleteFolderAsync(string folder, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			return StartTask<object>(this, ImapCommand.ExecuteCommand, state, new object[] { "DELETE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		internal void EndDeleteFolder(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult, this, "DeleteFolder", new Enum[] { ImapCommand.ExecuteCommand });
		}

		internal IAsyncResult BeginRenameFolder(string folder, string newFolderName, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if(newFolderName == null)
				throw new ArgumentNullException("newFolderName");

			if(newFolderName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "newFolderName");

			// RENAME carries two encoded names in order, the current name first and the new name
			// second; each name is encoded on its own.
			return BeginOperation(false, this, ImapCommand.ExecuteCommand, callback, state, new object[] { "RENAME", new object[] { ImapHelpers.EncodeMailboxName(folder), ImapHelpers.EncodeMailboxName(newFolderName) } });
		}
    
		public Task RenameFolderAsync(string folder, string newFolderName, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if(newFolderName == null)
				throw new ArgumentNullException("newFolderName");
		
			if(newFolderName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "newFolderName");


			// Matches BeginRenameFolder's argument order; swapping the two names would rename in
			// the opposite direction.
			return StartTask<object>(this, ImapCommand.ExecuteCommand, state, new object[] { "RENAME", new object[] { ImapHelpers.EncodeMailboxName(folder), ImapHelpers.EncodeMailboxName(newFolderName) } });
		}

		internal void EndRenameFolder(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult, this, "RenameFolder", new Enum[] { ImapCommand.ExecuteCommand });
		}

		internal IAsyncResult BeginSubscribe(string folder, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// SUBSCRIBE and UNSUBSCRIBE differ only in the verb string; both reject null and empty
			// names before encoding.
			return BeginOperation(false, this, ImapCommand.ExecuteCommand, callback, state, new object[] { "SUBSCRIBE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		public Task SubscribeAsync(string folder, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			return StartTask<object>(this, ImapCommand.ExecuteCommand, state, new object[] { "SUBSCRIBE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		internal void EndSubscribe(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult, this, "Subscribe", new Enum[] { ImapCommand.ExecuteCommand });
		}

		internal IAsyncResult BeginUnsubscribe(string folder, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			return BeginOperation(false, this, ImapCommand.ExecuteCommand, callback, state, new object[] { "UNSUBSCRIBE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		public Task UnsubscribeAsync(string folder, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			return StartTask<object>(this, ImapCommand.ExecuteCommand, state, new object[] { "UNSUBSCRIBE", new object[] { ImapHelpers.EncodeMailboxName(folder) } });
		}

		internal void EndUnsubscribe(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult, this, "Unsubscribe", new Enum[] { ImapCommand.ExecuteCommand });
		}

		internal IAsyncResult BeginGetFolderInfo(string folder, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// Unlike the ExecuteCommand folder operations, the folder name goes to GetFolderInfo
			// raw, without EncodeMailboxName.
			return BeginOperation(false, this, ImapCommand.GetFolderInfo, callback, state, new object[] { folder });
		}

		public Task<ImapFolder> GetFolderInfoAsync(string folder, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");
		
			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			return StartTask<ImapFolder>(this, ImapCommand.GetFolderInfo, state, new object[] { folder });
		}

		internal ImapFolder EndGetFolderInfo(IAsyncResult asyncResult)
		{
			// Casts EndOperation's object result to ImapFolder; a null result passes the cast as
			// null, and any other type would raise InvalidCastException.
			return (ImapFolder)EndOperation(asyncResult, this, "GetFolderInfo", new Enum[] { ImapCommand.GetFolderInfo });
		}

		internal IAsyncResult BeginRequestCheckpoint(AsyncCallback callback, object state)
		{
			// The checkpoint takes no arguments; an empty array keeps the argument shape the same
			// as for every other command.
			return BeginOperation(false, this, ImapCommand.RequestCheckpoint, callback, state, new object[0]);
		}
	
		public Task RequestCheckpointAsync(object state = null)
		{
			return StartTask<object>(this, ImapCommand.RequestCheckpoint, state, new object[0]);
		}

		internal void EndRequestCheckpoint(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult, this, "RequestCheckpoint", new Enum[] { ImapCommand.RequestCheckpoint });
		}

		internal IAsyncResult BeginPurge(ImapMessageSet messageSet, AsyncCallback callback, object state)
		{
			// A null set and the set of all messages (IsAll) pass through unchecked; any other set must be built
			// from unique IDs, since sequence numbers would make the purge hit messages by
			// position.
			if(messageSet != null && !messageSet.IsAll && !messageSet.IsUniqueIdSet)
				throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");

			// A set other than null or all messages can only be honoured when both masks include UidPlus;
			// a null or all-messages set skips this check and goes straight to the request.
			if(messageSet != null && !messageSet.IsAll && (serverExtensions & enabledExtensions & ImapExtensions.UniqueIdPlus) == 0)
				throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");

			return BeginOperation(false, this, ImapCommand.PurgeMessageSet, callback, state, new object[] { messageSet });
		}

		public Task PurgeAsync(ImapMessageSet messageSet, object state = null)
		{
			// Same rule as the Begin form: null and all-messages sets are accepted, any other set
			// must be based on unique IDs.
			if(messageSet != null && !messageSet.IsAll && !messageSet.IsUniqueIdSet)
				throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");

			// Both masks must contain UniqueIdPlus: if the server reports it but enabledExtensions
			// leaves it out, the AND is zero and a unique-ID set throws here.
			if(messageSet != null && !messageSet.IsAll && (serverExtensions & enabledExtensions & ImapExtensions.UniqueIdPlus) == 0)
				throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");

			return StartTask<object>(this, ImapCommand.PurgeMessageSet, state, new object[] { messageSet });
		}

		internal IAsyncResult BeginPurge(AsyncCallback callback, object state)
		{
			// Uses ImapMessageSet.All, so the set checks of the full overload run on it as well;
			// the Task form below does the same.
			return BeginPurge(ImapMessageSet.All, callback, state);
		}

		public Task PurgeAsync(object state = null)
		{
			return PurgeAsync(ImapMessageSet.All, state);
		}

		internal void EndPurge(IAsyncResult asyncResult)
		{
			// Both Purge overloads run as PurgeMessageSet, so one accepted command value covers
			// them.
			EndOperation(asyncResult, this, "Purge", new Enum[] { ImapCommand.PurgeMessageSet });
		}

		internal IAsyncResult BeginSearch(ImapMessageSet messageSet, ImapListFields fields, ImapSearchParameter[] parameters, AsyncCallback callback, object state)
		{
			// Unlike Purge, a null set is rejected here; parameters is only checked for null, so
			// an empty array is passed on.
			if(messageSet == null)
				throw new ArgumentNullException("messageSet");

			if(parameters == null)
				throw new ArgumentNullException("parameters");

			// Only the exact value None is refused; any other single field or combination of
			// fields is accepted.
			if(fields == ImapListFields.None)
				throw new ArgumentException("No fields specified.", "fields");

			return BeginOperation(false, this, ImapCommand.Search, callback, state, new object[] { messageSet, fields, parameters });
		}

		public Task<ImapMessageCollection> SearchAsync(ImapMessageSet messageSet, ImapListFields fields, ImapSearchParameter[] parameters, object state = null)
		{
			if(messageSet == null)
				throw new ArgumentNullException("messageSet");

			if(parameters == null)
				throw new ArgumentNullException("parameters");
			
			if(fields == ImapListFields.None)
				throw new ArgumentException("No fields specified.", "fields");

			return StartTask<ImapMessageCollection>(this, ImapCommand.Search, state, new object[] { messageSet, fields, parameters });
		}

		internal IAsyncResult BeginSearch(ImapListFields fields, ImapSearchParameter[] parameters, AsyncCallback callback, object state)
		{
			// Searches ImapMessageSet.AllMessages, a different member from the ImapMessageSet.All
			// used by Purge.
			return BeginSearch(ImapMessageSet.AllMessages, fields, parameters, callback, state);
		}

		public Task<ImapMessageCollection> SearchAsync(ImapListFields fields, ImapSearchParameter[] parameters, object state = null)
		{
			return SearchAsync(ImapMessageSet.AllMessages, fields, parameters, state);
		}

		internal ImapMessageCollection EndSearch(IAsyncResult asyncResult)
		{
			// The result is cast to ImapMessageCollection, the same type the Task form returns.
			return (ImapMessageCollection)EndOperation(asyncResult, this, "Search", new Enum[] { ImapCommand.Search });
		}

		internal IAsyncResult BeginSetMessageFlags(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			if(messageSet == null)
				throw new ArgumentNullException("messageSet");

			// This is a bitwise test, so any mask that includes Recent is refused: Seen|Recent is
			// non-zero here and throws whatever the action is, since action is not consulted.
			if((flags & ImapMessageFlags.Recent) != 0)
				throw new ArgumentException(@"The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");

			// Keywords are checked before the operation starts, so an exception from
			// ValidateKeywords comes from this call; the overloads without keywords send null
			// here.
			ImapHelpers.ValidateKeywords(keywords);

			return BeginOperation(false, this, ImapCommand.SetMessageFlags, callback, state, new object[] { messageSet, action, flags, keywords });
		}

		public Task SetMessageFlagsAsync(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			if(messageSet == null)
				throw new ArgumentNullException("messageSet");

			if((flags & ImapMessageFlags.Recent) != 0)
				throw new ArgumentException(@"The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
			
			ImapHelpers.ValidateKeywords(keywords);
		
			return StartTask<object>(this, ImapCommand.SetMessageFlags, state, new object[] { messageSet, action, flags, keywords });
		}

		internal IAsyncResult BeginSetMessageFlags(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			// Passes null keywords, so only the flags in the mask are applied.
			return BeginSetMessageFlags(messageSet, action, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginSetMessageFlags(int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			// The overload is chosen by argument type: an int is wrapped as a sequence number and
			// a string as a unique ID, so a UID passed as an int would be treated as a sequence
			// number.
			return BeginSetMessageFlags(ImapMessageSet.FromSingle(sequenceNumber), action, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginSetMessageFlags(string uniqueId, ImapFlagAction action, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			return BeginSetMessageFlags(ImapMessageSet.FromSingle(uniqueId), action, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginSetMessageFlags(int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			return BeginSetMessageFlags(ImapMessageSet.FromSingle(sequenceNumber), action, flags, keywords, callback, state);
		}

		public Task SetMessageFlagsAsync(int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			return SetMessageFlagsAsync(ImapMessageSet.FromSingle(sequenceNumber), action, flags, keywords, state);
		}

		internal IAsyncResult BeginSetMessageFlags(string uniqueId, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			return BeginSetMessageFlags(ImapMessageSet.FromSingle(uniqueId), action, flags, keywords, callback, state);
		}

		public Task SetMessageFlagsAsync(string uniqueId, ImapFlagAction action, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			return SetMessageFlagsAsync(ImapMessageSet.FromSingle(uniqueId), action, flags, keywords, state);
		}

		internal void EndSetMessageFlags(IAsyncResult asyncResult)
		{
			// Every SetMessageFlags overload funnels into the ImapMessageSet form, so this End
			// accepts one command value.
			EndOperation(asyncResult, this, "SetMessageFlags", new Enum[] { ImapCommand.SetMessageFlags });
		}

		internal IAsyncResult BeginCopyMessage(ImapMessageSet messageSet, string destinationFolder, AsyncCallback callback, object state)
		{
			if(messageSet == null)
				throw new ArgumentNullException("messageSet");

			// The destination is checked for null and empty but sent raw, without
			// EncodeMailboxName.
			if(destinationFolder == null)
				throw new ArgumentNullException("destinationFolder");

			if(destinationFolder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "destinationFolder");

			return BeginOperation(false, this, ImapCommand.CopyMessage, callback, state, new object[] { messageSet, destinationFolder });
		}

		public Task<ImapCopyResult> CopyMessageAsync(ImapMessageSet messageSet, string destinationFolder, object state = null)
		{
			if(messageSet == null)
				throw new ArgumentNullException("messageSet");

			if(destinationFolder == null)
				throw new ArgumentNullException("destinationFolder");
		
			if(destinationFolder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "destinationFolder");
		
		
			return StartTask<ImapCopyResult>(this, ImapCommand.CopyMessage, state, new object[] { messageSet, destinationFolder });
		}

		internal IAsyncResult BeginCopyMessage(int sequenceNumber, string destinationFolder, AsyncCallback callback, object state)
		{
			// Wraps the sequence number in a single-message set; the checks run in the set-based
			// overload this calls.
			return BeginCopyMessage(ImapMessageSet.FromSingle(sequenceNumber), destinationFolder, callback, state);
		}

		public Task<ImapCopyResult> CopyMessageAsync(int sequenceNumber, string destinationFolder, object state = null)
		{
			return CopyMessageAsync(ImapMessageSet.FromSingle(sequenceNumber), destinationFolder, state);
		}

		internal IAsyncResult BeginCopyMessage(string uniqueId, string destinationFolder, AsyncCallback callback, object state)
		{
			return BeginCopyMessage(ImapMessageSet.FromSingle(uniqueId), destinationFolder, callback, state);
		}

		public Task<ImapCopyResult> CopyMessageAsync(string uniqueId, string destinationFolder, object state = null)
		{
			return CopyMessageAsync(ImapMessageSet.FromSingle(uniqueId), destinationFolder, state);
		}

		internal ImapCopyResult EndCopyMessage(IAsyncResult asyncResult)
		{
			// The copy result is cast to ImapCopyResult, matching the Task<ImapCopyResult> form.
			return (ImapCopyResult)EndOperation(asyncResult, this, "CopyMessage", new Enum[] { ImapCommand.CopyMessage });
		}

		internal IAsyncResult BeginStoreMessage(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// The object cast makes this a reference comparison, so any == operator the message
			// type may define is not used.
			if((object)message == null)
				throw new ArgumentNullException("message");

			// Flags and keywords are forwarded as given; the folder goes raw in the first slot,
			// followed by the message, flags and keywords.
			return BeginOperation(false, this, ImapCommand.StoreMimeMessage, callback, state, new object[] { folder, message, flags, keywords });
		}

		public Task<string> StoreMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if((object)message == null)
				throw new ArgumentNullException("message");
		
			return StartTask<string>(this, ImapCommand.StoreMimeMessage, state, new object[] { folder, message, flags, keywords });
		}

		public Task<string> StoreMessageAsync(string folder, MimeMessage message, ImapMessageFlags flags, object state = null)
		{
			// Passes null keywords to the full MimeMessage overload, which runs the folder and
			// message checks.
			return StoreMessageAsync(folder, message, flags, null, state);
		}

		internal IAsyncResult BeginStoreMessage(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if((object)message == null)
				throw new ArgumentNullException("message");

			// MailMessage uses its own command value, StoreMailMessage, with the same four-slot
			// argument layout as the MimeMessage form.
			return BeginOperation(false, this, ImapCommand.StoreMailMessage, callback, state, new object[] { folder, message, flags, keywords });
		}

		public Task<string> StoreMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if((object)message == null)
				throw new ArgumentNullException("message");
		
			return StartTask<string>(this, ImapCommand.StoreMailMessage, state, new object[] { folder, message, flags, keywords });
		}

		internal IAsyncResult BeginStoreMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// Only the folder is validated; from, to, subject and body are placed in the array as
			// they are, null included.
			return BeginOperation(false, this, ImapCommand.StoreTextMessage, callback, state, new object[] { folder, from, to, subject, body, flags, keywords });
		}

		public Task<string> StoreMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			return StartTask<string>(this, ImapCommand.StoreTextMessage, state, new object[] { folder, from, to, subject, body, flags, keywords });
		}

		internal IAsyncResult BeginStoreMessage(string folder, Stream input, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if(input == null)
				throw new ArgumentNullException("input");

			// The stream is not read here; it is only stored in the argument array after the null
			// check.
			return BeginOperation(false, this, ImapCommand.StoreStreamMessage, callback, state, new object[] { folder, input, flags, keywords });
		}

		public Task<string> StoreMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if(input == null)
				throw new ArgumentNullException("input");
		
			return StartTask<string>(this, ImapCommand.StoreStreamMessage, state, new object[] { folder, input, flags, keywords });
		}

		internal IAsyncResult BeginStoreMessage(string folder, string path, ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			// The path is only checked for null, so an empty path string is passed on as it is.
			if(path == null)
				throw new ArgumentNullException("path");

			return BeginOperation(false, this, ImapCommand.StoreFileMessage, callback, state, new object[] { folder, path, flags, keywords });
		}

		public Task<string> StoreMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, object state = null)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if(path == null)
				throw new ArgumentNullException("path");
		
			return StartTask<string>(this, ImapCommand.StoreFileMessage, state, new object[] { folder, path, flags, keywords });
		}

		internal IAsyncResult BeginStoreMessage(string folder, MimeMessage message, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			// Each overload without keywords forwards null keywords, with a cast that picks the
			// string[] overload.
			return BeginStoreMessage(folder, message, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginStoreMessage(string folder, MailMessage message, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			return BeginStoreMessage(folder, message, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginStoreMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			return BeginStoreMessage(folder, from, to, subject, body, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginStoreMessage(string folder, Stream input, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			return BeginStoreMessage(folder, input, flags, (string[])null, callback, state);
		}

		internal IAsyncResult BeginStoreMessage(string folder, string path, ImapMessageFlags flags, AsyncCallback callback, object state)
		{
			return BeginStoreMessage(folder, path, flags, (string[])null, callback, state);
		}

		internal string EndStoreMessage(IAsyncResult asyncResult)
		{
			// A single End serves all five store variants, so this list must name every
			// StoreXxxMessage command used by the Begin methods above.
			return (string)EndOperation(asyncResult, this, "StoreMessage", new Enum[] { ImapCommand.StoreMimeMessage, ImapCommand.StoreMailMessage, ImapCommand.StoreTextMessage, ImapCommand.StoreStreamMessage, ImapCommand.StoreFileMessage });
		}

		internal IAsyncResult BeginStoreMessageWithDate(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, AsyncCallback callback, object state)
		{
			if(folder == null)
				throw new ArgumentNullException("folder");

			if(folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");

			if(input == null)
				throw new ArgumentNullException("input");

			// A reference null check, as with the message arguments above, done before the stream
			// length is read.
			if((object)internalDate == null)
				throw new ArgumentNullException("internalDate");

			// Stream.Length throws NotSupportedException on a stream that cannot seek, so such an
			// input fails here, before any operation starts.
			long length = input.Length;
			// The length must fit in an int: a 3 GB stream (3,221,225,472 bytes) is larger than
			// 2,147,483,647 and throws.
			if(length > int.MaxValue)
				throw new InvalidOperationException("Stream is too long.");

			// The internal date sits between flags and keywords, making five slots instead of the
			// four used by StoreStreamMessage.
			return BeginOperation(false, this, ImapCommand.StoreStreamMessageWithDate, callback, state, new object[] { folder, input, flags, internalDate, keywords });
		}
	}
}
