/// <summary>
/// SCP message tags as bytes; File, Directory, EndDirectory and Time equal the ASCII codes of 'C',
/// 'D', 'E' and 'T'.
/// </summary>
internal enum ScpMessageType : byte {
	Ok,
	Warning,
	Error,
	File = 67,
	Directory = 68,
	EndDirectory = 69,
	Time = 84
}
