using System;
using System.IO;
using System.Threading.Tasks;

namespace AlsaVia.Net
{
	// Members of Imap that neither core file holds (017's Imap.6 held copies over its own base, left out of it).
	public partial class Imap
	{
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
				// Counted for the Options setter (017's Imap.6), which refuses once Settings was assigned.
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

		// GSSAPI and NTLM logins run over Windows SSPI (004's Imap.4 holds that exchange, 017's
		// Imap.3 another copy); neither is built, so those mechanisms are refused here.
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
	
		// Runs the operation an asynchronous method queued (the ImapCommand values Imap.5 uses) through
		// the synchronous methods of 017's Imap.5; the others go to 017's Imap.6 InvokeMethod.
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

		// Starts an operation and hands its result to a task (AsyncCompletion in Imap.5 ends it).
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
