/// <summary>
/// SFTP file types as uint values from one, with Unknown last.
/// </summary>
internal enum SftpFileType : uint {
	Regular = 1,
	Directory = 2,
	Symlink = 3,
	Special = 4,
	Unknown = 5
}
