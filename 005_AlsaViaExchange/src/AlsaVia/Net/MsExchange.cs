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

namespace AlsaVia.Net
{
	/// <summary>
	/// Exchange Web Services client: posts SOAP requests to https://server/EWS/Exchange.asmx (http
	/// without TLS) and reads the answers. Each operation has a blocking form and a Begin/End pair.
	/// </summary>
	public partial class MsExchange : IDisposable
	{
		const string ServicePath = "/EWS/Exchange.asmx";

		HttpClient client;
		Uri serviceUri;
		string userName;
		string password;
		MsExchangeAuthentication authentication;
		MsExchangeServerInfo serverInfo;
		bool loggedIn;
		readonly MsExchangeSettings settings = new MsExchangeSettings();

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
			get { return serviceUri != null; }
		}

		public bool IsAuthenticated
		{
			get { return loggedIn; }
		}

		public void Dispose()
		{
			Disconnect();
		}

		#region Connection

		public void Connect(string serverName)
		{
			Connect(serverName, SslMode.Implicit);
		}

		public void Connect(string serverName, SslMode mode)
		{
			Connect(serverName, mode == SslMode.None ? 80 : 443, mode);
		}

		public void Connect(string serverName, int serverPort, SslMode mode)
		{
			if (!LicenseHelper.TrySetLicenseKey())
				throw new LicensingException("The licence key could not be set.");
			ConnectCore(serverName, serverPort, mode);
		}

