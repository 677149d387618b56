/*
 * Sftp client component: this part declares the constants and per-connection fields, the public
 * and IFtpClient events with their backing delegates, and the helpers that raise those events.
 * Public events are added and removed through lock-free compare-and-swap loops; the IFtpClient
 * events use separate delegate fields, and most Raise helpers invoke both sets for one
 * notification. RaiseEvent and RaiseEventAsync either run a raiser inline or post it to a
 * ChannelContext owner, depending on settings. UpdateTransferProgress limits progress
 * notifications to one per 100 ms, except the final one, and smooths the measured speed before
 * feeding both the legacy and the newer progress events.
 */
using AlsaVia.FileSystem;
namespace AlsaVia.Net {

	#region using directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Threading;

	#endregion using directives

	/// <DocID>Sftp</DocID>
	/// <Metadata>
	/// <PublicControlCode>
	/// <![CDATA[
	/// SFTP client component.
	/// ]]>
	/// </PublicControlCode>
	/// </Metadata>
	public partial class Sftp: NetConnection, IDisposable, IFtpClient {

		#region Constants

		/// <DocID>Sftp.DefaultPort</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Default port of the SFTP subsystem on the server. The value of this constant is <b>22</b>.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public const int DefaultPort = 22;

		internal const string ProtocolName = @"Sftp";

		#endregion Constants
		#region Static fields

		/// <summary>
		/// Filled by the first constructor that finds it null, then shared by every later instance;
		/// a different field from invalidPathChars, whose name differs only in letter case.
		/// </summary>
		internal static char[] InvalidPathChars;

		/// <summary>
		/// Fixed readonly set built into the class rather than read from the platform, so its
		/// contents do not depend on the runtime the way InvalidPathChars does.
		/// </summary>
		internal static readonly char[] invalidPathChars = new char[] { '\u0000', '\u0008', '\u0010', '\u0011', '\u0012', '\u0014', '\u0015', '\u0016', '\u0017', '\u0018', '\u0019' };

		#endregion Static fields
		#region Fields

		/// <summary>
		/// Created by the constructor; RaiseEvent and RaiseEventAsync read
		/// RaiseEventsFromCurrentThread from it each time an event is dispatched.
		/// </summary>
		private SftpSettings settings;
		private SftpTransferType transferType;
		private ISocketFactory socketFactory;
		private int requestLimit;
		private int channelBufferSize;
		private SftpServerType serverType;
		private SftpState state;
		private bool isBusy;
		private bool isConnected;
		private SshSession session;
		private bool isLoggedIn;
		private SshSecureChannel channel;
		private ChannelThrottle sftpChannel;
		private ISocket socket;
		private SftpChannel protocol;
		private string currentDirectory;
		private ServerVariant serverVariant;
		private int? commandTimeout;
		private uint pendingRequestId;
		private int? lastKeepAliveTick;

		/// <summary>
		/// Each public event keeps its own delegate list here; the add and remove accessors swap
		/// these fields atomically, and the Raise helpers test them for null to skip building
		/// arguments when nobody listens.
		/// </summary>
		private SshMessageEventHandler bannerHandler;
		private SshFingerprintEventHandler fingerprintHandler;
		private SshAuthnRequestEventHandler authenticationRequestHandler;
		private SftpResponseReadEventHandler responseReadHandler;
		private SftpCommandSentEventHandler commandSentHandler;
		private SftpStateChangedEventHandler stateChangedHandler;
		private SftpTransferProgressEventHandler transferProgressHandler;
		private SftpMultiFileTransferProgressEventHandler batchTransferProgressHandler;
		private SftpMultiFileTransferProblemDetectedEventHandler batchTransferProblemHandler;
		private SftpListItemReceivedEventHandler listItemReceivedHandler;
		private EventHandler<SftpProblemDetectedEventArgs> fileTransferIssueHandler;
		private EventHandler<SftpTraversingEventArgs> traversingHandler;
		private EventHandler<SftpTransferProgressChangedEventArgs> transferProgressChangedHandler;
		private EventHandler<SftpDeleteProgressChangedEventArgs> deleteProgressChangedHandler;
		/// <summary>
		/// These five fields back the explicit IFtpClient events. They are kept apart from the
		/// Sftp-typed lists above, and the matching Raise helpers invoke both, casting the argument
		/// to the interface's event-args type.
		/// </summary>
		private EventHandler<ListRemoteItemEventArgs> ftpListItemReceivedHandler;
		private EventHandler<AlsaVia.FileSystem.FileTransferIssueEventArgs> ftpFileTransferIssueHandler;
		private EventHandler<AlsaVia.FileSystem.DirectoryTraversingEventArgs> ftpTraversingHandler;
		private EventHandler<AlsaVia.FileSystem.FileTransferProgressEventArgs> ftpTransferProgressChangedHandler;
		private EventHandler<AlsaVia.FileSystem.DeleteProgressChangedEventArgs> ftpDeleteProgressChangedHandler;

