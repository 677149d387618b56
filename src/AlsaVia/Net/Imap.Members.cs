using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace AlsaVia.Net
{
	// Members of Imap that neither core file holds (017's Imap.AsyncConnectAndProperties held copies over its own base, left out of it).
	// Login(ImapAuthentication) stands here moved from 004's Imap.LoginFoldersSearch.Decompiled, which is left out (017's Imap.LoginFoldersSearch lacks it).
	public partial class Imap
	{
		[MethodStyle]
		public void Login(ImapAuthentication method) => this.LoginWithMethod(method);

		private void LoginWithMethod(ImapAuthentication method)
		{
			switch (method)
			{
				case ImapAuthentication.OAuth20:
					throw new ImapException(string.Format("You have to specify token for '{0}' authentication method.", (object) method), ImapExceptionStatus.OperationFailure);
				case ImapAuthentication.Auto:
					// Auto without credentials tries GssApi first, then Ntlm, then External, and uses the
					// first one the server advertises.
					if (Array.IndexOf<ImapAuthentication>(this.supportedAuthentications, ImapAuthentication.GssApi, 0, this.supportedAuthentications.Length) >= 0)
					{
						method = ImapAuthentication.GssApi;
						break;
					}
					if (Array.IndexOf<ImapAuthentication>(this.supportedAuthentications, ImapAuthentication.Ntlm, 0, this.supportedAuthentications.Length) >= 0)
					{
						method = ImapAuthentication.Ntlm;
						break;
					}
					if (Array.IndexOf<ImapAuthentication>(this.supportedAuthentications, ImapAuthentication.External, 0, this.supportedAuthentications.Length) < 0)
						throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", ImapExceptionStatus.OperationFailure);
					method = ImapAuthentication.External;
					break;
				case ImapAuthentication.Ntlm:
				case ImapAuthentication.External:
				case ImapAuthentication.GssApi:
					break;
				default:
					throw new ImapException(string.Format("You have to specify username and password for '{0}' authentication method.", (object) method), ImapExceptionStatus.OperationFailure);
			}
			this.LockOperation();
			try
			{
				this.EnsureConnected();
				// Logging in a second time on the same session throws instead of sending anything to the
				// server.
				if (this.isAuthenticated)
					throw new InvalidOperationException("Already authenticated.");
				// An explicit method must appear in the server's advertised list, or the login fails before
				// AUTHENTICATE is sent.
				if (Array.IndexOf<ImapAuthentication>(this.supportedAuthentications, method, 0, this.supportedAuthentications.Length) < 0)
					throw new ImapException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", new object[1]
					{
						(object) method
					}), ImapExceptionStatus.OperationFailure);
				this.Authenticate((string) null, (string) null, method, (GssApiProvider) null);
			}
			catch (Exception ex)
			{
				// Every failure is passed to HandleException and then rethrown unchanged. UnlockOperation in the finally
				// block runs on every path.
				this.HandleException(ex);
				throw;
			}
			finally
			{
				this.UnlockOperation();
			}
		}

		public override bool IsConnected
		{
			get { return this.isConnected; }
		}

		public override bool IsAuthenticated
		{
			get { return this.isAuthenticated; }
		}

		public ImapSettings Settings
		{
			get { return this.settings; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value", "Value cannot be null.");
				this.settings = value;
				// Counted for the Options setter (017's Imap.AsyncConnectAndProperties), which refuses once Settings was assigned.
				this.settings.usageCount++;
			}
		}

		SslSettings IFtpSession.SslSettings
		{
			get { return this.settings; }
		}

		public ImapFolder CurrentFolder
		{
			get { return this.currentFolder; }
		}

		public System.Text.Encoding Encoding
		{
			get { return this.encoding; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				this.encoding = value;
			}
		}

		public int Timeout
		{
			get { return this.timeout; }
			set { this.timeout = value; }
		}

		// GSSAPI and NTLM logins run over Windows SSPI (004's Imap.LoginFoldersSearch.Decompiled holds that exchange,
		// 017's Imap.OtherCore.FetchAndAuthentication another copy); neither is built, so those mechanisms are refused here.
		private ImapResponse AuthenticateWithSspi(ImapAuthentication method, string userName, string password, GssApiProvider provider)
		{
			throw new ImapException("SSPI authentication is not supported on non-Windows systems.", ImapExceptionStatus.OperationFailure);
		}

		// Whether Auto login may fall back to GSSAPI/NTLM for this user; SSPI runs on Windows only
		// (what the original checked of the user name stands nowhere in the tree).
		private static bool CanUseSspi(string userName)
		{
			return OperatingSystem.IsWindows();
		}

		// The tag and command of a command sent by SendCommand, read back by ReadResponse.
		private string pendingTag;

		private string pendingCommand;

		private bool isTlsActive;

		private bool loginDisabled;

		// FETCH controls beside the ImapListFields bits: the header block only, the whole message
		// (at or above 0x10000000, which ImapMessageCollection takes as raw data, not list fields).
		private const int HeaderOnlyFlag = 0x10000000;

		private const int FullMessageFlag = 0x20000000;
	
		// Runs the operation an asynchronous method queued (the ImapCommand values Imap.AsyncGetMessage uses)
		// through the synchronous methods of Imap.StoreAndGetMessage; the others go to InvokeMethod (Imap.AsyncConnectAndProperties).
		private static object ExecuteOperation(object obj, Enum id, object[] args)
		{
			Imap imap = (Imap)obj;
			switch ((ImapCommand)id)
			{
			case ImapCommand.GetMessageStream:
				return imap.GetMessageCore((int)args[0], (Stream)args[1], (long)args[2], (int)args[3]);
			case ImapCommand.GetMessageUidStream:
				return imap.GetMessageCore((string)args[0], (Stream)args[1], (long)args[2], (int)args[3]);
			case ImapCommand.GetMessageRange:
				return imap.GetMessageCore((int)args[0], (string)args[1], (long)args[2], (int)args[3]);
			case ImapCommand.GetMessageUidRange:
				return imap.GetMessageCore((string)args[0], (string)args[1], (long)args[2], (int)args[3]);
			case ImapCommand.GetMessageToFile:
				return imap.GetMessageCore((int)args[0], (string)args[1]);
			case ImapCommand.GetMessageUidToFile:
				return imap.GetMessageCore((string)args[0], (string)args[1]);
			case ImapCommand.GetMimeMessage:
				return imap.GetMimeMessageCore((int)args[0]);
			case ImapCommand.GetMimeMessageUid:
				return imap.GetMimeMessageCore((string)args[0]);
			case ImapCommand.GetMailMessage:
				return imap.GetMailMessageCore((int)args[0]);
			case ImapCommand.GetMailMessageUid:
				return imap.GetMailMessageCore((string)args[0]);
			case ImapCommand.GetMessageHeaders:
				return imap.GetMessageHeadersCore((int)args[0], (Stream)args[1]);
			case ImapCommand.GetMessageHeadersUid:
				return imap.GetMessageHeadersCore((string)args[0], (Stream)args[1]);
			case ImapCommand.GetMessagePart:
				return imap.GetMessagePartCore((ImapMessageSet)args[0], (string)args[1], (Stream)args[2], (bool)args[3]);
			case ImapCommand.GetMessageList:
				return imap.GetMessageListCore((ImapMessageSet)args[0], (ImapListFields)args[1]);
			case ImapCommand.GetMessageInfo:
				return imap.GetMessageInfoCore((int)args[0], (ImapListFields)args[1]);
			case ImapCommand.GetMessageInfoUid:
				return imap.GetMessageInfoCore((string)args[0], (ImapListFields)args[1]);
			default:
				return InvokeMethod(obj, id, args);
			}
		}

		// Starts an operation and hands its result to a task (AsyncCompletion in Imap.AsyncGetMessage ends it).
		private static Task<T> StartTask<T>(Imap imap, ImapCommand command, object state, object[] args)
		{
			AsyncCompletion<T, object> completion = new AsyncCompletion<T, object>();
			completion.Completion = new TaskCompletionSource<T>(state);
			completion.Owner = imap;
			completion.Command = command;
			BeginOperation(true, imap, command, new AsyncCallback(completion.OnAsyncComplete), state, args);
			return completion.Completion.Task;
		}
	}
}