		// What Connect does once the licence check has passed.
		internal void ConnectCore(string serverName, int serverPort, SslMode mode)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName");
			if (serverPort < 1 || serverPort > 65535)
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Argument is out of range of valid values.");
			if (mode == SslMode.Explicit)
				throw new NotSupportedException("Exchange Web Services use implicit TLS (HTTPS) or none.");
			if (IsConnected)
				throw new InvalidOperationException("The client is already connected.");
			serviceUri = new UriBuilder(mode == SslMode.None ? "http" : "https", serverName, serverPort, ServicePath).Uri;
		}

		public void Disconnect()
		{
			if (client != null)
				client.Dispose();
			client = null;
			serviceUri = null;
			loggedIn = false;
		}

		public void Login(MsExchangeAuthentication method)
		{
			Login(null, null, method);
		}

		public void Login(string userName, string password)
		{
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
			HttpClientHandler handler = new HttpClientHandler();
			if (method != MsExchangeAuthentication.Basic && (userName != null || method != MsExchangeAuthentication.Auto))
			{
				NetworkCredential credential = userName == null ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(userName, password);
				if (method == MsExchangeAuthentication.Auto)
				{
					handler.Credentials = credential;
				}
				else
				{
					CredentialCache cache = new CredentialCache();
					cache.Add(serviceUri, method == MsExchangeAuthentication.Ntlm ? "NTLM" : method == MsExchangeAuthentication.Kerberos ? "Kerberos" : "Negotiate", credential);
					handler.Credentials = cache;
				}
			}
			if (settings.SslAcceptAllCertificates)
				handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
			if (client != null)
				client.Dispose();
			client = new HttpClient(handler);
			// Basic credentials go with the first request (Auto sends them too when a user is given,
			// as most servers offer Basic over TLS).
			if (userName != null && (method == MsExchangeAuthentication.Basic || method == MsExchangeAuthentication.Auto))
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
					Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
			loggedIn = false;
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
			if (client == null)
				throw new InvalidOperationException(IsConnected ? "The client is not logged in." : "The client is not connected.");
			SerializedVersionedElement version = new SerializedVersionedElement();
			if (serverInfo != null)
				version.Version = serverInfo.ToExchangeVersionType();
			StringBuilder envelope = new StringBuilder();
			new SoapEnvelopeWriter().WriteEnvelopeToString(envelope, request, version);
			HttpResponseMessage response;
			try
			{
				using (StringContent content = new StringContent(envelope.ToString(), Encoding.UTF8, "text/xml"))
					response = client.PostAsync(serviceUri, content).GetAwaiter().GetResult();
			}
			catch (HttpRequestException e)
			{
				throw new MsExchangeException(e.Message, e, MsExchangeExceptionStatus.ConnectFailure);
			}
			using (response)
			{
				if (response.StatusCode == HttpStatusCode.Unauthorized)
					throw new MsExchangeException("The server refused the credentials.", MsExchangeExceptionStatus.LoginRequired, "401");
				byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (response.StatusCode == HttpStatusCode.InternalServerError)
				{
					string fault;
					try { fault = new EnvelopeReader().ReadFaultString(new MemoryStream(data)); }
					catch (System.Xml.XmlException) { fault = ""; }
					throw new MsExchangeException(fault.Length > 0 ? fault : "The server failed to process the request.", MsExchangeExceptionStatus.ProtocolError, "500");
				}
				if (!response.IsSuccessStatusCode)
					throw new MsExchangeException(string.Format("The server answered {0} {1}.", (int)response.StatusCode, response.ReasonPhrase),
						MsExchangeExceptionStatus.ProtocolError, ((int)response.StatusCode).ToString());
				SerializedOptions header;
				T body;
				try
				{
					body = new EnvelopeReader().ReadFromStream<T>(new MemoryStream(data), out header);
				}
				catch (System.Xml.XmlException e)
				{
					throw new MsExchangeException("The server's answer could not be read: " + e.Message, e, MsExchangeExceptionStatus.ParsingError);
				}
				if (header != null && header.IsWidthSet)
					serverInfo = new MsExchangeServerInfo(new Version(header.Width, header.Height, header.Depth, header.Count));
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
			ResponseBase[] responses = container.Choices == null || container.Choices.Responses == null ? new ResponseBase[0] : container.Choices.Responses;
			foreach (ResponseBase response in responses)
			{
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
			AliasEntry id = new AliasEntry();
			id.Alias = folderId.GetNativeValue();
			id.Domain = folderId.GetNativeChangeKey();
			return id;
		}

		internal static AddressList2 ToTarget(MsExchangeFolderId folderId)
		{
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
			return new MsExchangeFolderId(id.Alias, id.Domain);
		}

		internal static MsExchangeItemId ToItemId(EmailAddress id)
		{
			return new MsExchangeItemId(id.Name, id.Address);
		}

		#endregion

		#region Folders

		List<FolderPermissionBase> GetFolders(MsExchangeFolderId[] folderIds)
		{
			FindFolderPathRequest request = new FindFolderPathRequest();
			request.Paging = new ShapeBundle();
			request.Paging.ShapeName = DefaultShapeNamesType.AllProperties;
			request.FolderShape = Array.ConvertAll(folderIds, ToIdentity);
			List<FolderPermissionBase> folders = new List<FolderPermissionBase>();
			foreach (ResponseBase response in Check(Execute<ResponseKindXLIV>(request)))
				folders.AddRange(((TargetListRequest)response).Targets ?? new FolderPermissionBase[0]);
			return folders;
		}

		public MsExchangeFolderInfo GetFolderInfo(MsExchangeFolderId folderId)
		{
			return new MsExchangeFolderInfo(null, GetFolders(new[] { folderId })[0]);
		}

		public MsExchangeFolderId GetFolderId(MsExchangeSpecialFolder folder)
		{
			return GetFolderInfo(new MsExchangeFolderId(folder)).Id;
		}

		public MsExchangeFolderId GetFolderId(MsExchangeFolderId folderId)
		{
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
			request.Traversal = ExchangeEnumMapper.ToFolderQueryTraversalType(traversingMode);
			request.Paging = new ShapeBundle();
			request.Paging.ShapeName = DefaultShapeNamesType.AllProperties;
			request.FolderShape = new[] { ToIdentity(folderId) };
			List<MsExchangeFolderInfo> list = new List<MsExchangeFolderInfo>();
			foreach (ResponseBase response in Check(Execute<ResponseKindXLVIII>(request)))
			{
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
			SearchFolderBase folder = new SearchFolderBase();
			folder.Id = folderName;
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
			return FirstFolder(Check(Execute<ResponseKindXLIII>(request)));
		}

		public MsExchangeFolderId MoveFolder(MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId)
		{
			EmptyFolderAsyncRequest request = new EmptyFolderAsyncRequest();
			request.FolderId = ToTarget(targetFolderId);
			request.Items = new[] { ToIdentity(folderId) };
			return FirstFolder(Check(Execute<ResponseKindXLII>(request)));
		}

		public MsExchangeFolderId CopyFolder(MsExchangeFolderId folderId, MsExchangeFolderId targetFolderId)
		{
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
			request.RecursiveDelete = deleteSubfolders == MsExchangeDeleteScope.ItemsAndSubfolders;
			Check(Execute<ResponseKindXLVI>(request));
		}

		#endregion
	}
}
