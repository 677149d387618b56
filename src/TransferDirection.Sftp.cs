/// <summary>
/// Two transfer directions; Download is zero and so the default value.
/// </summary>
internal enum TransferDirection {
	Download,
	Upload
}
