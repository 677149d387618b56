/// <summary>
/// Three operation states numbered implicitly: Pending zero, Running one, None two.
/// </summary>
internal enum OperationState{
	Pending,
	Running,
	None
}
