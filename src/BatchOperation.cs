/// <summary>
/// Names the kinds of batch operation, with None as the zero default.
/// </summary>
internal enum BatchOperation {
	None,
	Upload,
	Download,
	Delete,
	Move,
	Copy,
	List,
	Get,
	Put,
	Rename,
	Synchronize,
	CreateDirectory,
	DeleteDirectory,
	Retrieve,
	Resume
}
