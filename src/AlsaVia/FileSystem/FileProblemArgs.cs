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
		public string RemoteChecksumType;

		/// <summary>Whether the reaction is one of the possible ones.</summary>
		public bool IsReactionPossible(BatchProblemReactions reaction)
		{
			return reaction != 0 && (reaction & PossibleReactions) == reaction;
		}

		/// <summary>Throws when the reaction is not one of the possible ones.</summary>
		public void TestReactionSupported(BatchProblemReactions reaction, string name)
		{
			if (!IsReactionPossible(reaction))
				throw new InvalidOperationException(string.Format("Reaction '{0}' is not possible for this problem.", name));
		}

		/// <summary>Throws when the name is empty or holds a character a file name cannot hold.</summary>
		public void TestNewNameValid(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("New name cannot be empty.", "value");
			if (InvalidFileNameChars != null && name.IndexOfAny(InvalidFileNameChars) >= 0)
				throw new ArgumentException("New name contains invalid characters.", "value");
		}
	}
}
