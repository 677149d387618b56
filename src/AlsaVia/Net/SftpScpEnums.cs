using System;

// Written from their callers (Sftp, Scp, SftpChannel, SftpItem, SftpException, ScpCommand): these
// enums stand nowhere in the parts.
namespace AlsaVia.Net
{
	/// <summary>State of an <see cref="Sftp"/> object.</summary>
	public enum SftpState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Ready = 3,
		Sending = 4,
		Receiving = 5,
		Disposed = 6
	}

	/// <summary>State of an <see cref="Scp"/> object.</summary>
	public enum ScpState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Ready = 3,
		Disposed = 4
	}

	/// <summary>Kind of the server's file system, guessed from its answers.</summary>
	public enum SftpServerType
	{
		Unknown = 0,
		Unix = 1,
		Windows = 2
	}

	/// <summary>Transfer mode: binary, or ASCII with line endings converted.</summary>
	public enum SftpTransferType
	{
		Binary = 0,
		Ascii = 1
	}

	/// <summary>Direction of a running SFTP transfer.</summary>
	public enum SftpTransferState
	{
		None = 0,
		Downloading = 1,
		Uploading = 2
	}

	/// <summary>Direction of a running SCP transfer ("scp -t" receives an upload, "scp -f" sends a download).</summary>
	public enum ScpTransferState
	{
		None = 0,
		Downloading = 1,
		Uploading = 2
	}

	/// <summary>Status of an <see cref="SftpException"/>.</summary>
	public enum SftpExceptionStatus
	{
		UnclassifiableError = 0,
		SocketError = 1,
		NameResolutionFailure = 2,
		ProxyNameResolutionFailure = 3,
		ConnectFailure = 4,
		ConnectionClosed = 5,
		ServerProtocolViolation = 6,
		ProtocolError = 7,
		OperationFailure = 8,
		OperationAborted = 9,
		Timeout = 10,
		AsyncError = 11,
		ExternalError = 12
	}

	/// <summary>Status of an <see cref="ScpException"/>.</summary>
	public enum ScpExceptionStatus
	{
		UnclassifiableError = 0,
		SocketError = 1,
		NameResolutionFailure = 2,
		ProxyNameResolutionFailure = 3,
		ConnectFailure = 4,
		ConnectionClosed = 5,
		ServerProtocolViolation = 6,
		ProtocolError = 7,
		OperationFailure = 8,
		Timeout = 9,
		AsyncError = 10
	}

	/// <summary>SFTP status codes (SSH_FX_*) as the server sends them.</summary>
	public enum SftpErrorCode
	{
		UnknownError = -1,
		Ok = 0,
		Eof = 1,
		NoSuchFile = 2,
		PermissionDenied = 3,
		Failure = 4,
		BadMessage = 5,
		NoConnection = 6,
		ConnectionLost = 7,
		OperationUnsupported = 8,
		InvalidHandle = 9,
		NoSuchPath = 10,
		FileAlreadyExists = 11,
		WriteProtect = 12,
		NoMedia = 13,
		NoSpaceOnFilesystem = 14,
		QuotaExceeded = 15,
		UnknownPrincipal = 16,
		LockConflict = 17,
		DirectoryNotEmpty = 18,
		NotADirectory = 19,
		InvalidFilename = 20,
		LinkLoop = 21
	}

	/// <summary>Item type, from the file-type bits (0xF000) of the POSIX permissions.</summary>
	public enum SftpItemType
	{
		Unknown = 0,
		CharacterDevice = 0x2000,
		Directory = 0x4000,
		BlockDevice = 0x6000,
		RegularFile = 0x8000,
		Symlink = 0xA000,
		Socket = 0xC000
	}

	/// <summary>POSIX permission bits (the low 12 bits of the mode).</summary>
	[Flags]
	public enum SftpPermissions
	{
		None = 0,
		OthersExecute = 0x1,
		OthersWrite = 0x2,
		OthersRead = 0x4,
		GroupExecute = 0x8,
		GroupWrite = 0x10,
		GroupRead = 0x20,
		OwnerExecute = 0x40,
		OwnerWrite = 0x80,
		OwnerRead = 0x100,
		Sticky = 0x200,
		SetGroupId = 0x400,
		SetUserId = 0x800
	}

	/// <summary>Workarounds switched on by <see cref="SftpSettings"/>.</summary>
	[Flags]
	public enum SftpOptions
	{
		None = 0,
		DisableSftp4 = 0x1,
		DisableTransferQueue = 0x2,
		UseLargeBuffers = 0x4,
		UseSmallPackets = 0x8,
		DisableProgressPercentage = 0x10,
		PostponeChannelClose = 0x20,
		UseReadWriteModeForDownloads = 0x40,
		WaitForServerWelcomeMessage = 0x80
	}

	/// <summary>SCP protocol lines and answers (ScpMessage): the first byte of each.</summary>
	internal enum ScpCommand : byte
	{
		SetSuccess = 0,
		SetWarning = 1,
		SetFatalError = 2,
		CreateFile = (byte)'C',
		CreateDirectory = (byte)'D',
		FinishDirectory = (byte)'E',
		SetTime = (byte)'T'
	}

	/// <summary>
	/// The server's make, from its SSH identification string (Sftp's detection), and the
	/// workarounds that follow from it. Callers name some members by their place in this list
	/// (Variant2, Variant11); the rest of the workaround names are never detected here.
	/// </summary>
	internal enum ServerVariant
	{
		Generic = 0,
		WinSSHD = 1,
		WinSSHD3 = 2,
		EFT0 = 3,
		EFT = 4,
		IsSFTP = 5,
		IsSFTP2 = 6,
		FTPshellSSH = 7,
		OpenSSH = 8,
		WS_FTP = 9,
		CoreFTP = 10,
		JSCAPE = 11,
		mod_sftp = 12,
		VShell = 13,
		PSFTPd = 14,
		SSHD = 15,
		Variant2 = WinSSHD3,
		Variant11 = JSCAPE,
		OpenSsh = OpenSSH,
		LegacyOpenSsh = 112,
		NoDirectoryStat = 100,
		RequiresCanonicalPaths = 101,
		StatUnreliable = 102,
		StatUnreliableLegacy = 103,
		Utf8 = 104,
		Utf8Strict = 105,
		NoAccessTime = 106,
		Dir = 107,
		List = 108,
		Longname = 109,
		GetInfo = 110,
		Stat = 111
	}
}
