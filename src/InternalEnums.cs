/// <summary>
/// Internal direction and channel codes; StreamDirection.Both equals Read plus Write numerically.
/// </summary>
internal enum TransferDirection : int {
	None = 0,
	Read = 1,
	Write = 2,
}

internal enum ChannelKind : int {
	Command = 1,
	Data = 2,
}

internal enum StreamDirection : int {
	None = 0,
	Read = 1,
	Write = 2,
	Both = 3,
}