		/// <summary>
		/// Starts as UTF-8 for every new instance.
		/// </summary>
		private Encoding encoding = System.Text.Encoding.UTF8;
		private int protocolVersion = 60000;
		private readonly ArrayList activeOperations = new ArrayList();
		private object syncLock = new object();

		#endregion Fields
		#region Constructors

		/// <summary>
		/// Runs library initialization first, then fills the shared path-character table if needed,
		/// applies defaults and finally creates the settings object.
		/// </summary>
		public Sftp() {
			LibraryInitializer.Initialize();
			// Check-then-assign on a static field: only a constructor that sees null loads the
			// platform list, and later instances reuse the stored array.
			if (InvalidPathChars == null) {
				InvalidPathChars = Path.GetInvalidPathChars();
			}
			this.InitializeDefaults();
			// Assigned after InitializeDefaults; RaiseEvent and RaiseEventAsync dereference
			// settings, so it must exist before any event is dispatched through them.
			this.settings = new SftpSettings();
		}

		#endregion Constructors
		#region Events

		/// <DocID>Sftp.BannerReceived</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs when a banner message is received from the server.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SshMessageEventHandler BannerReceived {
			// Lock-free subscribe: take a snapshot of the list, build a combined delegate from it,
			// and publish it only if the field still holds that snapshot.
			add {
				SshMessageEventHandler handler = this.bannerHandler;
				SshMessageEventHandler comparand;
				do {
					comparand = handler;
					SshMessageEventHandler updated = (SshMessageEventHandler)Delegate.Combine(comparand, value);
					// CompareExchange returns the field's value at the time of the call; if
					// another thread changed the list since the snapshot, that value differs from
					// comparand and the loop retries with it, so no concurrent subscription is
					// lost.
					handler = Interlocked.CompareExchange<SshMessageEventHandler>(ref this.bannerHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			// Unsubscribe uses the same retry loop with Delegate.Remove; removing a handler that
			// is not in the list leaves it unchanged, and removing the last one leaves null, which
			// the raisers treat as no listeners.
			remove {
				SshMessageEventHandler handler = this.bannerHandler;
				SshMessageEventHandler comparand;
				do {
					comparand = handler;
					SshMessageEventHandler updated = (SshMessageEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SshMessageEventHandler>(ref this.bannerHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.FingerprintCheck</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs after receiving the server fingerprint and can be used to validate the authenticity of the server. If this event is not handled, the fingerprint is accepted.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SshFingerprintEventHandler FingerprintCheck {
			// While at least one handler is attached, RaiseFingerprintCheck leaves the Accept
			// decision to the handlers instead of accepting the fingerprint itself.
			add {
				SshFingerprintEventHandler handler = this.fingerprintHandler;
				SshFingerprintEventHandler comparand;
				do {
					comparand = handler;
					SshFingerprintEventHandler updated = (SshFingerprintEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SshFingerprintEventHandler>(ref this.fingerprintHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				SshFingerprintEventHandler handler = this.fingerprintHandler;
				SshFingerprintEventHandler comparand;
				do {
					comparand = handler;
					SshFingerprintEventHandler updated = (SshFingerprintEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SshFingerprintEventHandler>(ref this.fingerprintHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.AuthenticationRequest</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs when authentication credentials are requested by the server.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SshAuthnRequestEventHandler AuthenticationRequest {
			// Handlers receive the request arguments synchronously from
			// RaiseAuthenticationRequest, which does nothing when the list is null.
			add {
				SshAuthnRequestEventHandler handler = this.authenticationRequestHandler;
				SshAuthnRequestEventHandler comparand;
				do {
					comparand = handler;
					SshAuthnRequestEventHandler updated = (SshAuthnRequestEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SshAuthnRequestEventHandler>(ref this.authenticationRequestHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				SshAuthnRequestEventHandler handler = this.authenticationRequestHandler;
				SshAuthnRequestEventHandler comparand;
				do {
					comparand = handler;
					SshAuthnRequestEventHandler updated = (SshAuthnRequestEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SshAuthnRequestEventHandler>(ref this.authenticationRequestHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.ResponseRead</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs after a response to a SFTP command is read.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SftpResponseReadEventHandler ResponseRead {
			add {
				SftpResponseReadEventHandler handler = this.responseReadHandler;
				SftpResponseReadEventHandler comparand;
				do {
					comparand = handler;
					SftpResponseReadEventHandler updated = (SftpResponseReadEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SftpResponseReadEventHandler>(ref this.responseReadHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				SftpResponseReadEventHandler handler = this.responseReadHandler;
				SftpResponseReadEventHandler comparand;
				do {
					comparand = handler;
					SftpResponseReadEventHandler updated = (SftpResponseReadEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SftpResponseReadEventHandler>(ref this.responseReadHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.CommandSent</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs after a SFTP command is sent to the server.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SftpCommandSentEventHandler CommandSent {
			// Same compare-and-swap loop with the roles of the names swapped: handler is the
			// snapshot and sftpCommandSentEventHandler receives the value CompareExchange found.
			add {
				SftpCommandSentEventHandler sftpCommandSentEventHandler = this.commandSentHandler;
				SftpCommandSentEventHandler handler;
				do {
					handler = sftpCommandSentEventHandler;
					SftpCommandSentEventHandler updated = (SftpCommandSentEventHandler)Delegate.Combine(handler, value);
					sftpCommandSentEventHandler = Interlocked.CompareExchange<SftpCommandSentEventHandler>(ref this.commandSentHandler, updated, handler);
				} while ((object)sftpCommandSentEventHandler != (object)handler);
			}
			remove {
				SftpCommandSentEventHandler sftpCommandSentEventHandler = this.commandSentHandler;
				SftpCommandSentEventHandler handler;
				do {
					handler = sftpCommandSentEventHandler;
					SftpCommandSentEventHandler updated = (SftpCommandSentEventHandler)Delegate.Remove(handler, value);
					sftpCommandSentEventHandler = Interlocked.CompareExchange<SftpCommandSentEventHandler>(ref this.commandSentHandler, updated, handler);
				} while ((object)sftpCommandSentEventHandler != (object)handler);
			}
		}

		/// <DocID>Sftp.StateChanged</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs after a change of the SFTP client state.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SftpStateChangedEventHandler StateChanged {
			// StateChanged handlers are not called directly; RaiseStateChanged routes them through
			// RaiseEvent, so they may run on the context owner's thread.
			add {
				SftpStateChangedEventHandler sftpStateChangedEventHandler = this.stateChangedHandler;
				SftpStateChangedEventHandler handler;
				do {
					handler = sftpStateChangedEventHandler;
					SftpStateChangedEventHandler updated = (SftpStateChangedEventHandler)Delegate.Combine(handler, value);
					sftpStateChangedEventHandler = Interlocked.CompareExchange<SftpStateChangedEventHandler>(ref this.stateChangedHandler, updated, handler);
				} while ((object)sftpStateChangedEventHandler != (object)handler);
			}
			remove {
				SftpStateChangedEventHandler sftpStateChangedEventHandler = this.stateChangedHandler;
				SftpStateChangedEventHandler handler;
				do {
					handler = sftpStateChangedEventHandler;
					SftpStateChangedEventHandler updated = (SftpStateChangedEventHandler)Delegate.Remove(handler, value);
					sftpStateChangedEventHandler = Interlocked.CompareExchange<SftpStateChangedEventHandler>(ref this.stateChangedHandler, updated, handler);
				} while ((object)sftpStateChangedEventHandler != (object)handler);
			}
		}

		/// <DocID>Sftp.TransferProgress</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs for upload and download operations to provide information about transfer progress.
		/// 
		/// <p>This event is obsolete. Use TransferProgressChanged event instead.</p>
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete(@"TransferProgress event is deprecated. Use TransferProgressChanged event instead.", false)]
		[Browsable(false)]
		public event SftpTransferProgressEventHandler TransferProgress {
			// Although obsolete, a subscription here still makes CanQueryFileSize true, which by
			// itself is enough for UpdateTransferProgress to run.
			add {
				SftpTransferProgressEventHandler sftpTransferProgressEventHandler = this.transferProgressHandler;
				SftpTransferProgressEventHandler handler;
				do {
					handler = sftpTransferProgressEventHandler;
					SftpTransferProgressEventHandler updated = (SftpTransferProgressEventHandler)Delegate.Combine(handler, value);
					sftpTransferProgressEventHandler = Interlocked.CompareExchange<SftpTransferProgressEventHandler>(ref this.transferProgressHandler, updated, handler);
				} while ((object)sftpTransferProgressEventHandler != (object)handler);
			}
			remove {
				SftpTransferProgressEventHandler sftpTransferProgressEventHandler = this.transferProgressHandler;
				SftpTransferProgressEventHandler handler;
				do {
					handler = sftpTransferProgressEventHandler;
					SftpTransferProgressEventHandler updated = (SftpTransferProgressEventHandler)Delegate.Remove(handler, value);
					sftpTransferProgressEventHandler = Interlocked.CompareExchange<SftpTransferProgressEventHandler>(ref this.transferProgressHandler, updated, handler);
				} while ((object)sftpTransferProgressEventHandler != (object)handler);
			}
		}

		/// <DocID>Sftp.BatchTransferProgress</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs for multiple upload and download operations to provide information about transfer progress.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event SftpMultiFileTransferProgressEventHandler BatchTransferProgress {
			// A non-null list here is exactly what HasBatchTransferProgressHandlers reports, and
			// RaiseMultiFileTransferProgress builds no arguments without it.
			add {
				SftpMultiFileTransferProgressEventHandler sftpBatchTransferProgressEventHandler = this.batchTransferProgressHandler;
				SftpMultiFileTransferProgressEventHandler handler;
				do {
					handler = sftpBatchTransferProgressEventHandler;
					SftpMultiFileTransferProgressEventHandler updated = (SftpMultiFileTransferProgressEventHandler)Delegate.Combine(handler, value);
					sftpBatchTransferProgressEventHandler = Interlocked.CompareExchange<SftpMultiFileTransferProgressEventHandler>(ref this.batchTransferProgressHandler, updated, handler);
				} while ((object)sftpBatchTransferProgressEventHandler != (object)handler);
			}
			remove {
				SftpMultiFileTransferProgressEventHandler sftpBatchTransferProgressEventHandler = this.batchTransferProgressHandler;
				SftpMultiFileTransferProgressEventHandler handler;
				do {
					handler = sftpBatchTransferProgressEventHandler;
					SftpMultiFileTransferProgressEventHandler updated = (SftpMultiFileTransferProgressEventHandler)Delegate.Remove(handler, value);
					sftpBatchTransferProgressEventHandler = Interlocked.CompareExchange<SftpMultiFileTransferProgressEventHandler>(ref this.batchTransferProgressHandler, updated, handler);
				} while ((object)sftpBatchTransferProgressEventHandler != (object)handler);
			}
		}

		/// <DocID>Sftp.BatchTransferProblemDetected</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs when a problem is detected during a multiple upload or download operation.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public event SftpMultiFileTransferProblemDetectedEventHandler BatchTransferProblemDetected {
			// Subscribers here count toward HasFileTransferIssueHandlers, although
			// RaiseFileTransferIssue does not invoke this list; it is raised only by
			// RaiseBatchTransferProblemDetected.
			add {
				SftpMultiFileTransferProblemDetectedEventHandler handler = this.batchTransferProblemHandler;
				SftpMultiFileTransferProblemDetectedEventHandler comparand;
				do {
					comparand = handler;
					SftpMultiFileTransferProblemDetectedEventHandler updated = (SftpMultiFileTransferProblemDetectedEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SftpMultiFileTransferProblemDetectedEventHandler>(ref this.batchTransferProblemHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				SftpMultiFileTransferProblemDetectedEventHandler handler = this.batchTransferProblemHandler;
				SftpMultiFileTransferProblemDetectedEventHandler comparand;
				do {
					comparand = handler;
					SftpMultiFileTransferProblemDetectedEventHandler updated = (SftpMultiFileTransferProblemDetectedEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SftpMultiFileTransferProblemDetectedEventHandler>(ref this.batchTransferProblemHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.ListItemReceived</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs for each item of a received file list.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event SftpListItemReceivedEventHandler ListItemReceived {
			// One of the two lists checked by HasItemReceivedListeners; the IFtpClient list is the
			// other.
			add {
				SftpListItemReceivedEventHandler handler = this.listItemReceivedHandler;
				SftpListItemReceivedEventHandler comparand;
				do {
					comparand = handler;
					SftpListItemReceivedEventHandler updated = (SftpListItemReceivedEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SftpListItemReceivedEventHandler>(ref this.listItemReceivedHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				SftpListItemReceivedEventHandler handler = this.listItemReceivedHandler;
				SftpListItemReceivedEventHandler comparand;
				do {
					comparand = handler;
					SftpListItemReceivedEventHandler updated = (SftpListItemReceivedEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SftpListItemReceivedEventHandler>(ref this.listItemReceivedHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.FileTransferIssue</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs when a problem is detected during a file transfer.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event EventHandler<SftpProblemDetectedEventArgs> FileTransferIssue {
			// Invoked by RaiseFileTransferIssue before the IFtpClient handlers for the same
			// problem.
			add {
				EventHandler<SftpProblemDetectedEventArgs> handler = this.fileTransferIssueHandler;
				EventHandler<SftpProblemDetectedEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpProblemDetectedEventArgs> updated = (EventHandler<SftpProblemDetectedEventArgs>)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpProblemDetectedEventArgs>>(ref this.fileTransferIssueHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				EventHandler<SftpProblemDetectedEventArgs> handler = this.fileTransferIssueHandler;
				EventHandler<SftpProblemDetectedEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpProblemDetectedEventArgs> updated = (EventHandler<SftpProblemDetectedEventArgs>)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpProblemDetectedEventArgs>>(ref this.fileTransferIssueHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.Traversing</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs while traversing remote directories.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event EventHandler<SftpTraversingEventArgs> Traversing {
			// Invoked by RaiseTraversing before the IFtpClient traversing handlers.
			add {
				EventHandler<SftpTraversingEventArgs> handler = this.traversingHandler;
				EventHandler<SftpTraversingEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpTraversingEventArgs> updated = (EventHandler<SftpTraversingEventArgs>)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpTraversingEventArgs>>(ref this.traversingHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				EventHandler<SftpTraversingEventArgs> handler = this.traversingHandler;
				EventHandler<SftpTraversingEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpTraversingEventArgs> updated = (EventHandler<SftpTraversingEventArgs>)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpTraversingEventArgs>>(ref this.traversingHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.TransferProgressChanged</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs for upload and download operations to provide information about transfer progress.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event EventHandler<SftpTransferProgressChangedEventArgs> TransferProgressChanged {
			// Subscribing here, or to the IFtpClient counterpart, enables the context updates and
			// RaiseFileTransferProgress call at the end of UpdateTransferProgress.
			add {
				EventHandler<SftpTransferProgressChangedEventArgs> handler = this.transferProgressChangedHandler;
				EventHandler<SftpTransferProgressChangedEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpTransferProgressChangedEventArgs> updated = (EventHandler<SftpTransferProgressChangedEventArgs>)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpTransferProgressChangedEventArgs>>(ref this.transferProgressChangedHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				EventHandler<SftpTransferProgressChangedEventArgs> handler = this.transferProgressChangedHandler;
				EventHandler<SftpTransferProgressChangedEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpTransferProgressChangedEventArgs> updated = (EventHandler<SftpTransferProgressChangedEventArgs>)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpTransferProgressChangedEventArgs>>(ref this.transferProgressChangedHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <DocID>Sftp.DeleteProgressChanged</DocID>
		/// <Metadata>
		/// <PublicControlCode>
		/// <![CDATA[
		/// Occurs while items are deleted to provide information about deletion progress.
		/// ]]>
		/// </PublicControlCode>
		/// </Metadata>
		public event EventHandler<SftpDeleteProgressChangedEventArgs> DeleteProgressChanged {
			// Invoked by RaiseDeleteProgressChanged before the IFtpClient delete handlers.
			add {
				EventHandler<SftpDeleteProgressChangedEventArgs> handler = this.deleteProgressChangedHandler;
				EventHandler<SftpDeleteProgressChangedEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpDeleteProgressChangedEventArgs> updated = (EventHandler<SftpDeleteProgressChangedEventArgs>)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpDeleteProgressChangedEventArgs>>(ref this.deleteProgressChangedHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
			remove {
				EventHandler<SftpDeleteProgressChangedEventArgs> handler = this.deleteProgressChangedHandler;
				EventHandler<SftpDeleteProgressChangedEventArgs> comparand;
				do {
					comparand = handler;
					EventHandler<SftpDeleteProgressChangedEventArgs> updated = (EventHandler<SftpDeleteProgressChangedEventArgs>)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<EventHandler<SftpDeleteProgressChangedEventArgs>>(ref this.deleteProgressChangedHandler, updated, comparand);
				} while ((object)handler != (object)comparand);
			}
		}

		/// <summary>
		/// Explicit interface events use plain += and -= on their own fields, not the
		/// compare-and-swap loop; subscribers added through IFtpClient do not appear in the public
		/// Sftp events, but the same Raise helpers call them.
		/// </summary>
		event EventHandler<ListRemoteItemEventArgs> IFtpClient.ListItemReceived {
			add { this.ftpListItemReceivedHandler += value; }
			remove { this.ftpListItemReceivedHandler -= value; }
		}

		event EventHandler<AlsaVia.FileSystem.FileTransferIssueEventArgs> IFtpClient.FileTransferIssue {
			add { this.ftpFileTransferIssueHandler += value; }
			remove { this.ftpFileTransferIssueHandler -= value; }
		}

		event EventHandler<AlsaVia.FileSystem.DirectoryTraversingEventArgs> IFtpClient.Traversing {
			add { this.ftpTraversingHandler += value; }
			remove { this.ftpTraversingHandler -= value; }
		}

		event EventHandler<AlsaVia.FileSystem.FileTransferProgressEventArgs> IFtpClient.TransferProgressChanged {
			add { this.ftpTransferProgressChangedHandler += value; }
			remove { this.ftpTransferProgressChangedHandler -= value; }
		}

		event EventHandler<AlsaVia.FileSystem.DeleteProgressChangedEventArgs> IFtpClient.DeleteProgressChanged {
			add { this.ftpDeleteProgressChangedHandler += value; }
			remove { this.ftpDeleteProgressChangedHandler -= value; }
		}

		#endregion Events
		#region Properties

		/// <summary>
		/// True if either the Sftp-typed or the IFtpClient list-item list has a subscriber.
		/// </summary>
		internal bool HasItemReceivedListeners {
			get { return this.listItemReceivedHandler != null || this.ftpListItemReceivedHandler != null; }
		}

		internal bool HasBatchTransferProgressHandlers {
			get { return this.batchTransferProgressHandler != null; }
		}

		/// <summary>
		/// Also true when only BatchTransferProblemDetected has subscribers, so callers checking it
		/// may raise issues that reach only that event.
		/// </summary>
		internal bool HasFileTransferIssueHandlers {
			get { return this.batchTransferProblemHandler != null || this.fileTransferIssueHandler != null || this.ftpFileTransferIssueHandler != null; }
		}

		internal bool HasTraversingHandlers {
			get { return this.traversingHandler != null || this.ftpTraversingHandler != null; }
		}

		internal bool HasTransferProgressChangedHandlers {
			get { return this.transferProgressChangedHandler != null || this.ftpTransferProgressChangedHandler != null; }
		}

		internal bool HasDeleteProgressChangedHandlers {
			get { return this.deleteProgressChangedHandler != null || this.ftpDeleteProgressChangedHandler != null; }
		}

		/// <summary>
		/// Progress work is needed when the obsolete TransferProgress event or either
		/// TransferProgressChanged list has subscribers; UpdateTransferProgress returns at once
		/// otherwise.
		/// </summary>
		private bool CanQueryFileSize {
			get { return this.HasTransferProgressChangedHandlers || this.transferProgressHandler != null; }
		}

		#endregion Properties
		#region Event raising

		/// <summary>
		/// Runs the raiser synchronously on the caller's thread unless a context with an owner is
		/// given and RaiseEventsFromCurrentThread is false; then the owner receives the event and
		/// the caller waits for it, so values a handler sets on args are visible after return.
		/// </summary>
		private void RaiseEvent<T>(AlsaVia.Threading.EventCallback<T> raiser, T args, ChannelContext context) where T : EventArgs {
			if (context != null && context.Owner != null && !this.settings.RaiseEventsFromCurrentThread) {
				context.Owner.PostEventAndWait<T>(raiser, args);
				return;
			}
			raiser(args);
		}

		/// <summary>
		/// Same routing as RaiseEvent, but posting to the owner does not wait, so args changed by a
		/// handler may not be seen by the caller; without an owner, or when
		/// RaiseEventsFromCurrentThread is true, the raiser still runs inline.
		/// </summary>
		private void RaiseEventAsync<T>(AlsaVia.Threading.EventCallback<T> raiser, T args, ChannelContext context) where T : EventArgs {
			if (context != null && context.Owner != null && !this.settings.RaiseEventsFromCurrentThread) {
				context.Owner.PostEvent<T>(raiser, args);
				return;
			}
			raiser(args);
		}

		private void RaiseBannerReceived(SshMessageEventArgs e) {
			if (this.bannerHandler != null) {
				this.bannerHandler(this, e);
			}
		}

		/// <summary>
		/// Handlers decide by setting Accept; with no handlers the fingerprint is accepted
		/// automatically.
		/// </summary>
		private void RaiseFingerprintCheck(SshFingerprintEventArgs e) {
			if (this.fingerprintHandler != null) {
				this.fingerprintHandler(this, e);
				return;
			}
			e.Accept = true;
		}

		private void RaiseAuthenticationRequest(SshAuthnRequestEventArgs e) {
			if (this.authenticationRequestHandler != null) {
				this.authenticationRequestHandler(this, e);
			}
		}

		/// <summary>
		/// Protected virtual hooks let a derived class intercept events; RaiseStateChanged and
		/// RaiseTransferProgress dispatch through OnStateChanged and OnTransferProgress, so an
		/// override runs on the thread RaiseEvent chooses.
		/// </summary>
		protected virtual void OnResponseRead(SftpResponseReadEventArgs e) {
			if (this.responseReadHandler != null) {
				this.responseReadHandler(this, e);
			}
		}

		protected virtual void OnCommandSent(SftpCommandSentEventArgs e) {
			if (this.commandSentHandler != null) {
				this.commandSentHandler(this, e);
			}
		}

		protected virtual void OnStateChanged(SftpStateChangedEventArgs e) {
			if (this.stateChangedHandler != null) {
				this.stateChangedHandler(this, e);
			}
		}

		protected virtual void OnTransferProgress(SftpTransferProgressEventArgs e) {
			if (this.transferProgressHandler != null) {
				this.transferProgressHandler(this, e);
			}
		}

		/// <summary>
		/// Internal and virtual so a subclass can intercept batch problem reports; fires nothing
		/// when no handler is attached.
		/// </summary>
		internal virtual void RaiseBatchTransferProblemDetected(SftpMultiFileTransferProblemDetectedEventArgs e) {
			if (this.batchTransferProblemHandler != null) {
				this.batchTransferProblemHandler(this, e);
			}
		}

		/// <summary>
		/// Also the callback RaiseMultiFileTransferProgress passes to RaiseEvent, so it may run on
		/// the context owner's thread.
		/// </summary>
		internal virtual void RaiseBatchTransferProgress(SftpMultiFileTransferProgressEventArgs e) {
			if (this.HasBatchTransferProgressHandlers) {
				this.batchTransferProgressHandler(this, e);
			}
		}

		internal virtual void RaiseListItemReceived(SftpListItemReceivedEventArgs e) {
			if (this.listItemReceivedHandler != null) {
				this.listItemReceivedHandler(this, e);
			}
			if (this.ftpListItemReceivedHandler != null) {
				// Both lists receive the same notification; the cast converts the Sftp argument to
				// the interface's type, and the IFtpClient handlers always run after the
				// Sftp-typed ones.
				this.ftpListItemReceivedHandler(this, (ListRemoteItemEventArgs)e);
			}
		}

		/// <summary>
		/// Sftp-typed handlers run first, then the IFtpClient ones with the argument cast to
		/// FileTransferIssueEventArgs.
		/// </summary>
		internal void RaiseFileTransferIssue(SftpProblemDetectedEventArgs e) {
			if (this.fileTransferIssueHandler != null) {
				this.fileTransferIssueHandler(this, e);
			}
			if (this.ftpFileTransferIssueHandler != null) {
				this.ftpFileTransferIssueHandler(this, (AlsaVia.FileSystem.FileTransferIssueEventArgs)e);
			}
		}

		internal void RaiseTraversing(SftpTraversingEventArgs e) {
			if (this.traversingHandler != null) {
				this.traversingHandler(this, e);
			}
			if (this.ftpTraversingHandler != null) {
				this.ftpTraversingHandler(this, (AlsaVia.FileSystem.DirectoryTraversingEventArgs)e);
			}
		}

		/// <summary>
		/// Sftp-typed progress handlers run before the IFtpClient handlers; UpdateTransferProgress
		/// calls this indirectly through RaiseFileTransferProgress.
		/// </summary>
		internal void RaiseTransferProgressChanged(SftpTransferProgressChangedEventArgs e) {
			if (this.transferProgressChangedHandler != null) {
				this.transferProgressChangedHandler(this, e);
			}
			if (this.ftpTransferProgressChangedHandler != null) {
				this.ftpTransferProgressChangedHandler(this, (AlsaVia.FileSystem.FileTransferProgressEventArgs)e);
			}
		}

		internal void RaiseDeleteProgressChanged(SftpDeleteProgressChangedEventArgs e) {
			if (this.deleteProgressChangedHandler != null) {
				this.deleteProgressChangedHandler(this, e);
			}
			if (this.ftpDeleteProgressChangedHandler != null) {
				this.ftpDeleteProgressChangedHandler(this, (AlsaVia.FileSystem.DeleteProgressChangedEventArgs)e);
			}
		}

		/// <summary>
		/// Called repeatedly during a transfer with the running byte count; the three ref values
		/// are per-transfer state kept by the caller between calls: bytes at the last notification,
		/// smoothed speed (0 means no sample yet, -1 means one sample discarded), and the TickCount
		/// of the last notification.
		/// </summary>
		private void UpdateTransferProgress(SftpTransferState transferState, bool isFinal, long bytesTransferred, TransferContext context, ref long lastBytesTransferred, ref long bytesPerSecond, ref int lastTick, ChannelContext channelContext) {
			if (!this.CanQueryFileSize) {
				return;
			}

			// Bytes since the last notification, not since the last call, because
			// lastBytesTransferred advances only when a notification passes the 100 ms gate; for
			// example three calls of 10000 bytes each, 40 ms apart, yield one notification with a
			// delta of 30000.
			int delta = (int)(bytesTransferred - lastBytesTransferred);
			if (delta > 0) {
				int now = Environment.TickCount;
				int elapsed = now - lastTick;
				// Non-final updates within 100 ms are dropped without touching state; a final
				// update always passes, but then lastTick, lastBytesTransferred and the speed stay
				// unchanged.
				if (elapsed < 100) {
					// Too soon for another notification unless the transfer has finished.
					if (!isFinal) {
						return;
					}
				} else {
					lastTick = now;
					lastBytesTransferred = bytesTransferred;
					// Bytes per second for this interval, e.g. a delta of 50000 bytes over 250 ms
					// gives 50000*1000/250 = 200000.
					long currentSpeed = delta * 1000L / elapsed;
					// Speed starts at 0: the first sample turns it into -1 and is thrown away, the
					// second sample is stored as is, and later samples are averaged in.
					if (bytesPerSecond <= 0L) {
						// The first measurement is discarded.
						if (bytesPerSecond == 0L) {
							currentSpeed = -1L;
						}
						bytesPerSecond = currentSpeed;
					} else {
						// Exponential moving average giving the new sample one eighth weight: with
						// a previous 160000 and a new 200000, (160000*7 + 200000)/8 = 165000.
						bytesPerSecond = (bytesPerSecond * 7L + currentSpeed) / 8L;
					}
				}
			}

			// The legacy event fires on every call that gets here, even when delta is zero or
			// negative, and reports speed as 0 while no positive average exists yet.
			this.RaiseTransferProgress(context, transferState, isFinal, bytesTransferred, delta, bytesPerSecond > 0L ? bytesPerSecond : 0L, channelContext);

			// The newer progress path runs only when bytes actually advanced; BytesPerSecond keeps
			// its previous value until a positive average is available, and BytesTransferred
			// accumulates across files.
			if (this.HasTransferProgressChangedHandlers && delta > 0) {
				if (bytesPerSecond > 0L) {
					context.BytesPerSecond = bytesPerSecond;
				}
				context.CurrentFileBytesTransferred = bytesTransferred;
				context.BytesTransferred += delta;
				long reported = bytesTransferred;
				// Caps the reported count at the file's known size: with CurrentFileBytesTotal
				// 1000 and 1024 bytes transferred, 1000 is reported while the context still stores
				// 1024.
				if (context.CurrentFileBytesTransferred > context.CurrentFileBytesTotal) {
					reported = context.CurrentFileBytesTotal;
				}
				this.RaiseFileTransferProgress(AlsaVia.FileSystem.FileTransferProgressState.TransferringData, context, reported, delta, channelContext);
			}
		}

		/// <summary>
		/// Builds the arguments only when someone listens, then dispatches synchronously through
		/// RaiseEvent, so a state change waits for its handlers.
		/// </summary>
		private void RaiseStateChanged(SftpState oldState, SftpState newState, ChannelContext context) {
			if (this.stateChangedHandler != null) {
				this.RaiseEvent<SftpStateChangedEventArgs>(new AlsaVia.Threading.EventCallback<SftpStateChangedEventArgs>(this.OnStateChanged), new SftpStateChangedEventArgs(oldState, newState), context);
			}
		}

		/// <summary>
		/// Builds the legacy progress arguments from the transfer context's user state, paths and
		/// current file size; nothing is allocated without a TransferProgress subscriber.
		/// </summary>
		private void RaiseTransferProgress(TransferContext context, SftpTransferState transferState, bool isFinal, long bytesTransferred, int bytesSinceLastEvent, long bytesPerSecond, ChannelContext channelContext) {
			if (this.transferProgressHandler != null) {
				SftpTransferProgressEventArgs args = new SftpTransferProgressEventArgs(context.UserState, transferState, context.RemotePath, context.LocalPath, context.CurrentFileBytesTotal, isFinal, bytesTransferred, bytesSinceLastEvent, bytesPerSecond);
				this.RaiseEvent<SftpTransferProgressEventArgs>(new AlsaVia.Threading.EventCallback<SftpTransferProgressEventArgs>(this.OnTransferProgress), args, channelContext);
			}
		}

		internal void RaiseMultiFileTransferProgress(SftpBatchTransferOperation operation, TransferContext context, ChannelContext channelContext) {
			if (this.HasBatchTransferProgressHandlers) {
				// Batch progress carries a placeholder per-file progress: default state, zero
				// bytes and zero delta, with only the shared context holding real totals.
				SftpTransferProgressChangedEventArgs progress = new SftpTransferProgressChangedEventArgs(default(AlsaVia.FileSystem.FileTransferProgressState), context, 0L, 0);
				this.RaiseEvent<SftpMultiFileTransferProgressEventArgs>(new AlsaVia.Threading.EventCallback<SftpMultiFileTransferProgressEventArgs>(this.RaiseBatchTransferProgress), new SftpMultiFileTransferProgressEventArgs(operation, progress), channelContext);
			}
		}

		#endregion Event raising

	}
}
