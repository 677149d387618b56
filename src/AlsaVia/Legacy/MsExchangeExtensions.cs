/*
 * Exposes the asynchronous Begin/End operations of an MsExchange connection as static extension
 * methods, covering connecting, login, item and folder retrieval, search, storage, sending,
 * deletion, copying, moving, attachments, name resolution and item updates. Every method takes the
 * MsExchange as its first argument and passes the remaining arguments, callback and state object
 * in the same order to the MsExchange member of the same name, returning whatever that member
 * returns. The class has no fields, so all connection state lives in the MsExchange instance
 * passed in. Under the Begin/End pattern these signatures follow, a caller starts an operation
 * with a Begin overload and completes it by passing the returned IAsyncResult to the End method of
 * the same operation.
 */
using System;
using System.Collections.Generic;
using System.IO;

using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Net;

namespace AlsaVia.Legacy
{
	/// <summary>
	/// Because the class is static and keeps no state, it adds no locking and no ordering between
	/// calls; whether several operations may run at once on one MsExchange is up to that instance.
	/// In C#, a call written as instance.Name(...) binds to an applicable instance member of
	/// MsExchange before any extension method is considered, so these bodies dispatch to MsExchange
	/// wherever it declares a matching member.
	/// </summary>
	public static class MsExchangeExtensions
	{
		/// <summary>
		/// The three BeginConnect forms differ only in how much of the endpoint they give: server
		/// name alone, name plus SslMode, or name, port and SslMode. Values left out are not filled
		/// in here; the shorter call simply omits them.
		/// </summary>
		public static IAsyncResult BeginConnect(this MsExchange instance, string serverName, AsyncCallback callback, object state)
		{ return instance.BeginConnect(serverName, callback, state); }

		public static IAsyncResult BeginConnect(this MsExchange instance, string serverName, SslMode mode, AsyncCallback callback, object state)
		{ return instance.BeginConnect(serverName, mode, callback, state); }

		/// <summary>
		/// serverPort is an int and is not range-checked here, so 0, a negative number or a value
		/// above 65535 reaches MsExchange exactly as given.
		/// </summary>
		public static IAsyncResult BeginConnect(this MsExchange instance, string serverName, int serverPort, SslMode mode, AsyncCallback callback, object state)
		{ return instance.BeginConnect(serverName, serverPort, mode, callback, state); }

		/// <summary>
		/// EndConnect takes the IAsyncResult from whichever BeginConnect overload started the
		/// operation, so all three overloads share this one completion method, which yields no
		/// value.
		/// </summary>
		public static void EndConnect(this MsExchange instance, IAsyncResult asyncResult) { instance.EndConnect(asyncResult); }
		public static IAsyncResult BeginDisconnect(this MsExchange instance, AsyncCallback callback, object state)
		{ return instance.BeginDisconnect(callback, state); }
		public static void EndDisconnect(this MsExchange instance, IAsyncResult asyncResult) { instance.EndDisconnect(asyncResult); }

		/// <summary>
		/// The three BeginLogin forms take an authentication method, a user name and password, or
		/// all three. The strings are forwarded as they are, including null or empty values, with
		/// no checks in this class.
		/// </summary>
		public static IAsyncResult BeginLogin(this MsExchange instance, MsExchangeAuthentication method, AsyncCallback callback, object state)
		{ return instance.BeginLogin(method, callback, state); }

		public static IAsyncResult BeginLogin(this MsExchange instance, string userName, string password, AsyncCallback callback, object state)
		{ return instance.BeginLogin(userName, password, callback, state); }

		public static IAsyncResult BeginLogin(this MsExchange instance, string userName, string password, MsExchangeAuthentication method, AsyncCallback callback, object state)
		{ return instance.BeginLogin(userName, password, method, callback, state); }

		/// <summary>
		/// EndLogin returns nothing; it completes the pending login started by any of the three
		/// BeginLogin overloads.
		/// </summary>
		public static void EndLogin(this MsExchange instance, IAsyncResult asyncResult) { instance.EndLogin(asyncResult); }

