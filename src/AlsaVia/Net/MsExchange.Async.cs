using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.Mail;
using AlsaVia.Mime;

namespace AlsaVia.Net
{
	// The Begin/End (IAsyncResult) forms of MsExchange's operations: each runs the blocking form on
	// the thread pool; End returns its result or throws its exception.
	public partial class MsExchange
	{
		sealed class AsyncCall : IAsyncResult
		{
			internal readonly string Name;
			internal readonly Task<object> Task;
			readonly object state;

			internal AsyncCall(string name, Task<object> task, object state)
			{
				Name = name;
				Task = task;
				this.state = state;
			}

			public object AsyncState { get { return state; } }
			public WaitHandle AsyncWaitHandle { get { return ((IAsyncResult)Task).AsyncWaitHandle; } }
			public bool CompletedSynchronously { get { return false; } }
			public bool IsCompleted { get { return Task.IsCompleted; } }
		}

		IAsyncResult BeginCall(string name, Func<object> operation, AsyncCallback callback, object state)
		{
			AsyncCall call = new AsyncCall(name, System.Threading.Tasks.Task.Run(operation), state);
			if (callback != null)
				call.Task.ContinueWith(t => callback(call), TaskScheduler.Default);
			return call;
		}

		object EndCall(IAsyncResult asyncResult, string name)
		{
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");
			AsyncCall call = asyncResult as AsyncCall;
			if (call == null || call.Name != name)
				throw new ArgumentException("The result was not returned by Begin" + name + " of this class.", "asyncResult");
			return call.Task.GetAwaiter().GetResult();
		}

