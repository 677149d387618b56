namespace AlsaVia.FileSystem
{
	/// <summary>
	/// What a move (FileCopyType.Move) does with the source directories.
	/// </summary>
	public enum FileModeMode
	{
		/// <summary>Source files are deleted once transferred; source directories stay.</summary>
		None = 0,

		/// <summary>Source directories emptied by the move are deleted after it.</summary>
		DeleteDirectories = 1
	}
}
