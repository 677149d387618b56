/*
 * Holds the client's shared state and constants, plus the TLS debug event and level. Whenever the
 * event or the level changes, both are pushed to the current channel. The other parts of the class
 * read and reset these fields, mostly under syncRoot.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Collections;

namespace AlsaVia.Net
{
	public partial class Imap : ClientConnector, ___ddAXC, IDisposable
	{
		#region Events

		public event TlsDebugEventHandler TlsDebug
		{
			add
			{
				// Locks on this rather than syncRoot. After each change, the channel, if any,
				// receives the current level and the combined handler through ___ddZZC.
				lock (this)
				{
					tlsDebug += value;
				
					if (channel != null)
						channel.___ddZZC(tlsDebugLevel, tlsDebug);
				}
			}
			remove
			{
				lock (this)
				{
					tlsDebug -= value;
				
					if (channel != null)
						channel.___ddZZC(tlsDebugLevel, tlsDebug);
				}
			}
		}

		protected virtual void OnTlsDebug(TlsDebugEventArgs e)
		{
			// Copying to a local stops a concurrent remove from nulling the delegate between the
			// check and the call.
			TlsDebugEventHandler h = tlsDebug;
			if (h != null)
				h(this, e);
		}

		public TlsDebugLevel TlsDebugLevel
		{
			get { return tlsDebugLevel; }
			set
			{
				lock (this)
				{
					tlsDebugLevel = value;
				
					if (channel != null)
						channel.___ddZZC(value, tlsDebug);
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Standard IMAP ports: 143 for plain connections and 993 for implicit TLS.
		/// </summary>
		public const int DefaultPort = 143;
		public const int DefaultImplicitSslPort = 993;

		internal const string ObjectName = "Imap";

		const int InternalFlag1 = 0x10000000;
		const int InternalFlag2 = 0x20000000;

		const string AtomSpecials = "(){%*\"\\]";
		const string TagPrefix = "R";

		object syncRoot = new object();

		/// <summary>
		/// Both values are in milliseconds and are compared against Environment.TickCount
		/// differences in CheckTimeout, and a value of zero or less disables its check.
		/// </summary>
		int timeout = 60000;
		int abortTimeout = 3000;

		Encoding encoding;

		ImapSettings settings;

		ISocketFactory socketFactory;

		___ddO1D channel;

		ImapState state = ImapState.Disconnected;
		ImapTransferState transferState = ImapTransferState.None;

		___ddGVC asyncResult;
		___ddM9B dispatcher;

		bool locked;
		bool aborting;
		int lastActivity;

		bool abortSent;
		bool connected;
		bool authenticated;

		string greeting;

		ImapAuthentication[] supportedAuthentications;
		ImapAuthentication[] allowedAuthentications;

		ImapExtensions serverExtensions;
		bool capabilitiesKnown;
		ImapFolder currentFolder;

		Queue notifications;

		int tagCounter;

		string delimiter;
		string rootPath;

		string selectedFolderName;
		bool selectedReadOnly;

		ImapExtensions enabledExtensions = ImapExtensions.UniqueIdPlus | ImapExtensions.LiteralPlus | ImapExtensions.Idle;

		TlsDebugEventHandler tlsDebug;

		TlsDebugLevel tlsDebugLevel = TlsDebugLevel.Warning;

		#endregion

		#region Properties

		internal int InternalId
        {
            get { return InstanceId; }
        }
 
		#endregion
	}
}
