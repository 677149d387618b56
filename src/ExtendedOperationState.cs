/// <summary>
/// Operation states where Finished, given no explicit value, takes three after None.
/// </summary>
internal enum ExtendedOperationState {
	Pending = 0,
	Running = 1,
	None = 2,
	Finished
}
