/*
 * Wraps a SOAP service endpoint behind one HttpClient. Connect only builds the service URI. Login
 * builds the HTTP handler and credentials, then proves them with a fetch of the root folder. Each
 * operation builds a request object, sends it through Execute and unpacks the answer with Check,
 * which turns any error response into an MsExchangeException. Ids cross between the public id
 * types and the request types through the ToIdentity, ToTarget, ToFolderId and ToItemId
 * converters. Calls must follow the order Connect, Login, then operations; serverInfo and
 * provisionedHeaders are state shared by every request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AlsaVia.Exchange;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net
{
	/// <summary>
	/// Exchange Web Services client: posts SOAP requests to https://server/EWS/Exchange.asmx (http
	/// without TLS) and reads the answers. Each operation has a blocking form and a Begin/End pair.
	/// </summary>
	public partial class MsExchange : IDisposable
	{
		/// <summary>
		/// Appended to the host and port in ConnectCore to form the single URI that every request
		/// is posted to.
		/// </summary>
		const string ServicePath = "/EWS/Exchange.asmx";

		/// <summary>
		/// Null until Login creates it. Execute refuses to run while it is null, so a connected
		/// client cannot send anything before Login.
		/// </summary>
		HttpClient client;
		/// <summary>
		/// A non-null value is what IsConnected reports. ConnectCore sets it and Disconnect clears
		/// it.
		/// </summary>
		Uri serviceUri;
		/// <summary>
		/// Kept from the last Login call, together with the password and the chosen method.
		/// </summary>
		string userName;
		string password;
		MsExchangeAuthentication authentication;
		/// <summary>
		/// Null until an answer's header carries a version. From then on, Execute stamps every
		/// envelope with it. Disconnect does not reset it.
		/// </summary>
		MsExchangeServerInfo serverInfo;
		/// <summary>
		/// Set to true only after Login's probe request returns without an exception.
		/// </summary>
		bool loggedIn;
		readonly MsExchangeSettings settings = new MsExchangeSettings();
		/// <summary>
		/// Header names that Shape turns into extra property paths for every item request that does
		/// not ask for ids only. ProvisionHeaders replaces the whole list.
		/// </summary>
		readonly List<string> provisionedHeaders = new List<string>();

		public MsExchangeSettings Settings
		{
			get { return settings; }
		}

		/// <summary>Version of the server, from the answer to the login's probe.</summary>
		public MsExchangeServerInfo ServerInfo
		{
			get { return serverInfo; }
		}

		public bool IsConnected
		{
			// Only reflects that a URI was built; no network contact happens until Login.
			get { return serviceUri != null; }
		}

		public bool IsAuthenticated
		{
			get { return loggedIn; }
		}

		public void Dispose()
		{
			// Disconnect checks client for null, so a second Dispose finds nothing to dispose and
			// only clears the fields again.
			Disconnect();
		}

		#region Connection

		public void Connect(string serverName)
		{
			// Implicit TLS, which the overload below turns into port 443.
			Connect(serverName, SslMode.Implicit);
		}

		public void Connect(string serverName, SslMode mode)
		{
			// None maps to port 80; every other mode maps to 443. Explicit also gets 443 here, but
			// ConnectCore then rejects it.
			Connect(serverName, mode == SslMode.None ? 80 : 443, mode);
		}

		public void Connect(string serverName, int serverPort, SslMode mode)
		{
			// The licence check runs before any argument is validated; ConnectCore is the same
			// work without this check.
			if (!LicenseHelper.TrySetLicenseKey())
				throw new LicensingException("The licence key could not be set.");
			ConnectCore(serverName, serverPort, mode);
		}

		// What Connect does once the licence check has passed.
		internal void ConnectCore(string serverName, int serverPort, SslMode mode)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName");
			// Ports from 1 to 65535 are accepted; 0 or 65536, for example, throw before any state
			// changes.
			if (serverPort < 1 || serverPort > 65535)
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Argument is out of range of valid values.");
			// Only plain HTTP or HTTPS from the first byte can be built, so Explicit has no URI
			// scheme here.
			if (mode == SslMode.Explicit)
				throw new NotSupportedException("Exchange Web Services use implicit TLS (HTTPS) or none.");
			// A second Connect without a Disconnect throws and leaves the existing URI in place.
			if (IsConnected)
				throw new InvalidOperationException("The client is already connected.");
			// For example, serverName "host", port 443 and Implicit give an https URI to host on
			// 443 with path /EWS/Exchange.asmx; None gives the http scheme instead.
			serviceUri = new UriBuilder(mode == SslMode.None ? "http" : "https", serverName, serverPort, ServicePath).Uri;
		}

		public void Disconnect()
		{
			// The client is disposed first; clearing the URI and the flag then makes both
			// IsConnected and IsAuthenticated report false.
			if (client != null)
				client.Dispose();
			client = null;
			serviceUri = null;
			loggedIn = false;
		}

		public void Login(MsExchangeAuthentication method)
		{
			// A null user with Auto or Basic sets no credentials at all. With any other method,
			// the process's default network credentials are used (see the condition in the main
			// overload).
			Login(null, null, method);
		}

		public void Login(string userName, string password)
		{
			// Auto lets the handler answer whatever challenge the server sends, and also sends a
			// Basic header up front.
			Login(userName, password, MsExchangeAuthentication.Auto);
		}

		/// <summary>
		/// Sets the credentials and probes the server with a GetFolder of the root folder; the
		/// answer gives the server's version. Refused credentials end in MsExchangeException.
		/// </summary>
		public void Login(string userName, string password, MsExchangeAuthentication method)
		{
			if (!IsConnected)
				throw new InvalidOperationException("The client is not connected.");
			this.userName = userName;
			this.password = password;
			this.authentication = method;
			// A fresh handler on each Login; the previous client, if any, is disposed further
			// down, so a repeated Login rebuilds the whole transport.
			HttpClientHandler handler = new HttpClientHandler();
			// Case by case: Basic never sets handler credentials. Auto with a user sets them. Auto
			// without a user sets none. Every other method sets them, using the default
			// credentials when userName is null.
			if (method != MsExchangeAuthentication.Basic && (userName != null || method != MsExchangeAuthentication.Auto))
			{
				// A null userName means the identity of the running process; otherwise the given
				// name and password, where the password may be null.
				NetworkCredential credential = userName == null ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(userName, password);
				if (method == MsExchangeAuthentication.Auto)
				{
					// With Auto, the credential is offered to whichever scheme the server
					// challenges with.
					handler.Credentials = credential;
				}
				else
				{
					CredentialCache cache = new CredentialCache();
					// The cache binds the credential to the service URI and to one scheme: Ntlm
					// gives "NTLM", Kerberos gives "Kerberos", and any other method gives
					// "Negotiate".
					cache.Add(serviceUri, method == MsExchangeAuthentication.Ntlm ? "NTLM" : method == MsExchangeAuthentication.Kerberos ? "Kerberos" : "Negotiate", credential);
					handler.Credentials = cache;
				}
			}
			if (settings.SslAcceptAllCertificates)
				handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
			// Disposing the old client also disposes its handler, so nothing from a previous Login
			// is carried over.
			if (client != null)
				client.Dispose();
			client = new HttpClient(handler);
			// Basic credentials go with the first request (Auto sends them too when a user is given,
			// as most servers offer Basic over TLS).
			if (userName != null && (method == MsExchangeAuthentication.Basic || method == MsExchangeAuthentication.Auto))
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
					Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
			// Cleared before the probe, so a failed probe leaves IsAuthenticated false. The
			// exception propagates, while client stays set to the new instance.
			loggedIn = false;
			// The probe is a GetFolders of the root; Execute records the server version from the
			// answer's header, which is how ServerInfo gets filled.
			GetFolders(new[] { new MsExchangeFolderId(MsExchangeSpecialFolder.Root) });
			loggedIn = true;
		}

		#endregion

		#region Transport

		/// <summary>
		/// Posts the request in a SOAP envelope and reads the answer's body as T.
		/// </summary>
		internal T Execute<T>(ExchangeOperation request)
		{
			// The message tells the two missing steps apart: no URI means Connect is missing, and
			// a URI without a client means Login is missing.
			if (client == null)
				throw new InvalidOperationException(IsConnected ? "The client is not logged in." : "The client is not connected.");
			// The version element stays empty until serverInfo is known, so the Login probe goes
			// out without a version.
			SerializedVersionedElement version = new SerializedVersionedElement();
			if (serverInfo != null)
				version.Version = serverInfo.ToExchangeVersionType();
			StringBuilder envelope = new StringBuilder();
			// The writer appends the whole envelope to the builder, which is then sent as one
			// UTF-8 text/xml body.
			new SoapEnvelopeWriter().WriteEnvelopeToString(envelope, request, version);
			HttpResponseMessage response;
			try
			{
				// The async post is waited on synchronously; the content is disposed once the
				// response has arrived.
				using (StringContent content = new StringContent(envelope.ToString(), Encoding.UTF8, "text/xml"))
					response = client.PostAsync(serviceUri, content).GetAwaiter().GetResult();
			}
			catch (HttpRequestException e)
			{
				// Only HttpRequestException becomes ConnectFailure. Other exceptions, such as
				// TaskCanceledException from a timeout, propagate unchanged.
				throw new MsExchangeException(e.Message, e, MsExchangeExceptionStatus.ConnectFailure);
			}
			// Disposing the response here covers every exit below, including each throw.
			using (response)
			{
				// A 401 is reported before the body is read, with "401" as the protocol code.
				if (response.StatusCode == HttpStatusCode.Unauthorized)
					throw new MsExchangeException("The server refused the credentials.", MsExchangeExceptionStatus.LoginRequired, "401");
				// The body is read fully into memory, because it may be parsed either as a fault
				// or as the typed answer, each from a new MemoryStream.
				byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				// A 500 carries a SOAP fault whose text becomes the message. Unreadable XML yields
				// an empty string, and then the generic message is used.
				if (response.StatusCode == HttpStatusCode.InternalServerError)
				{
					string fault;
					try { fault = new EnvelopeReader().ReadFaultString(new MemoryStream(data)); }
					catch (System.Xml.XmlException) { fault = ""; }
					throw new MsExchangeException(fault.Length > 0 ? fault : "The server failed to process the request.", MsExchangeExceptionStatus.ProtocolError, "500");
				}
				// Any other non-2xx status is reported with its number and reason. For example, a
				// 503 with reason "Service Unavailable" gives "The server answered 503 Service
				// Unavailable." with protocol code "503".
				if (!response.IsSuccessStatusCode)
					throw new MsExchangeException(string.Format("The server answered {0} {1}.", (int)response.StatusCode, response.ReasonPhrase),
						MsExchangeExceptionStatus.ProtocolError, ((int)response.StatusCode).ToString());
				SerializedOptions header;
				T body;
				try
				{
					// The reader returns the body as T and hands back the parsed header element
					// through the out parameter.
					body = new EnvelopeReader().ReadFromStream<T>(new MemoryStream(data), out header);
				}
				catch (System.Xml.XmlException e)
				{
					// Only XmlException becomes ParsingError; any other failure in the reader
					// propagates as it is.
					throw new MsExchangeException("The server's answer could not be read: " + e.Message, e, MsExchangeExceptionStatus.ParsingError);
				}
				// The four header fields form a System.Version; for example, 1, 2, 3, 4 gives
				// 1.2.3.4. An answer without this header leaves the earlier serverInfo in place.
				if (header != null && header.IsWidthSet)
					serverInfo = new MsExchangeServerInfo(new Version(header.Width, header.Height, header.Depth, header.Count));
				// A parsed envelope with no body becomes UnexpectedResponse rather than a null
				// return.
				if (body == null)
					throw new MsExchangeException("The server's answer has no body.", MsExchangeExceptionStatus.UnexpectedResponse);
				return body;
			}
		}

		/// <summary>
		/// The response messages of an answer; an error message ends in MsExchangeException.
		/// </summary>
		internal static ResponseBase[] Check(ResponseMessageContainer container)
		{
			// A missing container part counts as no responses, so callers that loop over the
			// result simply see nothing.
			ResponseBase[] responses = container.Choices == null || container.Choices.Responses == null ? new ResponseBase[0] : container.Choices.Responses;
			foreach (ResponseBase response in responses)
			{
				// The first error stops the scan and discards the rest. The message falls back to
				// the code's name when MessageText is empty. The code's name is also the
				// ProtocolCode that FolderExists and ItemExists compare against.
				if (response.ResponseClass == ResponseClassType.Error)
					throw new MsExchangeException(string.IsNullOrEmpty(response.MessageText) ? response.ResponseCode.ToString() : response.MessageText,
						MsExchangeExceptionStatus.OperationFailure, response.ResponseCode.ToString());
			}
			return responses;
		}

		internal static FolderIdentity ToIdentity(MsExchangeFolderId folderId)
		{
			if (folderId == null)
				throw new ArgumentNullException("folderId");
			// Special folders become distinguished ids named through ExchangeEnumMapper, with a
			// mailbox only when one is given; all other ids carry the native id and change key.
			if (folderId.IsSpecial)
			{
				DistinguishedFolderIdentity special = new DistinguishedFolderIdentity();
				special.FolderName = ExchangeEnumMapper.ToDistinguishedFolderId(folderId.SpecialFolder);
				if (folderId.Mailbox != null)
				{
					special.Mailbox = new MailboxAddress();
					special.Mailbox.Email = folderId.Mailbox;
				}
				return special;
			}
			// The native id travels in Alias and the change key in Domain; ToFolderId reads them
			// back the same way.
			AliasEntry id = new AliasEntry();
			id.Alias = folderId.GetNativeValue();
			id.Domain = folderId.GetNativeChangeKey();
			return id;
		}

		internal static AddressList2 ToTarget(MsExchangeFolderId folderId)
		{
			// Wraps the folder identity in the element that the request types use for parent,
			// target and destination folders.
			AddressList2 target = new AddressList2();
			target.Addresses = ToIdentity(folderId);
			return target;
		}

		internal static EmailAddress ToIdentity(MsExchangeItemId itemId)
		{
			if (itemId == null)
				throw new ArgumentNullException("itemId");
			// The item id element's reader and writer keep Id in Name and ChangeKey in Address.
			EmailAddress id = new EmailAddress();
			id.Name = itemId.GetNativeValue();
			id.Address = itemId.GetNativeChangeKey();
			return id;
		}

		internal static MsExchangeFolderId ToFolderId(AliasEntry id)
		{
			// Inverse of the folder ToIdentity for regular folders: Alias is the id and Domain the
			// change key.
			return new MsExchangeFolderId(id.Alias, id.Domain);
		}

		internal static MsExchangeItemId ToItemId(EmailAddress id)
		{
			// Inverse of the item ToIdentity: Name is the id and Address the change key.
			return new MsExchangeItemId(id.Name, id.Address);
		}

		#endregion

		#region Folders

		List<FolderPermissionBase> GetFolders(MsExchangeFolderId[] folderIds)
		{
			// One request covers all the ids with full properties. The answers are concatenated in
			// response order, and a response with null Targets adds nothing.
			FindFolderPathRequest request = new FindFolderPathRequest();
			request.Paging = new ShapeBundle();
			request.Paging.ShapeName = DefaultShapeNamesType.AllProperties;
			// ConvertAll picks the folder overload of ToIdentity, so a null id throws
			// ArgumentNullException before anything is sent.
			request.FolderShape = Array.ConvertAll(folderIds, ToIdentity);
			List<FolderPermissionBase> folders = new List<FolderPermissionBase>();
			foreach (ResponseBase response in Check(Execute<ResponseKindXLIV>(request)))
				folders.AddRange(((TargetListRequest)response).Targets ?? new FolderPermissionBase[0]);
			return folders;
		}

		public MsExchangeFolderInfo GetFolderInfo(MsExchangeFolderId folderId)
		{
			// Takes the first folder of the answer, so an answer with no folders throws
			// ArgumentOutOfRangeException from the list.
			return new MsExchangeFolderInfo(null, GetFolders(new[] { folderId })[0]);
		}

		public MsExchangeFolderId GetFolderId(MsExchangeSpecialFolder folder)
		{
			// Fetching the special folder returns its concrete id, which can then be used like any
			// other folder id.
			return GetFolderInfo(new MsExchangeFolderId(folder)).Id;
		}

		public MsExchangeFolderId GetFolderId(MsExchangeFolderId folderId)
		{
			// Returns the id as the server reports it, which includes its current change key.
			return GetFolderInfo(folderId).Id;
		}

		public IList<MsExchangeFolderInfo> GetFolderList()
		{
			return GetFolderList(MsExchangeFolderId.Root, MsExchangeTraversalScope.Shallow);
		}

		public IList<MsExchangeFolderInfo> GetFolderList(MsExchangeFolderId folderId)
		{
			return GetFolderList(folderId, MsExchangeTraversalScope.Shallow);
		}

		/// <summary>
		/// The folders under folderId: its children, or with Deep all its descendants.
		/// </summary>
		public IList<MsExchangeFolderInfo> GetFolderList(MsExchangeFolderId folderId, MsExchangeTraversalScope traversingMode)
		{
			FindFolderRequest request = new FindFolderRequest();
			// The scope maps through ExchangeEnumMapper; Shallow lists only direct children.
			request.Traversal = ExchangeEnumMapper.ToFolderQueryTraversalType(traversingMode);
			request.Paging = new ShapeBundle();
			request.Paging.ShapeName = DefaultShapeNamesType.AllProperties;
			request.FolderShape = new[] { ToIdentity(folderId) };
			List<MsExchangeFolderInfo> list = new List<MsExchangeFolderInfo>();
			foreach (ResponseBase response in Check(Execute<ResponseKindXLVIII>(request)))
			{
				// Each response is cast to BulkRequest; responses with no Options or no Targets
				// add nothing to the list.
				BulkRequest found = (BulkRequest)response;
				if (found.Options != null && found.Options.Targets != null)
					foreach (FolderPermissionBase folder in found.Options.Targets)
						list.Add(new MsExchangeFolderInfo(null, folder));
			}
			return list;
		}

		/// <summary>
		/// The subfolder of parentId with the given name, or null when there is none.
		/// </summary>
		public MsExchangeFolderInfo FindFolder(MsExchangeFolderId parentId, string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			// Lists only the direct children and compares ordinally without case, so "Inbox"
			// matches "INBOX". The first match in server order wins, and each call makes a full
			// listing request.
			foreach (MsExchangeFolderInfo folder in GetFolderList(parentId))
				if (string.Equals(folder.Name, name, StringComparison.OrdinalIgnoreCase))
					return folder;
			return null;
		}

		public bool FolderExists(MsExchangeFolderId parentId, string name)
		{
			return FindFolder(parentId, name) != null;
		}

		public bool FolderExists(MsExchangeFolderId id)
		{
			try
			{
				// Existence is tested by fetching the folder. The two codes below mean "absent";
				// any other failure, including a connection failure, is rethrown.
				GetFolders(new[] { id });
				return true;
			}
			catch (MsExchangeException e)
			{
				if (e.ProtocolCode == ResponseCodeType.ErrorFolderNotFound.ToString() || e.ProtocolCode == ResponseCodeType.ErrorInvalidIdMalformed.ToString())
					return false;
				throw;
			}
		}

		static MsExchangeFolderId FirstFolder(ResponseBase[] responses)
		{
			// The first response's first folder is the result, and its Owner element holds the id
			// and change key that ToFolderId reads.
			TargetListRequest answer = (TargetListRequest)responses[0];
			return ToFolderId(answer.Targets[0].Owner);
		}

		/// <summary>
		/// Creates a mail folder named folderName under parentId and returns its id.
		/// </summary>
		public MsExchangeFolderId CreateFolder(MsExchangeFolderId parentId, string folderName)
		{
			if (folderName == null)
				throw new ArgumentNullException("folderName");
			// The new folder's name is carried in the Id field of the folder element.
			SearchFolderBase folder = new SearchFolderBase();
			folder.Id = folderName;
			// The parent goes in as the target folder, and the one folder to create goes in as the
			// request's single entry.
			MarkAsReadRequest request = new MarkAsReadRequest();
			request.FolderId = ToTarget(parentId);
			request.ItemIds = new FolderPermissionBase[] { folder };
			return FirstFolder(Check(Execute<ResponseKindXLV>(request)));
		}

		/// <summary>
		/// Sets the folder's display name; returns the folder's id with its new change key.
		/// </summary>
		public MsExchangeFolderId RenameFolder(MsExchangeFolderId folderId, string newName)
		{
			if (newName == null)
				throw new ArgumentNullException("newName");
			// The path selects the display-name field. The set filter pairs that path with a
			// folder element carrying the new name, and change names the folder to update.
			UnindexedFieldPropertyPath path = new UnindexedFieldPropertyPath();
			path.FieldUri = UnindexedFieldURIType.folderDisplayName;
			SearchFolderBase folder = new SearchFolderBase();
			folder.Id = newName;
			CompareFilter set = new CompareFilter();
			set.Item = path;
			set.Value = folder;
			FilterSpec change = new FilterSpec();
			change.Folder = ToIdentity(folderId);
			change.Filters = new FilterBase2[] { set };
			GetFolderRequest request = new GetFolderRequest();
			request.FolderIds = new[] { change };
			// The answer's first folder gives the id with the change key that the server assigned
			// after the update.
			return FirstFolder(Check(Execute<ResponseKindXLIII>(request)));
		}

		public MsExchangeFolderId MoveFolder(MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId)
		{
			// The destination goes in as FolderId and the folder to move in Items; the id returned
			// is the first folder the answer reports.
			EmptyFolderAsyncRequest request = new EmptyFolderAsyncRequest();
			request.FolderId = ToTarget(targetFolderId);
			request.Items = new[] { ToIdentity(folderId) };
			return FirstFolder(Check(Execute<ResponseKindXLII>(request)));
		}

		public MsExchangeFolderId CopyFolder(MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId)
		{
			// Same request shape as MoveFolder, with the copy's destination in FolderId.
			EmptyFolderRequest request = new EmptyFolderRequest();
			request.FolderId = ToTarget(targetFolderId);
			request.Items = new[] { ToIdentity(folderId) };
			return FirstFolder(Check(Execute<ResponseKindXLI>(request)));
		}

		/// <summary>
		/// Deletes the folder with its items and subfolders.
		/// </summary>
		public void DeleteFolder(MsExchangeFolderId folderId)
		{
			DeleteFolderPathRequest request = new DeleteFolderPathRequest();
			request.Folders = new[] { ToIdentity(folderId) };
			// HardDelete removes the folder with everything in it, as the summary states.
			request.DisposalType = DisposalType.HardDelete;
			Check(Execute<ResponseKindXLVII>(request));
		}

		/// <summary>
		/// Deletes the folder's items, and with ItemsAndSubfolders its subfolders too.
		/// </summary>
		public void DeleteFolderContent(MsExchangeFolderId folderId, MsExchangeDeleteScope deleteSubfolders)
		{
			DeleteFolderRequest request = new DeleteFolderRequest();
			request.Folders = new[] { ToIdentity(folderId) };
			request.DisposalType = DisposalType.HardDelete;
			// Subfolders are deleted only for ItemsAndSubfolders; any other scope leaves them and
			// removes just the items.
			request.RecursiveDelete = deleteSubfolders == MsExchangeDeleteScope.ItemsAndSubfolders;
			Check(Execute<ResponseKindXLVI>(request));
		}

		#endregion

		#region Items

		ItemDisplayOptions Shape(MsExchangeItemFields fields, bool mime)
		{
			ItemDisplayOptions shape = new ItemDisplayOptions();
			// Id asks for ids only; every other field set asks for all properties.
			shape.ShapeName = fields == MsExchangeItemFields.Id ? DefaultShapeNamesType.IdOnly : DefaultShapeNamesType.AllProperties;
			// IncludeMimeContent is written when IncludeHeaders is set, with IncludeBody's value.
			shape.IncludeHeaders = mime;
			shape.IncludeBody = mime;
			// Extra header paths are added only when more than ids is requested. For example,
			// provisioned names "X-A" and "X-B" with Default fields give two dictionary paths
			// keyed "X-A" and "X-B".
			if (fields != MsExchangeItemFields.Id && provisionedHeaders.Count > 0)
			{
				List<PropertyPath> paths = new List<PropertyPath>();
				foreach (string header in provisionedHeaders)
				{
					DictionaryPropertyPath path = new DictionaryPropertyPath();
					path.DictionaryUri = DictionaryURIType.itemInternetMessageHeader;
					path.DictionaryKey = header;
					paths.Add(path);
				}
				shape.Items = paths.ToArray();
			}
			return shape;
		}

		ItemBase GetItemCore(MsExchangeItemId itemId, MsExchangeItemFields fields, bool mime)
		{
			// One item id per request; the result is the first member of the first response.
			GetEffectiveRightsRequest request = new GetEffectiveRightsRequest();
			request.ParentFolder = Shape(fields, mime);
			request.ItemIds = new ItemIdentity[] { ToIdentity(itemId) };
			GroupMemberRequest answer = (GroupMemberRequest)Check(Execute<ResponseKindXXX>(request))[0];
			return answer.Members.Entries[0];
		}

		// The item's MIME content (GetItem with IncludeMimeContent).
		byte[] GetMimeData(MsExchangeItemId itemId)
		{
			// Ids only plus MIME: the answer carries the MIME data as Base64 in ItemId.ChangeKey,
			// which is decoded here. Malformed Base64 throws FormatException.
			ItemBase item = GetItemCore(itemId, MsExchangeItemFields.Id, true);
			if (item.ItemId == null || item.ItemId.ChangeKey == null)
				throw new MsExchangeException("The server sent no MIME content for the item.", MsExchangeExceptionStatus.UnexpectedResponse);
			return Convert.FromBase64String(item.ItemId.ChangeKey);
		}

		public bool ItemExists(MsExchangeItemId itemId)
		{
			try
			{
				// The probe asks for ids only and no MIME, so the answer stays small. ItemNotFound
				// and a malformed id mean "absent"; other errors are rethrown.
				GetItemCore(itemId, MsExchangeItemFields.Id, false);
				return true;
			}
			catch (MsExchangeException e)
			{
				if (e.ProtocolCode == ResponseCodeType.ErrorItemNotFound.ToString() || e.ProtocolCode == ResponseCodeType.ErrorInvalidIdMalformed.ToString())
					return false;
				throw;
			}
		}

		public MsExchangeItemInfo GetItemInfo(MsExchangeItemId itemId)
		{
			return GetItemInfo(itemId, MsExchangeItemFields.Default);
		}

		public MsExchangeItemInfo GetItemInfo(MsExchangeItemId itemId, MsExchangeItemFields fields)
		{
			return new MsExchangeItemInfo(GetItemCore(itemId, fields, false));
		}

		public MsExchangeMessageInfo GetMessageInfo(MsExchangeItemId itemId)
		{
			return GetMessageInfo(itemId, MsExchangeItemFields.Default);
		}

		public MsExchangeMessageInfo GetMessageInfo(MsExchangeItemId itemId, MsExchangeItemFields fields)
		{
			return MsExchangeMessageInfo.Create(GetItemCore(itemId, fields, false));
		}

		/// <summary>
		/// Writes the item to the stream: its MIME content (Mime) or the item's XML (Xml, Native).
		/// </summary>
		public void GetItem(MsExchangeItemId itemId, Stream output, MsExchangeItemFormat format)
		{
			if (output == null)
				throw new ArgumentNullException("output");
			// Mime gives the raw MIME bytes. Any other format fetches the item with Full fields
			// and writes its XML as UTF-8.
			byte[] data = format == MsExchangeItemFormat.Mime ? GetMimeData(itemId)
				: Encoding.UTF8.GetBytes(new MsExchangeItemInfo(GetItemCore(itemId, MsExchangeItemFields.Full, false)).ToXml());
			// Writes at the stream's current position and leaves the stream open and unflushed for
			// the caller.
			output.Write(data, 0, data.Length);
		}

		public void GetItem(MsExchangeItemId itemId, string filePath, MsExchangeItemFormat format)
		{
			// File.Create overwrites an existing file; the file is closed even when GetItem
			// throws.
			using (FileStream output = File.Create(filePath))
				GetItem(itemId, output, format);
		}

		public void GetMessage(MsExchangeItemId itemId, Stream output)
		{
			GetItem(itemId, output, MsExchangeItemFormat.Mime);
		}

		public void GetMessage(MsExchangeItemId itemId, string filePath)
		{
			GetItem(itemId, filePath, MsExchangeItemFormat.Mime);
		}

		public MimeMessage GetMimeMessage(MsExchangeItemId itemId)
		{
			MimeMessage message = new MimeMessage();
			// The message is parsed from the decoded MIME bytes held in memory.
			message.Load(new MemoryStream(GetMimeData(itemId)));
			return message;
		}

		public MailMessage GetMailMessage(MsExchangeItemId itemId)
		{
			return new MailMessage(GetMimeMessage(itemId));
		}

		// FindItem in the folder: one page of items, with the restriction when one is given.
		List<ItemBase> FindItems(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, FilterBase filter, MsExchangePageViewResult result)
		{
			FindItemsInFolderRequest request = new FindItemsInFolderRequest();
			// Item lists never ask for MIME. A null page view falls back to
			// MsExchangePageView.DefaultView, whose PrepareRequest builds the paging element.
			request.ParentFolder = Shape(fields, false);
			request.ItemParentFolder = (pageView ?? MsExchangePageView.DefaultView).PrepareRequest();
			request.Items = new[] { ToIdentity(folderId) };
			// A restriction is written only when a filter exists; without one, the folder's whole
			// page is returned.
			if (filter != null)
			{
				request.StartFolder = new RestrictionHolder();
				request.StartFolder.Filter = filter;
			}
			List<ItemBase> items = new List<ItemBase>();
			foreach (ResponseBase response in Check(Execute<ResponseKindXXVI>(request)))
			{
				// A response without a paging root contributes nothing and leaves result
				// untouched.
				PagingOptions root = ((GroupQueryRequest)response).Paging;
				if (root == null)
					continue;
				// Only a MemberList cursor yields items; any other cursor type is ignored.
				MemberList list = root.Cursor as MemberList;
				if (list != null && list.Entries != null)
					items.AddRange(list.Entries);
				// Each result value is written only when its flag is set: Reverse gives ItemsTotal
				// from Depth, Expanded gives IsLastPage from Grouped, and HasMore gives NextOffset
				// from PageIndex. With several responses, later ones overwrite earlier ones.
				if (root.Reverse)
					result.ItemsTotal = root.Depth;
				if (root.Expanded)
					result.IsLastPage = root.Grouped;
				if (root.HasMore)
					result.NextOffset = root.PageIndex;
			}
			return items;
		}

		static FilterBase ToFilter(MsExchangeSearchParameter[] condition)
		{
			// No conditions means no restriction; one condition is used as it is; several are
			// joined with And. For example, three parameters give a single And of all three.
			if (condition == null || condition.Length == 0)
				return null;
			if (condition.Length == 1)
				return condition[0].SearchExpression;
			return MsExchangeSearchParameter.And(condition).SearchExpression;
		}

		MsExchangeItemCollection ItemList(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, MsExchangeSearchParameter[] condition)
		{
			MsExchangeItemCollection list = new MsExchangeItemCollection();
			// FindItems fills list.PageResult while the items are wrapped one by one.
			foreach (ItemBase item in FindItems(folderId, fields, pageView, ToFilter(condition), list.PageResult))
				list.Add(new MsExchangeItemInfo(item));
			return list;
		}

		MsExchangeMessageCollection MessageList(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, MsExchangeSearchParameter[] condition)
		{
			MsExchangeMessageCollection list = new MsExchangeMessageCollection();
			// Same as ItemList, but each item becomes a message info through
			// MsExchangeMessageInfo.Create.
			foreach (ItemBase item in FindItems(folderId, fields, pageView, ToFilter(condition), list.PageResult))
				list.Add(MsExchangeMessageInfo.Create(item));
			return list;
		}

		/// <summary>
		/// A null page view means the default view, and a null condition means no restriction.
		/// </summary>
		public MsExchangeItemCollection GetItemList(MsExchangeFolderId folderId) { return ItemList(folderId, MsExchangeItemFields.Default, null, null); }
		public MsExchangeItemCollection GetItemList(MsExchangeFolderId folderId, MsExchangeItemFields fields) { return ItemList(folderId, fields, null, null); }
		public MsExchangeItemCollection GetItemList(MsExchangeFolderId folderId, MsExchangePageView pageView) { return ItemList(folderId, MsExchangeItemFields.Default, pageView, null); }
		public MsExchangeItemCollection GetItemList(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView) { return ItemList(folderId, fields, pageView, null); }

		public MsExchangeMessageCollection GetMessageList(MsExchangeFolderId folderId) { return MessageList(folderId, MsExchangeItemFields.Default, null, null); }
		public MsExchangeMessageCollection GetMessageList(MsExchangeFolderId folderId, MsExchangeItemFields fields) { return MessageList(folderId, fields, null, null); }
		public MsExchangeMessageCollection GetMessageList(MsExchangeFolderId folderId, MsExchangePageView pageView) { return MessageList(folderId, MsExchangeItemFields.Default, pageView, null); }
		public MsExchangeMessageCollection GetMessageList(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView) { return MessageList(folderId, fields, pageView, null); }

		/// <summary>
		/// With params, a call without conditions passes an empty array, which ToFilter turns into
		/// no restriction.
		/// </summary>
		public MsExchangeItemCollection SearchItems(MsExchangeFolderId folderId, params MsExchangeSearchParameter[] condition) { return ItemList(folderId, MsExchangeItemFields.Default, null, condition); }
		public MsExchangeItemCollection SearchItems(MsExchangeFolderId folderId, MsExchangePageView pageView, params MsExchangeSearchParameter[] condition) { return ItemList(folderId, MsExchangeItemFields.Default, pageView, condition); }
		public MsExchangeItemCollection SearchItems(MsExchangeFolderId folderId, MsExchangeItemFields fields, params MsExchangeSearchParameter[] condition) { return ItemList(folderId, fields, null, condition); }
		public MsExchangeItemCollection SearchItems(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, params MsExchangeSearchParameter[] condition) { return ItemList(folderId, fields, pageView, condition); }

		public MsExchangeMessageCollection Search(MsExchangeFolderId folderId, params MsExchangeSearchParameter[] condition) { return MessageList(folderId, MsExchangeItemFields.Default, null, condition); }
		public MsExchangeMessageCollection Search(MsExchangeFolderId folderId, MsExchangePageView pageView, params MsExchangeSearchParameter[] condition) { return MessageList(folderId, MsExchangeItemFields.Default, pageView, condition); }
		public MsExchangeMessageCollection Search(MsExchangeFolderId folderId, MsExchangeItemFields fields, params MsExchangeSearchParameter[] condition) { return MessageList(folderId, fields, null, condition); }
		public MsExchangeMessageCollection Search(MsExchangeFolderId folderId, MsExchangeItemFields fields, MsExchangePageView pageView, params MsExchangeSearchParameter[] condition) { return MessageList(folderId, fields, pageView, condition); }

		// A message given by its MIME content: the MimeContent writer takes the character set
		// from ItemId.Id and the data from ItemId.ChangeKey.
		static CalendarItemBase MimeItem(byte[] mime)
		{
			CalendarItemBase message = new CalendarItemBase();
			message.ItemId = new ItemIdentifier();
			message.ItemId.Id = "UTF-8";
			// The whole MIME data is Base64-encoded into memory before it is sent.
			message.ItemId.ChangeKey = Convert.ToBase64String(mime);
			return message;
		}

		// CreateItem of a message from its MIME data: saved in folderId, or sent (with a copy
		// saved in folderId when one is given).
		MsExchangeItemId CreateMessage(byte[] mime, MsExchangeFolderId folderId, MessageDispositionType disposition)
		{
			CalendarItemBase message = MimeItem(mime);
			CreateItemRequest request = new CreateItemRequest();
			// SaveOnly stores the item, SendOnly sends it without a copy, and SendAndSaveCopy
			// sends it and keeps a copy.
			request.MessageDisposition = disposition;
			request.SuppressReadReceipts = true; // writes MessageDisposition
			// Without a folder, no saved-item folder is written at all.
			if (folderId != null)
				request.SavedItemFolder = ToTarget(folderId);
			request.Items = new SettingOptions();
			request.Items.Items = new ItemBase[] { message };
			GroupMemberRequest answer = (GroupMemberRequest)Check(Execute<ResponseKindXXXIII>(request))[0];
			// Returns null when the answer holds no item or no id; otherwise the id is read from
			// the first member's Sender.
			if (answer.Members == null || answer.Members.Entries == null || answer.Members.Entries.Length == 0 || answer.Members.Entries[0].Sender == null)
				return null;
			return ToItemId(answer.Members.Entries[0].Sender);
		}

		static byte[] ToData(MimeMessage message)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			// The whole message is serialized into memory, and the resulting bytes go to
			// CreateMessage.
			MemoryStream data = new MemoryStream();
			message.Save(data);
			return data.ToArray();
		}

		static MimeMessage ToMime(MailMessage message)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			return message.ToMimeMessage();
		}

		/// <summary>
		/// Stores the message in the folder and returns its id.
		/// </summary>
		public MsExchangeItemId StoreMessage(MsExchangeFolderId folderId, MimeMessage message)
		{
			// A folder is required here, although CreateMessage itself accepts null.
			if (folderId == null)
				throw new ArgumentNullException("folderId");
			return CreateMessage(ToData(message), folderId, MessageDispositionType.SaveOnly);
		}

		public MsExchangeItemId StoreMessage(MsExchangeFolderId folderId, MailMessage message)
		{
			return StoreMessage(folderId, ToMime(message));
		}

		/// <summary>
		/// Imports an item exported with ExportItem (its MIME data) into the folder.
		/// </summary>
		public MsExchangeItemId ImportItem(MsExchangeFolderId folderId, byte[] itemData)
		{
			if (itemData == null)
				throw new ArgumentNullException("itemData");
			// A null folderId is passed through, so no saved-item folder is written.
			return CreateMessage(itemData, folderId, MessageDispositionType.SaveOnly);
		}

		public byte[] ExportItem(MsExchangeItemId itemId)
		{
			// Returns the same MIME bytes that GetMessage writes, so they can be passed back to
			// ImportItem.
			return GetMimeData(itemId);
		}

		public void SendMessage(MimeMessage message) { SendMessage(message, (MsExchangeFolderId)null); }

		/// <summary>
		/// Sends the message; with saveFolderId, a copy is saved in that folder.
		/// </summary>
		public void SendMessage(MimeMessage message, MsExchangeFolderId saveFolderId)
		{
			// A null saveFolderId selects SendOnly; any folder selects SendAndSaveCopy into that
			// folder.
			CreateMessage(ToData(message), saveFolderId, saveFolderId == null ? MessageDispositionType.SendOnly : MessageDispositionType.SendAndSaveCopy);
		}

		public void SendMessage(MailMessage message) { SendMessage(ToMime(message), (MsExchangeFolderId)null); }
		public void SendMessage(MailMessage message, MsExchangeFolderId saveFolderId) { SendMessage(ToMime(message), saveFolderId); }
		public void SendMessage(string to, string subject, string body) { SendMessage(null, to, subject, new MsExchangeMessageBody(body), null); }
		public void SendMessage(string to, string subject, MsExchangeMessageBody body) { SendMessage(null, to, subject, body, null); }
		public void SendMessage(string to, string subject, string body, MsExchangeFolderId folderId) { SendMessage(null, to, subject, new MsExchangeMessageBody(body), folderId); }
		public void SendMessage(string to, string subject, MsExchangeMessageBody body, MsExchangeFolderId folderId) { SendMessage(null, to, subject, body, folderId); }
		public void SendMessage(string from, string to, string subject, string body) { SendMessage(from, to, subject, new MsExchangeMessageBody(body), null); }
		public void SendMessage(string from, string to, string subject, MsExchangeMessageBody body) { SendMessage(from, to, subject, body, null); }
		public void SendMessage(string from, string to, string subject, string body, MsExchangeFolderId folderId) { SendMessage(from, to, subject, new MsExchangeMessageBody(body), folderId); }

		/// <summary>
		/// Sends a message built from the fields; a null from leaves the sender to the server.
		/// </summary>
		public void SendMessage(string from, string to, string subject, MsExchangeMessageBody body, MsExchangeFolderId folderId)
		{
			// Only one recipient is added. A null body gives a message without text, Html goes to
			// BodyHtml, and any other format goes to BodyText.
			if (to == null)
				throw new ArgumentNullException("to");
			MailMessage message = new MailMessage();
			if (from != null)
				message.From.Add(new MailAddress(from, null));
			message.To.Add(new MailAddress(to, null));
			message.Subject = subject;
			if (body != null && body.Format == MsExchangeBodyFormat.Html)
				message.BodyHtml = body.Content;
			else if (body != null)
				message.BodyText = body.Content;
			// The built message goes through ToMime and then the MIME send path.
			SendMessage(message, folderId);
		}

		public void SendMessage(MsExchangeItemId itemId) { SendMessage(itemId, null); }

		/// <summary>
		/// Sends an item already on the server (a draft); with saveFolderId it is kept there.
		/// </summary>
		public void SendMessage(MsExchangeItemId itemId, MsExchangeFolderId saveFolderId)
		{
			MoveItemsRequest request = new MoveItemsRequest();
			request.ItemIds = new ItemIdentity[] { ToIdentity(itemId) };
			// New ids are requested, and the destination written, only when a save folder is
			// given; the answer is checked for errors and otherwise discarded.
			request.ReturnNewIds = saveFolderId != null;
			if (saveFolderId != null)
				request.DestinationFolder = ToTarget(saveFolderId);
			Check(Execute<ResponseKindXXXIX>(request));
		}

		public void DeleteItem(MsExchangeItemId itemId)
		{
			// Permanent is the default when no mode is given.
			DeleteItem(itemId, MsExchangeDeleteMode.Permanent);
		}

		public void DeleteItem(MsExchangeItemId itemId, MsExchangeDeleteMode deleteMode)
		{
			DeleteCalendarItemsRequest request = new DeleteCalendarItemsRequest();
			request.ItemIds = new ItemIdentity[] { ToIdentity(itemId) };
			request.DisposalType = ExchangeEnumMapper.ToDisposalType(deleteMode);
			Check(Execute<ResponseKindXXVII>(request));
		}

		static MsExchangeItemId FirstItem(ResponseBase[] responses)
		{
			// Returns null when the first response holds no item; otherwise the id is taken from
			// the first member's Sender.
			GroupMemberRequest answer = (GroupMemberRequest)responses[0];
			if (answer.Members == null || answer.Members.Entries == null || answer.Members.Entries.Length == 0)
				return null;
			return ToItemId(answer.Members.Entries[0].Sender);
		}

		public MsExchangeItemId CopyItem(MsExchangeItemId itemId, MsExchangeFolderId folderId)
		{
			// The destination goes in ParentFolder; the returned id is the first item the answer
			// reports.
			HardDeleteItemsRequest request = new HardDeleteItemsRequest();
			request.ParentFolder = ToTarget(folderId);
			request.ItemIds = new ItemIdentity[] { ToIdentity(itemId) };
			return FirstItem(Check(Execute<ResponseKindXXVIII>(request)));
		}

		public MsExchangeItemId MoveItem(MsExchangeItemId itemId, MsExchangeFolderId folderId)
		{
			// Same request shape as CopyItem, with the destination in ParentFolder.
			SoftDeleteItemsRequest request = new SoftDeleteItemsRequest();
			request.ParentFolder = ToTarget(folderId);
			request.ItemIds = new ItemIdentity[] { ToIdentity(itemId) };
			return FirstItem(Check(Execute<ResponseKindXXIX>(request)));
		}

		/// <summary>
		/// Applies the metadata's changes (read flag, categories, body, flag, importance).
		/// </summary>
		public MsExchangeItemId UpdateItem(MsExchangeItemId itemId, MsExchangeItemMetadata metadata)
		{
			if (metadata == null)
				throw new ArgumentNullException("metadata");
			GroupingSpec change = new GroupingSpec();
			change.Source = ToIdentity(itemId);
			// Every change produced by the metadata goes into one change set for the item.
			change.Groupings = metadata.ToItemChanges().ToArray();
			UpdateItemRequest request = new UpdateItemRequest();
			request.ItemChanges = new[] { change };
			// AlwaysOverwrite applies the changes whatever change key the item currently has.
			request.ConflictResolution = ConflictResolutionType.AlwaysOverwrite;
			request.MessageDisposition = MessageDispositionType.SaveOnly;
			request.SuppressReadReceipts = true; // writes MessageDisposition
			return FirstItem(Check(Execute<ResponseKindXXXII>(request)));
		}

		/// <summary>
		/// Internet headers that item lists and item infos ask the server for, besides the
		/// item's properties.
		/// </summary>
		public void ProvisionHeaders(string[] headers)
		{
			if (headers == null)
				throw new ArgumentNullException("headers");
			// Replaces rather than appends: an empty array turns the extra headers off, and
			// duplicate names are kept as given.
			provisionedHeaders.Clear();
			provisionedHeaders.AddRange(headers);
		}

		#endregion

		#region Attachments and names

		MsExchangeAttachmentId CreateAttachment(MsExchangeItemId itemId, AttachmentBase attachment)
		{
			// The parent item goes in ItemShape and the single attachment in ItemIds; the new id
			// is the first action's Occurrence.Id.
			GetItemInfoRequest request = new GetItemInfoRequest();
			request.ItemShape = ToIdentity(itemId);
			request.ItemIds = new[] { attachment };
			ActionListRequest answer = (ActionListRequest)Check(Execute<ResponseKindXXXVI>(request))[0];
			return new MsExchangeAttachmentId(answer.Actions[0].Occurrence.Id);
		}

		// A file attachment: the attachment writer keeps the name in AttachmentId and the
		// content type in Name.
		MsExchangeAttachmentId AddFile(MsExchangeItemId itemId, string name, byte[] content, string contentType)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			FileAttachment attachment = new FileAttachment();
			attachment.AttachmentId = name;
			// Without a content type, "application/octet-stream" is used.
			attachment.Name = contentType ?? "application/octet-stream";
			attachment.Content = content;
			return CreateAttachment(itemId, attachment);
		}

		// An item attachment holding a message, given as its MIME data.
		MsExchangeAttachmentId AddMessage(MsExchangeItemId itemId, string name, byte[] mime)
		{
			ItemAttachment attachment = new ItemAttachment();
			// Unlike AddFile, this does not check the name for null.
			attachment.AttachmentId = name;
			attachment.Item = MimeItem(mime);
			return CreateAttachment(itemId, attachment);
		}

		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, string filePath)
		{
			return AddAttachment(itemId, filePath, (string)null);
		}

		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, string filePath, string contentType)
		{
			// Only the file name part of the path becomes the attachment name; the whole file is
			// read into memory first.
			return AddFile(itemId, Path.GetFileName(filePath), File.ReadAllBytes(filePath), contentType);
		}

		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, string name, Stream input)
		{
			return AddAttachment(itemId, name, input, null);
		}

		/// <summary>
		/// Attaches what remains of the stream, under the given file name.
		/// </summary>
		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, string name, Stream input, string contentType)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			MemoryStream content = new MemoryStream();
			// Copies from the stream's current position to its end; the stream is neither rewound
			// nor closed.
			input.CopyTo(content);
			return AddFile(itemId, name, content.ToArray(), contentType);
		}

		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, MimeMessage message)
		{
			// The message's subject becomes the attachment name, and its serialized MIME data
			// becomes the content.
			return AddMessage(itemId, message.Subject, ToData(message));
		}

		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, MailMessage mail)
		{
			return AddAttachment(itemId, ToMime(mail));
		}

		public MsExchangeAttachmentId AddAttachment(MsExchangeItemId itemId, string name, byte[] mimeContent)
		{
			if (mimeContent == null)
				throw new ArgumentNullException("mimeContent");
			return AddMessage(itemId, name, mimeContent);
		}

		static OccurrenceReference ToIdentity(MsExchangeAttachmentId attachmentId)
		{
			if (attachmentId == null)
				throw new ArgumentNullException("attachmentId");
			OccurrenceReference id = new OccurrenceReference();
			// Only the native id value is sent.
			id.Id = attachmentId.GetNativeValue();
			return id;
		}

		/// <summary>
		/// A file attachment with its content.
		/// </summary>
		public Attachment GetAttachment(MsExchangeAttachmentId attachmentId)
		{
			FindCategoryRequest request = new FindCategoryRequest();
			request.Categories = new[] { ToIdentity(attachmentId) };
			ActionListRequest answer = (ActionListRequest)Check(Execute<ResponseKindXXXIV>(request))[0];
			// Only a file attachment is accepted; an empty answer or an item attachment throws
			// UnexpectedResponse.
			FileAttachment file = answer.Actions == null || answer.Actions.Length == 0 ? null : answer.Actions[0] as FileAttachment;
			if (file == null)
				throw new MsExchangeException("The attachment is not a file attachment.", MsExchangeExceptionStatus.UnexpectedResponse);
			// Name and content type come back from AttachmentId and Name, as in AddFile; missing
			// content becomes an empty array.
			return new Attachment(file.AttachmentId, file.Name, file.Content ?? new byte[0]);
		}

		public void DeleteAttachment(MsExchangeAttachmentId attachmentId)
		{
			GetCategoryRequest request = new GetCategoryRequest();
			// A successful Check is the whole result; nothing is returned.
			request.Categories = new[] { ToIdentity(attachmentId) };
			Check(Execute<ResponseKindXXXV>(request));
		}

		/// <summary>
		/// The mailboxes and contacts whose names or addresses match the name.
		/// </summary>
		public IList<MsExchangeResolvedName> ResolveNames(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			ResolveNamesRequest request = new ResolveNamesRequest();
			// The name is sent as given; the matches from every response are collected in order,
			// and responses without resolutions are skipped.
			request.UnresolvedName = name;
			List<MsExchangeResolvedName> names = new List<MsExchangeResolvedName>();
			foreach (ResponseBase response in Check(Execute<ResponseKindXXIII>(request)))
			{
				CalendarQuery set = ((CalendarQueryRequest)response).Query;
				if (set != null && set.Slots != null)
					foreach (CalendarSlot resolution in set.Slots)
						names.Add(new MsExchangeResolvedName(resolution));
			}
			return names;
		}

		#endregion
	}
}
