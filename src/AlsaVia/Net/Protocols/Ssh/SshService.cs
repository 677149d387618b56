namespace AlsaVia.Net.Protocols.Ssh;

using AlsaVia.Net.Protocols.Ssh.Packets;

using global::FileSystem;

#region -- class SshService -------------------------------------------

/// <summary>Pseudo service for sessions</summary>
internal abstract class SshService
{
	#region -- Ctor/Dtor ----------------------------------------------

	/// <summary>Initializes a new <see cref="SshService"/> object.</summary>
	protected SshService()
	{
	}

	#endregion

	#region -- Properties ---------------------------------------------

	/// <summary>Debug name.</summary>
	public abstract string ServiceName { get; }

	#endregion

	#region -- Interfaces ---------------------------------------------

	/// <summary>Gets all channel of this service.</summary>
	/// <returns></returns>
	public abstract IChannel[] GetChannels();

	/// <summary>Initialize the service.</summary>
	/// <param name="session"></param>
	protected internal abstract void Bind(SshSession session);

	/// <summary>Handles a packet</summary>
	/// <param name="type"></param>
	/// <param name="buffer"></param>
	protected internal abstract void HandleMessage(MessageType type, ByteBuffer buffer);

	/// <summary>Close everything</summary>
	protected internal abstract void Shutdown();

	#endregion

} // class SshService

#endregion
