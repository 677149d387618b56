using System;

namespace AlsaVia.Net.Protocols
{
	/// <summary>SFTP packet types (draft-ietf-secsh-filexfer); the upper-case names are the reply names the messages use.</summary>
	internal enum PacketType : byte
	{
		Init = 1,
		Version = 2,
		VERSION = 2,
		Open = 3,
		Close = 4,
		Read = 5,
		Write = 6,
		LStat = 7,
		FStat = 8,
		SetStat = 9,
		FSetStat = 10,
		OpenDir = 11,
		ReadDir = 12,
		Remove = 13,
		MkDir = 14,
		RmDir = 15,
		RealPath = 16,
		Stat = 17,
		Rename = 18,
		ReadLink = 19,
		Symlink = 20,
		Status = 101,
		SHARE = 101,
		Handle = 102,
		Data = 103,
		Name = 104,
		NAME = 104,
		Attrs = 105,
		ATTRS = 105,
		Extended = 200,
		ExtendedReply = 201
	}

	/// <summary>SFTP file types (version 4 and later).</summary>
	internal enum FileType : byte
	{
		Regular = 1,
		Directory = 2,
		Symlink = 3,
		Special = 4,
		Unknown = 5
	}

	/// <summary>SFTP attribute flags; OwnerGroup is version 3's uid/gid bit, the one OpenSSH sends.</summary>
	[Flags]
	internal enum FileAttributeFlags : uint
	{
		Size = 0x1,
		OwnerGroup = 0x2,
		Permissions = 0x4,
		AccessTime = 0x8,
		CreateTime = 0x10,
		ModifyTime = 0x20,
		Acl = 0x40,
		SubsecondTimes = 0x100,
		Extended = 0x80000000
	}
}

namespace AlsaVia.Net.Protocols.Ssh
{
	/// <summary>What has been sent and received on a channel.</summary>
	[Flags]
	internal enum ChannelState
	{
		Receive = 1,
		ReceiveEndOfFile = 2,
		ReceiveClose = 4,
		SendClose = 8,
		SendEndOfFile = 16,
		Closed = 32
	}

	/// <summary>Channel open failure reason codes (RFC 4254).</summary>
	internal enum SshChannelError
	{
		OpenFailed = 1,
		ConnectFailed = 2,
		UnknownChannelType = 3,
		ResourceShortage = 4
	}

	/// <summary>One open channel of a session, as the server lists it.</summary>
	internal interface IChannel
	{
		string SubsystemName { get; }
		ISshChannel Subsystem { get; }
		DateTime OpenedAtUtc { get; }
		long ReceivedBytes { get; }
		long SentBytes { get; }
		void RequestSubsystem(ISshChannel subsystem, string command);
	}

	/// <summary>Gives each session the algorithm lists and its authentication handler.</summary>
	internal interface IAlgorithmProviderFactory
	{
		ISshAlgorithmRegistry GetAlgorithmRegistry();

		ISshClient CreateClient(ISshServer session);
	}
}

namespace AlsaVia.Net.Protocols
{
	/// <summary>The texts the virtual shell shows about itself.</summary>
	internal enum ShellInfoField
	{
		ShellName,
		HostName,
		SystemType,
		SystemVersion,
		WelcomeMessage,
		Prompt
	}
}