		/// <summary>
		/// ItemExists completes with a bool from EndItemExists rather than with item data, so a
		/// caller can test an MsExchangeItemId before starting GetItemInfo or GetItem.
		/// </summary>
		public static IAsyncResult BeginItemExists(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginItemExists(itemId, callback, state); }

		public static bool EndItemExists(this MsExchange instance, IAsyncResult asyncResult) { return instance.EndItemExists(asyncResult); }

		/// <summary>
		/// GetItemInfo and GetMessageInfo each come with and without an MsExchangeItemFields
		/// argument; the shorter form leaves it out of the forwarded call instead of supplying a
		/// value here. Their End methods return MsExchangeItemInfo and MsExchangeMessageInfo
		/// respectively.
		/// </summary>
		public static IAsyncResult BeginGetItemInfo(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginGetItemInfo(itemId, callback, state); }

		public static IAsyncResult BeginGetItemInfo(this MsExchange instance, MsExchangeItemId itemId, MsExchangeItemFields fields, AsyncCallback callback, object state)
		{ return instance.BeginGetItemInfo(itemId, fields, callback, state); }

		public static MsExchangeItemInfo EndGetItemInfo(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetItemInfo(asyncResult); }

		public static IAsyncResult BeginGetMessageInfo(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginGetMessageInfo(itemId, callback, state); }

		public static IAsyncResult BeginGetMessageInfo(this MsExchange instance, MsExchangeItemId itemId, MsExchangeItemFields fields, AsyncCallback callback, object state)
		{ return instance.BeginGetMessageInfo(itemId, fields, callback, state); }

		public static MsExchangeMessageInfo EndGetMessageInfo(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetMessageInfo(asyncResult); }

		/// <summary>
		/// GetItem takes either a file path or a caller-supplied Stream as destination. The Stream
		/// is forwarded as the same object and is neither positioned, flushed nor disposed in this
		/// class, so the caller keeps ownership of it. When overload resolution is between these
		/// two forms, a literal null second argument, as in BeginGetItem(id, null, format, cb, st),
		/// matches both string and Stream and is rejected as ambiguous; cast it, for example
		/// (Stream)null.
		/// </summary>
		public static IAsyncResult BeginGetItem(this MsExchange instance, MsExchangeItemId itemId, string filePath, MsExchangeItemFormat format, AsyncCallback callback, object state)
		{ return instance.BeginGetItem(itemId, filePath, format, callback, state); }

		public static IAsyncResult BeginGetItem(this MsExchange instance, MsExchangeItemId itemId, Stream output, MsExchangeItemFormat format, AsyncCallback callback, object state)
		{ return instance.BeginGetItem(itemId, output, format, callback, state); }

		/// <summary>
		/// EndGetItem serves both the path form and the Stream form, since it receives only the
		/// IAsyncResult and the destination must already have been given to the Begin call.
		/// </summary>
		public static void EndGetItem(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndGetItem(asyncResult); }

		/// <summary>
		/// GetMessage has the same path-or-Stream shape as GetItem but no MsExchangeItemFormat
		/// argument, and the same null ambiguity applies to its second argument.
		/// </summary>
		public static IAsyncResult BeginGetMessage(this MsExchange instance, MsExchangeItemId itemId, string filePath, AsyncCallback callback, object state)
		{ return instance.BeginGetMessage(itemId, filePath, callback, state); }

		public static IAsyncResult BeginGetMessage(this MsExchange instance, MsExchangeItemId itemId, Stream output, AsyncCallback callback, object state)
		{ return instance.BeginGetMessage(itemId, output, callback, state); }

		public static void EndGetMessage(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndGetMessage(asyncResult); }

		/// <summary>
		/// GetMailMessage and GetMimeMessage take only an item id and hand the message back as an
		/// object from their End methods, a MailMessage or a MimeMessage, so the caller supplies no
		/// file or stream.
		/// </summary>
		public static IAsyncResult BeginGetMailMessage(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginGetMailMessage(itemId, callback, state); }

