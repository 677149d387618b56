// Stand-in for an Exchange server's Exchange Web Services endpoint (/EWS/Exchange.asmx), which
// cannot be had here: a small HTTP server on 127.0.0.1 that checks basic credentials, keeps one
// mailbox's folders, items and attachments in memory and answers the SOAP operations MsExchange
// sends (GetFolder, FindFolder, CreateFolder, UpdateFolder, MoveFolder, DeleteFolder, EmptyFolder,
// FindItem, GetItem, CreateItem, SendItem, CopyItem, MoveItem, DeleteItem, UpdateItem,
// CreateAttachment, GetAttachment, DeleteAttachment, ResolveNames), each answer computed from
// the request and that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace AlsaVia.Stubs
{
	internal sealed class EwsServer : IDisposable
	{
		static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
		static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";

		sealed class Folder { public string Id, Key, Parent, Name, Class = "IPF.Note", Distinguished; }
		sealed class Attachment { public string Id, Name, ContentType; public byte[] Content; }
		sealed class Item
		{
			public string Id, Key, Parent; public byte[] Mime; public bool IsRead; public DateTime Received;
			public List<Attachment> Attachments = new List<Attachment>();
		}

		HttpListener listener = new HttpListener();
		readonly string user, password;
		readonly object sync = new object();
		readonly Dictionary<string, Folder> folders = new Dictionary<string, Folder>();
		readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
		readonly Dictionary<string, string> names;
		int counter;

		public int Port { get; }
		public List<string> Operations { get; } = new List<string>();
		public List<XElement> Requests { get; } = new List<XElement>();
		/// <summary>Messages sent with SendItem/CreateItem SendAndSaveCopy, as MIME.</summary>
		public List<byte[]> Outbox { get; } = new List<byte[]>();

		/// <param name="people">Display name to address, for ResolveNames.</param>
		public EwsServer(string user, string password, Dictionary<string, string> people)
		{
			this.user = user;
			this.password = password;
			this.names = people;
			string root = AddFolder(null, "Top of Information Store", "msgfolderroot").Id;
			foreach (string d in new[] { "inbox", "drafts", "sentitems", "deleteditems", "junkemail", "outbox" })
				AddFolder(root, char.ToUpper(d[0]) + d.Substring(1), d);
			AddFolder(root, "Calendar", "calendar").Class = "IPF.Appointment";
			AddFolder(root, "Contacts", "contacts").Class = "IPF.Contact";
			AddFolder(root, "Tasks", "tasks").Class = "IPF.Task";
			for (;;)
			{
				int port = FreePort();
				try
				{
					listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
					listener.Start();
					Port = port;
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					listener = new HttpListener();
				}
			}
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose() { listener.Close(); }

		static int FreePort()
		{
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		string NewId() { return Convert.ToBase64String(Guid.NewGuid().ToByteArray()); }
		string NewKey() { return Convert.ToBase64String(BitConverter.GetBytes(Interlocked.Increment(ref counter))); }

		Folder AddFolder(string parent, string name, string distinguished)
		{
			Folder f = new Folder { Id = NewId(), Key = NewKey(), Parent = parent, Name = name, Distinguished = distinguished };
			folders[f.Id] = f;
			return f;
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string auth = context.Request.Headers["Authorization"];
				string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
				if (auth != expected)
				{
					response.StatusCode = 401;
					response.AddHeader("WWW-Authenticate", "Basic realm=\"EWS\"");
					response.Close();
					return;
				}
				if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.Equals("/EWS/Exchange.asmx", StringComparison.OrdinalIgnoreCase))
				{
					response.StatusCode = 404;
					response.Close();
					return;
				}
				XDocument request = XDocument.Load(context.Request.InputStream);
				XElement body = request.Root.Element(S + "Body").Elements().First();
				XElement answer;
				lock (sync)
				{
					Operations.Add(body.Name.LocalName);
					Requests.Add(body);
					answer = Operate(body);
				}
				XDocument doc = new XDocument(new XElement(S + "Envelope",
					new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "m", M), new XAttribute(XNamespace.Xmlns + "t", T),
					new XElement(S + "Header", new XElement(T + "ServerVersionInfo", new XAttribute("MajorVersion", 15),
						new XAttribute("MinorVersion", 1), new XAttribute("MajorBuildNumber", 2507), new XAttribute("MinorBuildNumber", 6),
						new XAttribute("Version", "V2017_07_11"))),
					new XElement(S + "Body", answer)));
				byte[] data = Encoding.UTF8.GetBytes(doc.ToString(SaveOptions.DisableFormatting));
				response.ContentType = "text/xml; charset=utf-8";
				response.ContentLength64 = data.Length;
				response.OutputStream.Write(data, 0, data.Length);
				response.Close();
			}
			catch (Exception e)
			{
				byte[] data = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"" + S + "\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>"
					+ System.Security.SecurityElement.Escape(e.Message) + "</faultstring></s:Fault></s:Body></s:Envelope>");
				try
				{
					response.StatusCode = 500;
					response.ContentType = "text/xml; charset=utf-8";
					response.OutputStream.Write(data, 0, data.Length);
					response.Close();
				}
				catch (Exception) { } // the listener was stopped or the client went away: nobody to answer
			}
		}

		// One response message per request entry: kind is the operation name.
		XElement Operate(XElement body)
		{
			string op = body.Name.LocalName;
			List<XElement> messages = new List<XElement>();
			Func<string, XElement[], XElement> ok = (kind, content) => Message(kind, "NoError", content);
			switch (op)
			{
				case "GetFolder":
					foreach (XElement id in body.Element(M + "FolderIds").Elements())
					{
						Folder f = FindFolder(id);
						messages.Add(f == null ? Message(op, "ErrorFolderNotFound") : ok(op, new[] { new XElement(M + "Folders", FolderXml(f)) }));
					}
					break;
				case "FindFolder":
					{
						bool deep = (string)body.Attribute("Traversal") == "Deep";
						foreach (XElement id in body.Element(M + "ParentFolderIds").Elements())
						{
							Folder parent = FindFolder(id);
							if (parent == null) { messages.Add(Message(op, "ErrorFolderNotFound")); continue; }
							List<Folder> found = Children(parent.Id, deep).ToList();
							messages.Add(ok(op, new[] { new XElement(M + "RootFolder", new XAttribute("TotalItemsInView", found.Count),
								new XAttribute("IncludesLastItemInRange", true), new XElement(T + "Folders", found.Select(FolderXml))) }));
						}
						break;
					}
				case "CreateFolder":
					{
						Folder parent = FindFolder(body.Element(M + "ParentFolderId").Elements().First());
						foreach (XElement nf in body.Element(M + "Folders").Elements())
						{
							string name = (string)nf.Element(T + "DisplayName");
							if (parent == null) messages.Add(Message(op, "ErrorParentFolderNotFound"));
							else if (folders.Values.Any(x => x.Parent == parent.Id && x.Name == name)) messages.Add(Message(op, "ErrorFolderExists"));
							else
							{
								Folder f = AddFolder(parent.Id, name, null);
								f.Class = (string)nf.Element(T + "FolderClass") ?? f.Class;
								messages.Add(ok(op, new[] { new XElement(M + "Folders", new XElement(T + "Folder", IdXml("FolderId", f.Id, f.Key))) }));
							}
						}
						break;
					}
				case "UpdateFolder":
					foreach (XElement change in body.Element(M + "FolderChanges").Elements())
					{
						Folder f = FindFolder(change.Elements().First());
						if (f == null) { messages.Add(Message(op, "ErrorFolderNotFound")); continue; }
						foreach (XElement set in change.Descendants(T + "SetFolderField"))
						{
							string name = (string)set.Descendants(T + "DisplayName").FirstOrDefault();
							if (name != null) f.Name = name;
						}
						f.Key = NewKey();
						messages.Add(ok(op, new[] { new XElement(M + "Folders", new XElement(T + "Folder", IdXml("FolderId", f.Id, f.Key))) }));
					}
					break;
				case "MoveFolder":
				case "CopyFolder":
					{
						Folder target = FindFolder(body.Element(M + "ToFolderId").Elements().First());
						foreach (XElement id in body.Element(M + "FolderIds").Elements())
						{
							Folder f = FindFolder(id);
							if (f == null || target == null) { messages.Add(Message(op, "ErrorFolderNotFound")); continue; }
							if (op == "CopyFolder") f = CopyTree(f, target.Id);
							else { f.Parent = target.Id; f.Key = NewKey(); }
							messages.Add(ok(op, new[] { new XElement(M + "Folders", new XElement(T + "Folder", IdXml("FolderId", f.Id, f.Key))) }));
						}
						break;
					}
				case "DeleteFolder":
				case "EmptyFolder":
					foreach (XElement id in body.Element(M + "FolderIds").Elements())
					{
						Folder f = FindFolder(id);
						if (f == null) { messages.Add(Message(op, "ErrorFolderNotFound")); continue; }
						if (op == "DeleteFolder" && f.Distinguished != null) { messages.Add(Message(op, "ErrorDeleteDistinguishedFolder")); continue; }
						bool subfolders = (string)body.Attribute("DeleteSubFolders") == "true";
						foreach (Item i in items.Values.Where(i => i.Parent == f.Id).ToList()) items.Remove(i.Id);
						if (op == "DeleteFolder" || subfolders)
							foreach (Folder c in Children(f.Id, true).ToList()) { folders.Remove(c.Id); foreach (Item i in items.Values.Where(i => i.Parent == c.Id).ToList()) items.Remove(i.Id); }
						if (op == "DeleteFolder") folders.Remove(f.Id);
						messages.Add(ok(op, new XElement[0]));
					}
					break;
				case "FindItem":
					{
						XElement view = body.Element(M + "IndexedPageItemView");
						int offset = view == null ? 0 : (int)view.Attribute("Offset");
						int max = view == null || view.Attribute("MaxEntriesReturned") == null ? int.MaxValue : (int)view.Attribute("MaxEntriesReturned");
						XElement restriction = body.Element(M + "Restriction");
						foreach (XElement id in body.Element(M + "ParentFolderIds").Elements())
						{
							Folder f = FindFolder(id);
							if (f == null) { messages.Add(Message(op, "ErrorFolderNotFound")); continue; }
							List<Item> all = items.Values.Where(i => i.Parent == f.Id && (restriction == null || Matches(i, restriction.Elements().First())))
								.OrderByDescending(i => i.Received).ToList();
							List<Item> page = all.Skip(offset).Take(max).ToList();
							messages.Add(ok(op, new[] { new XElement(M + "RootFolder", new XAttribute("IndexedPagingOffset", offset + page.Count),
								new XAttribute("TotalItemsInView", all.Count), new XAttribute("IncludesLastItemInRange", offset + page.Count >= all.Count),
								new XElement(T + "Items", page.Select(i => ItemXml(i, false)))) }));
						}
						break;
					}
				case "GetItem":
					{
						bool mime = (string)body.Element(M + "ItemShape")?.Element(T + "IncludeMimeContent") == "true";
						foreach (XElement id in body.Element(M + "ItemIds").Elements())
						{
							Item i = FindItem(id);
							messages.Add(i == null ? Message(op, "ErrorItemNotFound") : ok(op, new[] { new XElement(M + "Items", ItemXml(i, mime)) }));
						}
						break;
					}
				case "CreateItem":
					{
						string disposition = (string)body.Attribute("MessageDisposition") ?? "SaveOnly";
						XElement saved = body.Element(M + "SavedItemFolderId");
						Folder target = saved == null ? FindByName(disposition == "SaveOnly" ? "drafts" : "sentitems") : FindFolder(saved.Elements().First());
						foreach (XElement m in body.Element(M + "Items").Elements())
						{
							byte[] mime = Convert.FromBase64String((string)m.Element(T + "MimeContent") ?? "");
							if (disposition != "SaveOnly") Outbox.Add(mime);
							if (target == null) { messages.Add(Message(op, "ErrorFolderNotFound")); continue; }
							if (disposition == "SendOnly") { messages.Add(ok(op, new[] { new XElement(M + "Items") })); continue; }
							Item i = new Item { Id = NewId(), Key = NewKey(), Parent = target.Id, Mime = mime, Received = DateTime.UtcNow.AddTicks(items.Count),
								IsRead = (string)m.Element(T + "IsRead") == "true" };
							items[i.Id] = i;
							messages.Add(ok(op, new[] { new XElement(M + "Items", new XElement(T + "Message", IdXml("ItemId", i.Id, i.Key))) }));
						}
						break;
					}
				case "SendItem":
					{
						bool save = (string)body.Attribute("SaveItemToFolder") == "true";
						XElement saved = body.Element(M + "SavedItemFolderId");
						Folder target = saved == null ? FindByName("sentitems") : FindFolder(saved.Elements().First());
						foreach (XElement id in body.Element(M + "ItemIds").Elements())
						{
							Item i = FindItem(id);
							if (i == null) { messages.Add(Message(op, "ErrorItemNotFound")); continue; }
							Outbox.Add(i.Mime);
							if (save && target != null) { i.Parent = target.Id; i.Key = NewKey(); } else items.Remove(i.Id);
							messages.Add(ok(op, new XElement[0]));
						}
						break;
					}
				case "CopyItem":
				case "MoveItem":
					{
						Folder target = FindFolder(body.Element(M + "ToFolderId").Elements().First());
						foreach (XElement id in body.Element(M + "ItemIds").Elements())
						{
							Item i = FindItem(id);
							if (i == null || target == null) { messages.Add(Message(op, i == null ? "ErrorItemNotFound" : "ErrorToFolderNotFound")); continue; }
							if (op == "CopyItem")
							{
								Item c = new Item { Id = NewId(), Key = NewKey(), Parent = target.Id, Mime = i.Mime, IsRead = i.IsRead, Received = i.Received };
								c.Attachments.AddRange(i.Attachments.Select(a => new Attachment { Id = NewId(), Name = a.Name, ContentType = a.ContentType, Content = a.Content }));
								items[c.Id] = c;
								i = c;
							}
							else { i.Parent = target.Id; i.Key = NewKey(); }
							messages.Add(ok(op, new[] { new XElement(M + "Items", new XElement(T + "Message", IdXml("ItemId", i.Id, i.Key))) }));
						}
						break;
					}
				case "DeleteItem":
					{
						bool toDeleted = (string)body.Attribute("DeleteType") == "MoveToDeletedItems";
						foreach (XElement id in body.Element(M + "ItemIds").Elements())
						{
							Item i = FindItem(id);
							if (i == null) { messages.Add(Message(op, "ErrorItemNotFound")); continue; }
							if (toDeleted) { i.Parent = FindByName("deleteditems").Id; i.Key = NewKey(); } else items.Remove(i.Id);
							messages.Add(ok(op, new XElement[0]));
						}
						break;
					}
				case "UpdateItem":
					foreach (XElement change in body.Element(M + "ItemChanges").Elements())
					{
						Item i = FindItem(change.Elements().First());
						if (i == null) { messages.Add(Message(op, "ErrorItemNotFound")); continue; }
						foreach (XElement set in change.Descendants(T + "SetItemField"))
						{
							string read = (string)set.Descendants(T + "IsRead").FirstOrDefault();
							if (read != null) i.IsRead = read == "true";
						}
						i.Key = NewKey();
						messages.Add(ok(op, new[] { new XElement(M + "Items", new XElement(T + "Message", IdXml("ItemId", i.Id, i.Key))) }));
					}
					break;
				case "CreateAttachment":
					{
						Item i = FindItem(body.Element(M + "ParentItemId"));
						foreach (XElement a in body.Element(M + "Attachments").Elements())
						{
							if (i == null) { messages.Add(Message(op, "ErrorItemNotFound")); continue; }
							Attachment at = new Attachment { Id = NewId(), Name = (string)a.Element(T + "Name"), ContentType = (string)a.Element(T + "ContentType"),
								Content = Convert.FromBase64String((string)a.Element(T + "Content") ?? "") };
							i.Attachments.Add(at);
							i.Key = NewKey();
							messages.Add(ok(op, new[] { new XElement(M + "Attachments", new XElement(T + "FileAttachment",
								new XElement(T + "AttachmentId", new XAttribute("Id", at.Id), new XAttribute("RootItemId", i.Id), new XAttribute("RootItemChangeKey", i.Key)))) }));
						}
						break;
					}
				case "GetAttachment":
				case "DeleteAttachment":
					foreach (XElement id in body.Element(M + "AttachmentIds").Elements())
					{
						string aid = (string)id.Attribute("Id");
						Item i = items.Values.FirstOrDefault(x => x.Attachments.Any(a => a.Id == aid));
						Attachment at = i?.Attachments.First(a => a.Id == aid);
						if (at == null) { messages.Add(Message(op, "ErrorInvalidAttachmentId")); continue; }
						if (op == "DeleteAttachment")
						{
							i.Attachments.Remove(at);
							i.Key = NewKey();
							messages.Add(ok(op, new[] { new XElement(M + "RootItemId", new XAttribute("RootItemId", i.Id), new XAttribute("RootItemChangeKey", i.Key)) }));
						}
						else
							messages.Add(ok(op, new[] { new XElement(M + "Attachments", new XElement(T + "FileAttachment",
								new XElement(T + "AttachmentId", new XAttribute("Id", at.Id)), new XElement(T + "Name", at.Name),
								new XElement(T + "ContentType", at.ContentType), new XElement(T + "Size", at.Content.Length),
								new XElement(T + "Content", Convert.ToBase64String(at.Content)))) }));
					}
					break;
				case "ResolveNames":
					{
						string wanted = (string)body.Element(M + "UnresolvedEntry");
						List<KeyValuePair<string, string>> found = names.Where(p => p.Key.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0
							|| p.Value.StartsWith(wanted, StringComparison.OrdinalIgnoreCase)).ToList();
						messages.Add(found.Count == 0 ? Message(op, "ErrorNameResolutionNoResults") : Message(op, found.Count > 1 ? "ErrorNameResolutionMultipleResults" : "NoError",
							new XElement(M + "ResolutionSet", new XAttribute("TotalItemsInView", found.Count), new XAttribute("IncludesLastItemInRange", true),
								found.Select(p => new XElement(T + "Resolution", new XElement(T + "Mailbox", new XElement(T + "Name", p.Key),
									new XElement(T + "EmailAddress", p.Value), new XElement(T + "RoutingType", "SMTP"), new XElement(T + "MailboxType", "Mailbox")))))));
						break;
					}
				default:
					throw new InvalidOperationException("The request is not supported: " + op);
			}
			return new XElement(M + (op + "Response"), new XElement(M + "ResponseMessages", messages));
		}

		static XElement Message(string op, string code, params XElement[] content)
		{
			string cls = code == "NoError" ? "Success" : code == "ErrorNameResolutionMultipleResults" ? "Warning" : "Error";
			XElement m = new XElement(M + (op + "ResponseMessage"), new XAttribute("ResponseClass", cls));
			if (code != "NoError") m.Add(new XElement(M + "MessageText", code));
			m.Add(new XElement(M + "ResponseCode", code));
			m.Add(content);
			return m;
		}

		static XElement IdXml(string name, string id, string key) { return new XElement(T + name, new XAttribute("Id", id), new XAttribute("ChangeKey", key)); }

		Folder FindByName(string distinguished) { return folders.Values.FirstOrDefault(f => f.Distinguished == distinguished); }

		Folder FindFolder(XElement id)
		{
			if (id.Name.LocalName == "DistinguishedFolderId") return FindByName((string)id.Attribute("Id"));
			folders.TryGetValue((string)id.Attribute("Id") ?? "", out Folder f);
			return f;
		}

		Item FindItem(XElement id)
		{
			items.TryGetValue((string)id.Attribute("Id") ?? "", out Item i);
			return i;
		}

		IEnumerable<Folder> Children(string parent, bool deep)
		{
			foreach (Folder f in folders.Values.Where(x => x.Parent == parent).ToList())
			{
				yield return f;
				if (deep) foreach (Folder c in Children(f.Id, true)) yield return c;
			}
		}

		Folder CopyTree(Folder f, string parent)
		{
			Folder c = AddFolder(parent, f.Name, null);
			c.Class = f.Class;
			foreach (Item i in items.Values.Where(x => x.Parent == f.Id).ToList())
			{
				Item n = new Item { Id = NewId(), Key = NewKey(), Parent = c.Id, Mime = i.Mime, IsRead = i.IsRead, Received = i.Received };
				items[n.Id] = n;
			}
			foreach (Folder sub in folders.Values.Where(x => x.Parent == f.Id).ToList()) CopyTree(sub, c.Id);
			return c;
		}

		XElement FolderXml(Folder f)
		{
			return new XElement(T + "Folder", IdXml("FolderId", f.Id, f.Key), f.Parent == null ? null : IdXml("ParentFolderId", f.Parent, folders[f.Parent].Key),
				new XElement(T + "FolderClass", f.Class), new XElement(T + "DisplayName", f.Name),
				new XElement(T + "TotalCount", items.Values.Count(i => i.Parent == f.Id)),
				new XElement(T + "ChildFolderCount", folders.Values.Count(x => x.Parent == f.Id)),
				new XElement(T + "UnreadCount", items.Values.Count(i => i.Parent == f.Id && !i.IsRead)));
		}

		XElement ItemXml(Item i, bool withMime)
		{
			MimeKit.MimeMessage m = MimeKit.MimeMessage.Load(new MemoryStream(i.Mime));
			return new XElement(T + "Message",
				withMime ? new XElement(T + "MimeContent", new XAttribute("CharacterSet", "UTF-8"), Convert.ToBase64String(i.Mime)) : null,
				IdXml("ItemId", i.Id, i.Key), IdXml("ParentFolderId", i.Parent, folders[i.Parent].Key),
				new XElement(T + "ItemClass", "IPM.Note"), new XElement(T + "Subject", m.Subject ?? ""),
				new XElement(T + "DateTimeReceived", XmlDate(i.Received)), new XElement(T + "Size", i.Mime.Length),
				new XElement(T + "DateTimeSent", XmlDate(m.Date.UtcDateTime)), new XElement(T + "DateTimeCreated", XmlDate(i.Received)),
				new XElement(T + "HasAttachments", i.Attachments.Count > 0),
				i.Attachments.Count == 0 ? null : new XElement(T + "Attachments", i.Attachments.Select(a => new XElement(T + "FileAttachment",
					new XElement(T + "AttachmentId", new XAttribute("Id", a.Id)), new XElement(T + "Name", a.Name),
					new XElement(T + "ContentType", a.ContentType), new XElement(T + "Size", a.Content.Length)))),
				m.From.Mailboxes.Select(a => new XElement(T + "From", MailboxXml(a))).FirstOrDefault(),
				new XElement(T + "IsRead", i.IsRead));
		}

		static XElement MailboxXml(MimeKit.MailboxAddress a)
		{
			return new XElement(T + "Mailbox", new XElement(T + "Name", a.Name ?? ""), new XElement(T + "EmailAddress", a.Address), new XElement(T + "RoutingType", "SMTP"));
		}

		static string XmlDate(DateTime d) { return d.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"); }

		// Restrictions: Contains, IsEqualTo on item:Subject / message:IsRead, And, Or, Not.
		bool Matches(Item i, XElement r)
		{
			switch (r.Name.LocalName)
			{
				case "And": return r.Elements().All(x => Matches(i, x));
				case "Or": return r.Elements().Any(x => Matches(i, x));
				case "Not": return !Matches(i, r.Elements().First());
				case "Contains":
				case "IsEqualTo":
				case "IsNotEqualTo":
					{
						string field = (string)r.Element(T + "FieldURI")?.Attribute("FieldURI");
						string value = (string)r.Descendants(T + "Constant").First().Attribute("Value");
						MimeKit.MimeMessage m = MimeKit.MimeMessage.Load(new MemoryStream(i.Mime));
						string actual = field == "item:Subject" || field == "message:ConversationTopic" ? m.Subject ?? ""
							: field == "message:IsRead" ? (i.IsRead ? "true" : "false")
							: field == "item:Body" ? m.TextBody ?? ""
							: field == "message:From" || field == "message:Sender" ? m.From.ToString()
							: throw new InvalidOperationException("The restriction field is not supported: " + field);
						bool ignoreCase = ((string)r.Attribute("ContainmentComparison") ?? "").StartsWith("IgnoreCase");
						StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
						if (r.Name.LocalName == "Contains") return actual.IndexOf(value, cmp) >= 0;
						return string.Equals(actual, value, StringComparison.OrdinalIgnoreCase) == (r.Name.LocalName == "IsEqualTo");
					}
				default:
					throw new InvalidOperationException("The restriction is not supported: " + r.Name.LocalName);
			}
		}
	}
}
