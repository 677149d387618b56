/*
 * Tracks the channels of one session by local id, hands out free local ids, and passes subsystem
 * creation to the session handle. An id is first reserved with a null entry by AllocateChannelId
 * and later filled in by RegisterChannel, so the same id is not handed out twice in between. All
 * dictionary access runs under one lock object. Bind must run before Shutdown, because Shutdown
 * logs through the bound session. Message handling is left to derived classes.
 */
namespace AlsaVia.Net.Protocols.Ssh;

using System;
using System.Collections.Generic;

using AlsaVia.Net.Protocols.Ssh.Packets;

#region -- class SshConnectionService ---------------------------------

/// <summary>Pseudo service for managing the connection.</summary>
internal abstract class SshConnectionService : SshService
{
	#region -- Data ---------------------------------------------------

	private readonly object lockObject;
	private SshSession session;
	private readonly Dictionary<int, SshChannel> channels;
	private readonly ISshSessionHandle sessionHandle;
	private int nextChannelId = 0;

	#endregion

	#region -- Ctor/Dtor ----------------------------------------------

	/// <summary>Initializes a new <see cref="SshConnectionService"/> object.</summary>
	public SshConnectionService(ISshSessionHandle sessionHandle)
	{
		lockObject = new object();
		channels = new Dictionary<int, SshChannel>();
		this.sessionHandle = sessionHandle;
	} // ctor

	#endregion

	#region -- Properties ---------------------------------------------

	/// <summary>Debug name.</summary>
	public override string ServiceName => "ssh-connection";

	#endregion

	#region -- Interfaces ---------------------------------------------

	/// <summary>Gets all channel of this service.</summary>
	/// <returns></returns>
	public override IChannel[] GetChannels()
	{
		// The values are copied into a snapshot so callers can iterate without holding the lock;
		// reserved but unregistered ids show up as null entries.
		var list = new List<IChannel>();
		lock (lockObject)
		{
			foreach (IChannel item in channels.Values)
			{
				list.Add(item);
			}
		}
		return list.ToArray();
	} // func GetChannels

	#endregion

	#region -- Channel Handling ---------------------------------------

	/// <summary>Get ent new local channel id.</summary>
	/// <returns></returns>
	internal int AllocateChannelId()
	{
		lock (lockObject)
		{
			int num;
			// This skips ids that are still present. For example, with 0 and 1 taken and the
			// counter at 0, it tries 0 and 1, returns 2 and leaves the counter at 3.
			do
			{
				num = nextChannelId;
				nextChannelId++;
			} while (channels.ContainsKey(num));
			// The null value reserves the id until RegisterChannel stores the channel.
			channels.Add(num, null);
			return num;
		}
	} // func AllocateChannelId

	/// <summary>Register channel</summary>
	/// <param name="channelId"></param>
	/// <param name="channel"></param>
	internal void RegisterChannel(int channelId, SshChannel channel)
	{
		// The indexer replaces a reservation placeholder, or adds the id if it was never reserved.
		lock (lockObject)
			channels[channelId] = channel;
	} // proc RegisterChannel

	internal void RemoveChannel(int channelId)
	{
		lock (lockObject)
		{
			if (!channels.ContainsKey(channelId))
				throw new SshException(true, DisconnectReason.ProtocolError, string.Format("Channel {0} does not exist.", channelId));
			channels.Remove(channelId);
		}
	} // proc RemoveChannel

	/// <summary>Channel Service</summary>
	/// <param name="channelId"></param>
	internal SshChannel GetChannel(int channelId)
	{
		SshChannel value;
		lock (lockObject)
		{
			// An id that is reserved but not yet registered is found here and returns null.
			if (!channels.TryGetValue(channelId, out value))
				throw new SshException(true, DisconnectReason.ProtocolError, string.Format("Channel {0} does not exist.", channelId));
		}
		return value;
	} // func GetChannel

	#endregion

	#region -- OnStart ------------------------------------------------

	/// <summary>Save connection type.</summary>
	/// <param name="session"></param>
	protected internal override void Bind(SshSession session)
	{
		this.session = session;
	} // proc Bind
	#endregion
	#region -- Close --------------------------------------------------

	/// <summary>Close all channel.</summary>
	protected internal override void Shutdown()
	{
		lock (lockObject)
		{
			foreach (var ch in channels.Values)
			{
				// Null placeholders for reserved ids have no channel to abort.
				if (ch != null)
				{
					session.Log(LogLevel.Debug, string.Format("Shutting down channel {0}.", ch.LocalChannelId));
					ch.Abort();
				}
			}
			// The counter is not reset here, so later allocations continue from where they left
			// off.
			channels.Clear();
		}
	}

	#endregion

	#region -- Interfaces ---------------------------------------------

	internal ISshChannel CreateSubsystem(string name, string command)
	{
		// A null result is treated by SshChannel.BeginSubsystem as a refused request.
		return sessionHandle.OpenChannel(name, command);
	}

	internal bool TryCreateChannel(string name, int id, Action<ISshChannel> onCreated)
	{
		return sessionHandle.TryOpenChannel(name, id, onCreated);
	}

	internal object GetHostState()
		=> sessionHandle.GetNative();

	#endregion
} // class SshConnectionService

#endregion
