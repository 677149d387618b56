using System;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// A problem met by a multi-file operation, and the answer to it: the handler sets Reaction
	/// (one of PossibleReactions) and, for Rename, NewName.
	/// </summary>
	internal class FileProblemArgs : EventArgs
	{
		public FileTransferType Action;
		public Exception Exception;
		public FileTransferIssueType ProblemType;
		public string LocalPath;
		public FileItem LocalItem;
		public string RemotePath;
		public FileItem RemoteItem;
		public BatchProblemReactions Reaction;
		public BatchProblemReactions PossibleReactions;
		public string NewName;
		public char[] InvalidFileNameChars;
		public object UserState;
	}
}
