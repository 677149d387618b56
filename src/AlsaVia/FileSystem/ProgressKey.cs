namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The keys of the Dictionary&lt;int, object&gt; payload behind the transfer event args.
	/// </summary>
	internal enum ProgressKey
	{
		Action,
		Exception,
		ProblemType,
		LocalPath,
		LocalItem,
		RemotePath,
		RemoteItem,
		Reaction,
		PossibleReactions,
		OverwriteCondition,
		NewName,
		InvalidFileNameChars,
		RemoteChecksumType,
		UserState,
		State,
		Item,
		FileName,
		CurrentFileBytesTotal,
		CurrentFileBytesTransferred,
		FilesTotal,
		FilesProcessed,
		FilesTransferred,
		BytesTotal,
		BytesTransferred,
		ItemPercent,
		BytesPerSecond,
		TotalPercent
	}
}
