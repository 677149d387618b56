/// <summary>
/// SFTP attribute presence bits held in a uint so the 0x80000000 Extended bit fits.
/// </summary>
internal enum SftpAttributeFlags : uint {
	None = 0,
	Size = 1,
	UidGid = 2,
	Permissions = 4,
	AcModTime = 8,
	/// <summary>
	/// AcModTime and AccessTime share the value 8.
	/// </summary>
	AccessTime = 0x00000008,
	CreateTime = 0x00000010,
	ModifyTime = 0x00000020,

	Acl = 0x00000040,
	OwnerGroup = 0x00000080,

	SubsecondTimes = 0x00000100,
 	Extended = 0x80000000,
	/// <summary>
	/// All works out to 0xBF, leaving out Acl and SubsecondTimes.
	/// </summary>
	All = Size | UidGid | Permissions | AccessTime | CreateTime | ModifyTime | OwnerGroup,
	Version4Set = Size | Permissions | CreateTime | ModifyTime | OwnerGroup,
	/// <summary>
	/// 0x1FF covers every bit from Size through SubsecondTimes.
	/// </summary>
	AllWithExtended = Extended | 0x000001FF
}