		public IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state) { return BeginCall("Connect", () => { Connect(serverName); return null; }, callback, state); }
		public IAsyncResult BeginConnect(string serverName, SslMode mode, AsyncCallback callback, object state) { return BeginCall("Connect", () => { Connect(serverName, mode); return null; }, callback, state); }
		public IAsyncResult BeginConnect(string serverName, int serverPort, SslMode mode, AsyncCallback callback, object state) { return BeginCall("Connect", () => { Connect(serverName, serverPort, mode); return null; }, callback, state); }
		public IAsyncResult BeginDisconnect(AsyncCallback callback, object state) { return BeginCall("Disconnect", () => { Disconnect(); return null; }, callback, state); }
		public IAsyncResult BeginLogin(MsExchangeAuthentication method, AsyncCallback callback, object state) { return BeginCall("Login", () => { Login(method); return null; }, callback, state); }
		public IAsyncResult BeginLogin(string userName, string password, AsyncCallback callback, object state) { return BeginCall("Login", () => { Login(userName, password); return null; }, callback, state); }
		public IAsyncResult BeginLogin(string userName, string password, MsExchangeAuthentication method, AsyncCallback callback, object state) { return BeginCall("Login", () => { Login(userName, password, method); return null; }, callback, state); }
		public IAsyncResult BeginItemExists(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("ItemExists", () => ItemExists(itemId), callback, state); }
		public IAsyncResult BeginGetItemInfo(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("GetItemInfo", () => GetItemInfo(itemId), callback, state); }
		public IAsyncResult BeginGetItemInfo(MsExchangeItemId itemId, MsExchangeItemFields fields, AsyncCallback callback, object state) { return BeginCall("GetItemInfo", () => GetItemInfo(itemId, fields), callback, state); }
		public IAsyncResult BeginGetMessageInfo(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("GetMessageInfo", () => GetMessageInfo(itemId), callback, state); }
		public IAsyncResult BeginGetMessageInfo(MsExchangeItemId itemId, MsExchangeItemFields fields, AsyncCallback callback, object state) { return BeginCall("GetMessageInfo", () => GetMessageInfo(itemId, fields), callback, state); }
		public IAsyncResult BeginGetItem(MsExchangeItemId itemId, string filePath, MsExchangeItemFormat format, AsyncCallback callback, object state) { return BeginCall("GetItem", () => { GetItem(itemId, filePath, format); return null; }, callback, state); }
		public IAsyncResult BeginGetItem(MsExchangeItemId itemId, Stream output, MsExchangeItemFormat format, AsyncCallback callback, object state) { return BeginCall("GetItem", () => { GetItem(itemId, output, format); return null; }, callback, state); }
		public IAsyncResult BeginGetMessage(MsExchangeItemId itemId, string filePath, AsyncCallback callback, object state) { return BeginCall("GetMessage", () => { GetMessage(itemId, filePath); return null; }, callback, state); }
		public IAsyncResult BeginGetMessage(MsExchangeItemId itemId, Stream output, AsyncCallback callback, object state) { return BeginCall("GetMessage", () => { GetMessage(itemId, output); return null; }, callback, state); }
		public IAsyncResult BeginGetMailMessage(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("GetMailMessage", () => GetMailMessage(itemId), callback, state); }
		public IAsyncResult BeginGetMimeMessage(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("GetMimeMessage", () => GetMimeMessage(itemId), callback, state); }
		public IAsyncResult BeginGetItemList(MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("GetItemList", () => GetItemList(folderId), callback, state); }
		public IAsyncResult BeginGetItemList(MsExchangeFolderId folderId, MsExchangeItemFields fields, AsyncCallback callback, object state) { return BeginCall("GetItemList", () => GetItemList(folderId, fields), callback, state); }
		public IAsyncResult BeginGetItemList(MsExchangeFolderId folderId, MsExchangePageView pageView, AsyncCallback callback, object state) { return BeginCall("GetItemList", () => GetItemList(folderId, pageView), callback, state); }
		public IAsyncResult BeginGetItemList(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, AsyncCallback callback, object state) { return BeginCall("GetItemList", () => GetItemList(folderId, fields, pageView), callback, state); }
		public IAsyncResult BeginGetMessageList(MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("GetMessageList", () => GetMessageList(folderId), callback, state); }
		public IAsyncResult BeginGetMessageList(MsExchangeFolderId folderId, MsExchangeItemFields fields, AsyncCallback callback, object state) { return BeginCall("GetMessageList", () => GetMessageList(folderId, fields), callback, state); }
		public IAsyncResult BeginGetMessageList(MsExchangeFolderId folderId, MsExchangePageView pageView, AsyncCallback callback, object state) { return BeginCall("GetMessageList", () => GetMessageList(folderId, pageView), callback, state); }
		public IAsyncResult BeginGetMessageList(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, AsyncCallback callback, object state) { return BeginCall("GetMessageList", () => GetMessageList(folderId, fields, pageView), callback, state); }
		public IAsyncResult BeginSearchItems(MsExchangeFolderId folderId, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("SearchItems", () => SearchItems(folderId, condition), callback, state); }
		public IAsyncResult BeginSearchItems(MsExchangeFolderId folderId, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("SearchItems", () => SearchItems(folderId, pageView, condition), callback, state); }
		public IAsyncResult BeginSearchItems(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("SearchItems", () => SearchItems(folderId, fields, condition), callback, state); }
		public IAsyncResult BeginSearchItems(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("SearchItems", () => SearchItems(folderId, fields, pageView, condition), callback, state); }
		public IAsyncResult BeginSearch(MsExchangeFolderId folderId, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("Search", () => Search(folderId, condition), callback, state); }
		public IAsyncResult BeginSearch(MsExchangeFolderId folderId, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("Search", () => Search(folderId, pageView, condition), callback, state); }
		public IAsyncResult BeginSearch(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("Search", () => Search(folderId, fields, condition), callback, state); }
		public IAsyncResult BeginSearch(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state) { return BeginCall("Search", () => Search(folderId, fields, pageView, condition), callback, state); }
		public IAsyncResult BeginFolderExists(MsExchangeFolderId parentId, string name, AsyncCallback callback, object state) { return BeginCall("FolderExists", () => FolderExists(parentId, name), callback, state); }
		public IAsyncResult BeginFolderExists(MsExchangeFolderId id, AsyncCallback callback, object state) { return BeginCall("FolderExists", () => FolderExists(id), callback, state); }
		public IAsyncResult BeginFindFolder(MsExchangeFolderId parentId, string name, AsyncCallback callback, object state) { return BeginCall("FindFolder", () => FindFolder(parentId, name), callback, state); }
		public IAsyncResult BeginGetFolderInfo(MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("GetFolderInfo", () => GetFolderInfo(folderId), callback, state); }
		public IAsyncResult BeginGetFolderList(AsyncCallback callback, object state) { return BeginCall("GetFolderList", () => GetFolderList(), callback, state); }
		public IAsyncResult BeginGetFolderList(MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("GetFolderList", () => GetFolderList(folderId), callback, state); }
		public IAsyncResult BeginGetFolderList(MsExchangeFolderId folderId, MsExchangeTraversalScope traversingMode, AsyncCallback callback, object state) { return BeginCall("GetFolderList", () => GetFolderList(folderId, traversingMode), callback, state); }
		public IAsyncResult BeginGetFolderId(MsExchangeSpecialFolder folder, AsyncCallback callback, object state) { return BeginCall("GetFolderId", () => GetFolderId(folder), callback, state); }
		public IAsyncResult BeginGetFolderId(MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("GetFolderId", () => GetFolderId(folderId), callback, state); }
		public IAsyncResult BeginStoreMessage(MsExchangeFolderId folderId, MailMessage message, AsyncCallback callback, object state) { return BeginCall("StoreMessage", () => StoreMessage(folderId, message), callback, state); }
		public IAsyncResult BeginStoreMessage(MsExchangeFolderId folderId, MimeMessage message, AsyncCallback callback, object state) { return BeginCall("StoreMessage", () => StoreMessage(folderId, message), callback, state); }
		public IAsyncResult BeginProvisionHeaders(string[] headers, AsyncCallback callback, object state) { return BeginCall("ProvisionHeaders", () => { ProvisionHeaders(headers); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(MailMessage message, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(message); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(MailMessage message, MsExchangeFolderId saveFolderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(message, saveFolderId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(MimeMessage message, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(message); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(MimeMessage message, MsExchangeFolderId saveFolderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(message, saveFolderId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string to, string subject, string body, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(to, subject, body); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string to, string subject, MsExchangeMessageBody body, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(to, subject, body); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string to, string subject, string body, MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(to, subject, body, folderId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string to, string subject, MsExchangeMessageBody body, MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(to, subject, body, folderId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string from, string to, string subject, string body, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(from, to, subject, body); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string from, string to, string subject, MsExchangeMessageBody body, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(from, to, subject, body); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string from, string to, string subject, string body, MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(from, to, subject, body, folderId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(string from, string to, string subject, MsExchangeMessageBody body, MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(from, to, subject, body, folderId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(itemId); return null; }, callback, state); }
		public IAsyncResult BeginSendMessage(MsExchangeItemId itemId, MsExchangeFolderId saveFolderId, AsyncCallback callback, object state) { return BeginCall("SendMessage", () => { SendMessage(itemId, saveFolderId); return null; }, callback, state); }
		public IAsyncResult BeginDeleteItem(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("DeleteItem", () => { DeleteItem(itemId); return null; }, callback, state); }
		public IAsyncResult BeginDeleteItem(MsExchangeItemId itemId, MsExchangeDeleteMode deleteMode, AsyncCallback callback, object state) { return BeginCall("DeleteItem", () => { DeleteItem(itemId, deleteMode); return null; }, callback, state); }
		public IAsyncResult BeginCopyItem(MsExchangeItemId itemId, MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("CopyItem", () => CopyItem(itemId, folderId), callback, state); }
		public IAsyncResult BeginMoveItem(MsExchangeItemId itemId, MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("MoveItem", () => MoveItem(itemId, folderId), callback, state); }
		public IAsyncResult BeginExportItem(MsExchangeItemId itemId, AsyncCallback callback, object state) { return BeginCall("ExportItem", () => ExportItem(itemId), callback, state); }
		public IAsyncResult BeginImportItem(MsExchangeFolderId folderId, byte[] itemData, AsyncCallback callback, object state) { return BeginCall("ImportItem", () => ImportItem(folderId, itemData), callback, state); }
		public IAsyncResult BeginCopyFolder(MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId, AsyncCallback callback, object state) { return BeginCall("CopyFolder", () => CopyFolder(folderId, targetFolderId), callback, state); }
		public IAsyncResult BeginCreateFolder(MsExchangeFolderId parentId, string folderName, AsyncCallback callback, object state) { return BeginCall("CreateFolder", () => CreateFolder(parentId, folderName), callback, state); }
		public IAsyncResult BeginDeleteFolder(MsExchangeFolderId folderId, AsyncCallback callback, object state) { return BeginCall("DeleteFolder", () => { DeleteFolder(folderId); return null; }, callback, state); }
		public IAsyncResult BeginDeleteFolderContent(MsExchangeFolderId folderId, MsExchangeDeleteScope deleteSubfolders, AsyncCallback callback, object state) { return BeginCall("DeleteFolderContent", () => { DeleteFolderContent(folderId, deleteSubfolders); return null; }, callback, state); }
		public IAsyncResult BeginMoveFolder(MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId, AsyncCallback callback, object state) { return BeginCall("MoveFolder", () => MoveFolder(folderId, targetFolderId), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, string filePath, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, filePath), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, string filePath, string contentType, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, filePath, contentType), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, string name, Stream input, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, name, input), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, string name, Stream input, string contentType, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, name, input, contentType), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, MimeMessage message, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, message), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, MailMessage mail, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, mail), callback, state); }
		public IAsyncResult BeginAddAttachment(MsExchangeItemId itemId, string name, byte[] mimeContent, AsyncCallback callback, object state) { return BeginCall("AddAttachment", () => AddAttachment(itemId, name, mimeContent), callback, state); }
		public IAsyncResult BeginGetAttachment(MsExchangeAttachmentId attachmentId, AsyncCallback callback, object state) { return BeginCall("GetAttachment", () => GetAttachment(attachmentId), callback, state); }
		public IAsyncResult BeginDeleteAttachment(MsExchangeAttachmentId attachmentId, AsyncCallback callback, object state) { return BeginCall("DeleteAttachment", () => { DeleteAttachment(attachmentId); return null; }, callback, state); }
		public IAsyncResult BeginResolveNames(string name, AsyncCallback callback, object state) { return BeginCall("ResolveNames", () => ResolveNames(name), callback, state); }
		public IAsyncResult BeginRenameFolder(MsExchangeFolderId folderId, string newName, AsyncCallback callback, object state) { return BeginCall("RenameFolder", () => RenameFolder(folderId, newName), callback, state); }
		public IAsyncResult BeginUpdateItem(MsExchangeItemId itemId, MsExchangeItemMetadata metadata, AsyncCallback callback, object state) { return BeginCall("UpdateItem", () => UpdateItem(itemId, metadata), callback, state); }
		public void EndConnect(IAsyncResult asyncResult) { EndCall(asyncResult, "Connect"); }
		public void EndDisconnect(IAsyncResult asyncResult) { EndCall(asyncResult, "Disconnect"); }
		public void EndLogin(IAsyncResult asyncResult) { EndCall(asyncResult, "Login"); }
		public bool EndItemExists(IAsyncResult asyncResult) { return (bool)EndCall(asyncResult, "ItemExists"); }
		public MsExchangeItemInfo EndGetItemInfo(IAsyncResult asyncResult) { return (MsExchangeItemInfo)EndCall(asyncResult, "GetItemInfo"); }
		public MsExchangeMessageInfo EndGetMessageInfo(IAsyncResult asyncResult) { return (MsExchangeMessageInfo)EndCall(asyncResult, "GetMessageInfo"); }
		public void EndGetItem(IAsyncResult asyncResult) { EndCall(asyncResult, "GetItem"); }
		public void EndGetMessage(IAsyncResult asyncResult) { EndCall(asyncResult, "GetMessage"); }
		public MailMessage EndGetMailMessage(IAsyncResult asyncResult) { return (MailMessage)EndCall(asyncResult, "GetMailMessage"); }
		public MimeMessage EndGetMimeMessage(IAsyncResult asyncResult) { return (MimeMessage)EndCall(asyncResult, "GetMimeMessage"); }
		public MsExchangeItemCollection EndGetItemList(IAsyncResult asyncResult) { return (MsExchangeItemCollection)EndCall(asyncResult, "GetItemList"); }
		public MsExchangeMessageCollection EndGetMessageList(IAsyncResult asyncResult) { return (MsExchangeMessageCollection)EndCall(asyncResult, "GetMessageList"); }
		public MsExchangeItemCollection EndSearchItems(IAsyncResult asyncResult) { return (MsExchangeItemCollection)EndCall(asyncResult, "SearchItems"); }
		public MsExchangeMessageCollection EndSearch(IAsyncResult asyncResult) { return (MsExchangeMessageCollection)EndCall(asyncResult, "Search"); }
		public bool EndFolderExists(IAsyncResult asyncResult) { return (bool)EndCall(asyncResult, "FolderExists"); }
		public MsExchangeFolderInfo EndFindFolder(IAsyncResult asyncResult) { return (MsExchangeFolderInfo)EndCall(asyncResult, "FindFolder"); }
		public MsExchangeFolderInfo EndGetFolderInfo(IAsyncResult asyncResult) { return (MsExchangeFolderInfo)EndCall(asyncResult, "GetFolderInfo"); }
		public IList<MsExchangeFolderInfo> EndGetFolderList(IAsyncResult asyncResult) { return (IList<MsExchangeFolderInfo>)EndCall(asyncResult, "GetFolderList"); }
		public MsExchangeFolderId EndGetFolderId(IAsyncResult asyncResult) { return (MsExchangeFolderId)EndCall(asyncResult, "GetFolderId"); }
		public MsExchangeItemId EndStoreMessage(IAsyncResult asyncResult) { return (MsExchangeItemId)EndCall(asyncResult, "StoreMessage"); }
		public void EndProvisionHeaders(IAsyncResult asyncResult) { EndCall(asyncResult, "ProvisionHeaders"); }
		public void EndSendMessage(IAsyncResult asyncResult) { EndCall(asyncResult, "SendMessage"); }
		public void EndDeleteItem(IAsyncResult asyncResult) { EndCall(asyncResult, "DeleteItem"); }
		public MsExchangeItemId EndCopyItem(IAsyncResult asyncResult) { return (MsExchangeItemId)EndCall(asyncResult, "CopyItem"); }
		public MsExchangeItemId EndMoveItem(IAsyncResult asyncResult) { return (MsExchangeItemId)EndCall(asyncResult, "MoveItem"); }
		public MsExchangeItemId EndImportItem(IAsyncResult asyncResult) { return (MsExchangeItemId)EndCall(asyncResult, "ImportItem"); }
		public MsExchangeFolderId EndCopyFolder(IAsyncResult asyncResult) { return (MsExchangeFolderId)EndCall(asyncResult, "CopyFolder"); }
		public MsExchangeFolderId EndCreateFolder(IAsyncResult asyncResult) { return (MsExchangeFolderId)EndCall(asyncResult, "CreateFolder"); }
		public void EndDeleteFolder(IAsyncResult asyncResult) { EndCall(asyncResult, "DeleteFolder"); }
		public void EndDeleteFolderContent(IAsyncResult asyncResult) { EndCall(asyncResult, "DeleteFolderContent"); }
		public MsExchangeFolderId EndMoveFolder(IAsyncResult asyncResult) { return (MsExchangeFolderId)EndCall(asyncResult, "MoveFolder"); }
		public MsExchangeAttachmentId EndAddAttachment(IAsyncResult asyncResult) { return (MsExchangeAttachmentId)EndCall(asyncResult, "AddAttachment"); }
		public Attachment EndGetAttachment(IAsyncResult asyncResult) { return (Attachment)EndCall(asyncResult, "GetAttachment"); }
		public void EndDeleteAttachment(IAsyncResult asyncResult) { EndCall(asyncResult, "DeleteAttachment"); }
		public IList<MsExchangeResolvedName> EndResolveNames(IAsyncResult asyncResult) { return (IList<MsExchangeResolvedName>)EndCall(asyncResult, "ResolveNames"); }
		public MsExchangeFolderId EndRenameFolder(IAsyncResult asyncResult) { return (MsExchangeFolderId)EndCall(asyncResult, "RenameFolder"); }
		public MsExchangeItemId EndUpdateItem(IAsyncResult asyncResult) { return (MsExchangeItemId)EndCall(asyncResult, "UpdateItem"); }
	}
}