		public static MailMessage EndGetMailMessage(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetMailMessage(asyncResult); }

		public static IAsyncResult BeginGetMimeMessage(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginGetMimeMessage(itemId, callback, state); }
			
		public static MimeMessage EndGetMimeMessage(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetMimeMessage(asyncResult); }

		/// <summary>
		/// GetItemList has four forms: folder only, plus fields, plus page view, or both, with
		/// fields always ahead of pageView. The two three-argument forms are told apart by the type
		/// of the middle argument, MsExchangeItemFields or MsExchangePageView.
		/// </summary>
		public static IAsyncResult BeginGetItemList(this MsExchange instance, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginGetItemList(folderId, callback, state); }

		public static IAsyncResult BeginGetItemList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, AsyncCallback callback, object state)
		{ return instance.BeginGetItemList(folderId, fields, callback, state); }

		public static IAsyncResult BeginGetItemList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangePageView pageView, AsyncCallback callback, object state)
		{ return instance.BeginGetItemList(folderId, pageView, callback, state); }

		public static IAsyncResult BeginGetItemList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, AsyncCallback callback, object state)
		{ return instance.BeginGetItemList(folderId, fields, pageView, callback, state); }

		/// <summary>
		/// EndGetItemList completes any of the four BeginGetItemList forms and returns the
		/// MsExchangeItemCollection that MsExchange yields, without copying it.
		/// </summary>
		public static MsExchangeItemCollection EndGetItemList(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetItemList(asyncResult); }

		/// <summary>
		/// GetMessageList repeats the GetItemList argument shapes exactly; choosing between the two
		/// families changes only the collection type returned, MsExchangeMessageCollection here.
		/// </summary>
		public static IAsyncResult BeginGetMessageList(this MsExchange instance, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginGetMessageList(folderId, callback, state); }

		public static IAsyncResult BeginGetMessageList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, AsyncCallback callback, object state)
		{ return instance.BeginGetMessageList(folderId, fields, callback, state); }

		public static IAsyncResult BeginGetMessageList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangePageView pageView, AsyncCallback callback, object state)
		{ return instance.BeginGetMessageList(folderId, pageView, callback, state); }

		public static IAsyncResult BeginGetMessageList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, AsyncCallback callback, object state)
		{ return instance.BeginGetMessageList(folderId, fields, pageView, callback, state); }

		public static MsExchangeMessageCollection EndGetMessageList(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetMessageList(asyncResult); }

		/// <summary>
		/// SearchItems always takes the MsExchangeSearchParameter array last before the callback,
		/// with optional fields and page view ahead of it in the same order as GetItemList. The
		/// array is passed as the same object, not copied, and a null or empty array is forwarded
		/// as is.
		/// </summary>
		public static IAsyncResult BeginSearchItems(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearchItems(folderId, condition, callback, state); }

		public static IAsyncResult BeginSearchItems(this MsExchange instance, MsExchangeFolderId folderId, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearchItems(folderId, pageView, condition, callback, state); }

		public static IAsyncResult BeginSearchItems(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearchItems(folderId, fields, condition, callback, state); }

		public static IAsyncResult BeginSearchItems(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearchItems(folderId, fields, pageView, condition, callback, state); }

		/// <summary>
		/// As with the list operations, EndSearchItems returns an MsExchangeItemCollection while
		/// EndSearch returns an MsExchangeMessageCollection.
		/// </summary>
		public static MsExchangeItemCollection EndSearchItems(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndSearchItems(asyncResult); }

		/// <summary>
		/// Search accepts the same four argument shapes as SearchItems and differs from it only in
		/// the collection type EndSearch delivers.
		/// </summary>
		public static IAsyncResult BeginSearch(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearch(folderId, condition, callback, state); }

		public static IAsyncResult BeginSearch(this MsExchange instance, MsExchangeFolderId folderId, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearch(folderId, pageView, condition, callback, state); }

		public static IAsyncResult BeginSearch(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearch(folderId, fields, condition, callback, state); }

		public static IAsyncResult BeginSearch(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, MsExchangeSearchParameter[] condition, AsyncCallback callback, object state)
		{ return instance.BeginSearch(folderId, fields, pageView, condition, callback, state); }

		public static MsExchangeMessageCollection EndSearch(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndSearch(asyncResult); }

		/// <summary>
		/// FolderExists can test a child by name under parentId (four arguments) or a folder id
		/// directly (three arguments); the argument count picks the overload, and both finish
		/// through the single EndFolderExists returning bool.
		/// </summary>
		public static IAsyncResult BeginFolderExists(this MsExchange instance, MsExchangeFolderId parentId, string name, AsyncCallback callback, object state)
		{ return instance.BeginFolderExists(parentId, name, callback, state); }

		public static IAsyncResult BeginFolderExists(this MsExchange instance, MsExchangeFolderId id, AsyncCallback callback, object state)
		{ return instance.BeginFolderExists(id, callback, state); }

		public static bool EndFolderExists(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndFolderExists(asyncResult); }

		/// <summary>
		/// FindFolder takes the same parent-plus-name pair as the first FolderExists form but
		/// completes with an MsExchangeFolderInfo instead of a bool; GetFolderInfo below reaches
		/// the same result type from a folder id alone.
		/// </summary>
		public static IAsyncResult BeginFindFolder(this MsExchange instance, MsExchangeFolderId parentId, string name, AsyncCallback callback, object state)
		{ return instance.BeginFindFolder(parentId, name, callback, state); }

		public static MsExchangeFolderInfo EndFindFolder(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndFindFolder(asyncResult); }

		public static IAsyncResult BeginGetFolderInfo(this MsExchange instance, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginGetFolderInfo(folderId, callback, state); }

		public static MsExchangeFolderInfo EndGetFolderInfo(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetFolderInfo(asyncResult); }

		/// <summary>
		/// GetFolderList may omit the folder, give a folder, or give a folder plus an
		/// MsExchangeTraversalScope; nothing omitted is filled in here.
		/// </summary>
		public static IAsyncResult BeginGetFolderList(this MsExchange instance, AsyncCallback callback, object state)
		{ return instance.BeginGetFolderList(callback, state); }

		public static IAsyncResult BeginGetFolderList(this MsExchange instance, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginGetFolderList(folderId, callback, state); }

		public static IAsyncResult BeginGetFolderList(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeTraversalScope traversingMode, AsyncCallback callback, object state)
		{ return instance.BeginGetFolderList(folderId, traversingMode, callback, state); }

		/// <summary>
		/// The IList of MsExchangeFolderInfo is returned as the same list object MsExchange hands
		/// back, so it may hold any number of entries, including none.
		/// </summary>
		public static IList<MsExchangeFolderInfo> EndGetFolderList(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetFolderList(asyncResult); }

		/// <summary>
		/// GetFolderId accepts either an MsExchangeSpecialFolder or an MsExchangeFolderId and in
		/// both cases completes with an MsExchangeFolderId from EndGetFolderId.
		/// </summary>
		public static IAsyncResult BeginGetFolderId(this MsExchange instance, MsExchangeSpecialFolder folder, AsyncCallback callback, object state)
		{ return instance.BeginGetFolderId(folder, callback, state); }

		public static IAsyncResult BeginGetFolderId(this MsExchange instance, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginGetFolderId(folderId, callback, state); }

		public static MsExchangeFolderId EndGetFolderId(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetFolderId(asyncResult); }

		/// <summary>
		/// StoreMessage takes a MailMessage or a MimeMessage for a target folder; EndStoreMessage
		/// returns an MsExchangeItemId, the same type that GetItemInfo, AddAttachment, UpdateItem
		/// and the item-id forms of BeginSendMessage accept.
		/// </summary>
		public static IAsyncResult BeginStoreMessage(this MsExchange instance, MsExchangeFolderId folderId, MailMessage message, AsyncCallback callback, object state)
		{ return instance.BeginStoreMessage(folderId, message, callback, state); }

		public static IAsyncResult BeginStoreMessage(this MsExchange instance, MsExchangeFolderId folderId, MimeMessage message, AsyncCallback callback, object state)
		{ return instance.BeginStoreMessage(folderId, message, callback, state); }

		public static MsExchangeItemId EndStoreMessage(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndStoreMessage(asyncResult); }

		/// <summary>
		/// ProvisionHeaders forwards the string array of headers as the same array object and
		/// completes with no value.
		/// </summary>
		public static IAsyncResult BeginProvisionHeaders(this MsExchange instance, string[] headers, AsyncCallback callback, object state)
		{ return instance.BeginProvisionHeaders(headers, callback, state); }

		public static void EndProvisionHeaders(this MsExchange instance, IAsyncResult asyncResult) { instance.EndProvisionHeaders(asyncResult); }

		/// <summary>
		/// BeginSendMessage has fourteen overloads in four groups: a MailMessage or MimeMessage,
		/// each with or without a save folder; to, subject and body, the body as string or
		/// MsExchangeMessageBody, with or without a folder; the same with a leading from; and an
		/// item id with or without a save folder.
		/// </summary>
		public static IAsyncResult BeginSendMessage(this MsExchange instance, MailMessage message, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(message, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, MailMessage message, MsExchangeFolderId saveFolderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(message, saveFolderId, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, MimeMessage message, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(message, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, MimeMessage message, MsExchangeFolderId saveFolderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(message, saveFolderId, callback, state); }

		/// <summary>
		/// The string forms are told apart by argument count. BeginSendMessage(a, b, c, d, cb, st)
		/// with four strings binds to from, to, subject, body, while three strings bind to to,
		/// subject, body, so a call that drops one string still compiles but shifts every value one
		/// role to the left.
		/// </summary>
		public static IAsyncResult BeginSendMessage(this MsExchange instance, string to, string subject, string body, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(to, subject, body, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, string to, string subject, MsExchangeMessageBody body, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(to, subject, body, callback, state); }

		/// <summary>
		/// Here the folder argument is named folderId rather than saveFolderId, but it sits in the
		/// same place, directly before the callback.
		/// </summary>
		public static IAsyncResult BeginSendMessage(this MsExchange instance, string to, string subject, string body, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(to, subject, body, folderId, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, string to, string subject, MsExchangeMessageBody body, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(to, subject, body, folderId, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, string from, string to, string subject, string body, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(from, to, subject, body, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, string from, string to, string subject, MsExchangeMessageBody body, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(from, to, subject, body, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, string from, string to, string subject, string body, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(from, to, subject, body, folderId, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, string from, string to, string subject, MsExchangeMessageBody body, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(from, to, subject, body, folderId, callback, state); }

		/// <summary>
		/// These forms send an item named by an MsExchangeItemId instead of message content, for
		/// example an id returned from EndStoreMessage, with an optional save folder.
		/// </summary>
		public static IAsyncResult BeginSendMessage(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(itemId, callback, state); }

		public static IAsyncResult BeginSendMessage(this MsExchange instance, MsExchangeItemId itemId, MsExchangeFolderId saveFolderId, AsyncCallback callback, object state)
		{ return instance.BeginSendMessage(itemId, saveFolderId, callback, state); }

		/// <summary>
		/// EndSendMessage completes all fourteen BeginSendMessage overloads and returns nothing, so
		/// this pair yields no item id for the sent message.
		/// </summary>
		public static void EndSendMessage(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndSendMessage(asyncResult); }

		/// <summary>
		/// The shorter DeleteItem form leaves the MsExchangeDeleteMode out of the forwarded call
		/// rather than picking one here.
		/// </summary>
		public static IAsyncResult BeginDeleteItem(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginDeleteItem(itemId, callback, state); }

		public static IAsyncResult BeginDeleteItem(this MsExchange instance, MsExchangeItemId itemId, MsExchangeDeleteMode deleteMode, AsyncCallback callback, object state)
		{ return instance.BeginDeleteItem(itemId, deleteMode, callback, state); }

		public static void EndDeleteItem(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndDeleteItem(asyncResult); }

		/// <summary>
		/// CopyItem and MoveItem both complete with an MsExchangeItemId, passed back from
		/// MsExchange unchanged.
		/// </summary>
		public static IAsyncResult BeginCopyItem(this MsExchange instance, MsExchangeItemId itemId, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginCopyItem(itemId, folderId, callback, state); }

		public static MsExchangeItemId EndCopyItem(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndCopyItem(asyncResult); }

		public static IAsyncResult BeginMoveItem(this MsExchange instance, MsExchangeItemId itemId, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginMoveItem(itemId, folderId, callback, state); }

		public static MsExchangeItemId EndMoveItem(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndMoveItem(asyncResult); }

		/// <summary>
		/// ExportItem completes with a byte array and ImportItem takes a byte array plus a target
		/// folder, so the types allow exported data to be handed straight to an import; arrays are
		/// passed and returned as the same objects, not copied here.
		/// </summary>
		public static IAsyncResult BeginExportItem(this MsExchange instance, MsExchangeItemId itemId, AsyncCallback callback, object state)
		{ return instance.BeginExportItem(itemId, callback, state); }

		public static byte[] EndExportItem(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndExportItem(asyncResult); }

		public static IAsyncResult BeginImportItem(this MsExchange instance, MsExchangeFolderId folderId, byte[] itemData, AsyncCallback callback, object state)
		{ return instance.BeginImportItem(folderId, itemData, callback, state); }

		public static MsExchangeItemId EndImportItem(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndImportItem(asyncResult); }

		/// <summary>
		/// Folder copy, create, move and rename complete with an MsExchangeFolderId, whereas folder
		/// delete and delete-content complete with no value.
		/// </summary>
		public static IAsyncResult BeginCopyFolder(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId, AsyncCallback callback, object state)
		{ return instance.BeginCopyFolder(folderId, targetFolderId, callback, state); }

		public static MsExchangeFolderId EndCopyFolder(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndCopyFolder(asyncResult); }

		public static IAsyncResult BeginCreateFolder(this MsExchange instance, MsExchangeFolderId parentId, string folderName, AsyncCallback callback, object state)
		{ return instance.BeginCreateFolder(parentId, folderName, callback, state); }

		public static MsExchangeFolderId EndCreateFolder(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndCreateFolder(asyncResult); }

		public static IAsyncResult BeginDeleteFolder(this MsExchange instance, MsExchangeFolderId folderId, AsyncCallback callback, object state)
		{ return instance.BeginDeleteFolder(folderId, callback, state); }

		public static void EndDeleteFolder(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndDeleteFolder(asyncResult); }

		/// <summary>
		/// The parameter deleteSubfolders has type MsExchangeDeleteScope and is forwarded
		/// unchanged.
		/// </summary>
		public static IAsyncResult BeginDeleteFolderContent(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeDeleteScope deleteSubfolders, AsyncCallback callback, object state)
		{ return instance.BeginDeleteFolderContent(folderId, deleteSubfolders, callback, state); }

		public static void EndDeleteFolderContent(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndDeleteFolderContent(asyncResult); }

		public static IAsyncResult BeginMoveFolder(this MsExchange instance, MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId, AsyncCallback callback, object state)
		{ return instance.BeginMoveFolder(folderId, targetFolderId, callback, state); }

		public static MsExchangeFolderId EndMoveFolder(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndMoveFolder(asyncResult); }

		/// <summary>
		/// AddAttachment takes a file path, a path plus content type, a name plus Stream, a name
		/// plus Stream plus content type, a MimeMessage, a MailMessage, or a name plus byte array.
		/// When resolution is among these, BeginAddAttachment(id, "a", null, cb, st) matches the
		/// path-plus-content-type, name-plus-Stream and name-plus-byte-array forms at once and is
		/// rejected as ambiguous; cast the null.
		/// </summary>
		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, string filePath, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, filePath, callback, state); }

		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, string filePath, string contentType, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, filePath, contentType, callback, state); }

		/// <summary>
		/// The input Stream is forwarded as the same object and is neither rewound nor disposed in
		/// this class, so its lifetime stays with the caller.
		/// </summary>
		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, string name, Stream input, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, name, input, callback, state); }

		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, string name, Stream input, string contentType, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, name, input, contentType, callback, state); }

		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, MimeMessage message, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, message, callback, state); }

		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, MailMessage mail, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, mail, callback, state); }

		public static IAsyncResult BeginAddAttachment(this MsExchange instance, MsExchangeItemId itemId, string name, byte[] mimeContent, AsyncCallback callback, object state)
		{ return instance.BeginAddAttachment(itemId, name, mimeContent, callback, state); }

		/// <summary>
		/// All seven BeginAddAttachment forms complete through this method, whose
		/// MsExchangeAttachmentId is the type BeginGetAttachment and BeginDeleteAttachment take.
		/// </summary>
		public static MsExchangeAttachmentId EndAddAttachment(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndAddAttachment(asyncResult); }

		public static IAsyncResult BeginGetAttachment(this MsExchange instance, MsExchangeAttachmentId attachmentId, AsyncCallback callback, object state)
		{ return instance.BeginGetAttachment(attachmentId, callback, state); }

		/// <summary>
		/// EndGetAttachment returns the Attachment object produced by MsExchange, without copying
		/// it.
		/// </summary>
		public static Attachment EndGetAttachment(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndGetAttachment(asyncResult); }

		public static IAsyncResult BeginDeleteAttachment(this MsExchange instance, MsExchangeAttachmentId attachmentId, AsyncCallback callback, object state)
		{ return instance.BeginDeleteAttachment(attachmentId, callback, state); }

		public static void EndDeleteAttachment(this MsExchange instance, IAsyncResult asyncResult)
		{ instance.EndDeleteAttachment(asyncResult); }

		/// <summary>
		/// ResolveNames takes one name string and completes with an IList of
		/// MsExchangeResolvedName, returned as the same list MsExchange yields, so callers should
		/// expect anywhere from none to several entries.
		/// </summary>
		public static IAsyncResult BeginResolveNames(this MsExchange instance, string name, AsyncCallback callback, object state)
		{ return instance.BeginResolveNames(name, callback, state); }

		public static IList<MsExchangeResolvedName> EndResolveNames(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndResolveNames(asyncResult); }

		/// <summary>
		/// RenameFolder completes with an MsExchangeFolderId rather than nothing, so the id to use
		/// for later calls comes from EndRenameFolder.
		/// </summary>
		public static IAsyncResult BeginRenameFolder(this MsExchange instance, MsExchangeFolderId folderId, string newName, AsyncCallback callback, object state)
		{ return instance.BeginRenameFolder(folderId, newName, callback, state); }

		public static MsExchangeFolderId EndRenameFolder(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndRenameFolder(asyncResult); }

		/// <summary>
		/// UpdateItem takes an item id and MsExchangeItemMetadata and, like store, copy, move and
		/// import, completes with an MsExchangeItemId passed back unchanged.
		/// </summary>
		public static IAsyncResult BeginUpdateItem(this MsExchange instance, MsExchangeItemId itemId, MsExchangeItemMetadata metadata, AsyncCallback callback, object state)
		{ return instance.BeginUpdateItem(itemId, metadata, callback, state); }

		public static MsExchangeItemId EndUpdateItem(this MsExchange instance, IAsyncResult asyncResult)
		{ return instance.EndUpdateItem(asyncResult); }
	}
}
