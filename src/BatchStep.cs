/// <summary>
/// Numbers batch steps from one, so default(BatchStep) is zero and matches no named step.
/// </summary>
internal enum BatchStep {
	Init = 1,
	InitReply = 2,
	Open = 3,
	Error = 4,
	Close = 5,
	Read = 6,
	Write = 7,
	Stat = 8,
	StatReply = 9,
	FStat = 10,
	SetStat = 11,
	OpenDir = 12,
	ReadDir = 13,
	MkDir = 14,
	RmDir = 15,
	ReadLink = 16,
	ReadLinkReply = 17,
	Remove = 18,
	Reserved = 19,
	Unknown = 20
}
