/// <summary>
/// Reason codes numbered consecutively from 1 to 27, mixing connection failures with channel and
/// transfer status values; zero, the default, names none.
/// </summary>
internal enum SshReasonCode {
	HostNotAllowed = 1,
	ProtocolError = 2,
	KeyExchangeFailed = 3,
	MacError = 4,
	CompressionError = 5,
	ServiceNotAvailable = 6,
	ProtocolVersionNotSupported = 7,
	HostKeyUnknown = 8,
	ConnectionLost = 9,
	DestinationUnreachable = 10,
	TooManyConnections = 11,
	NotAuthorized = 12,
	ConnectionTimedOut = 13,
	HostKeyExchangeError = 14,
	AdministrativelyProhibited = 15,
	ConnectFailed = 16,
	UnknownChannelType = 17,
	ResourceShortage = 18,
	TerminalFailed = 19,
	StandardError = 20,
	DirectoryUser = 21,
	FileUser = 22,
	SynchronizeDirectories = 23,
	Rejected = 24,
	DataSent = 25,
	InProgress = 26,
	DataReceived = 27
}
