using System;
using System.Collections.Generic;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// Base of the transfer event args: their values stand in a Dictionary&lt;int, object&gt; keyed
	/// by ProgressKey, built by the client that raises the event. A missing key reads as default.
	/// </summary>
	[Serializable]
	public abstract class TransferEventArgsBase : EventArgs
	{
		private readonly Dictionary<int, object> values;

		internal TransferEventArgsBase(object data)
		{
			values = data as Dictionary<int, object> ?? new Dictionary<int, object>();
		}

		internal T Get<T>(ProgressKey key)
		{
			object value;
			return values.TryGetValue((int)key, out value) && value is T ? (T)value : default(T);
		}

		internal void Set(ProgressKey key, object value)
		{
			values[(int)key] = value;
		}

		public FileTransferType Action { get { return Get<FileTransferType>(ProgressKey.Action); } }

		public object UserState { get { return Get<object>(ProgressKey.UserState); } }
	}

	/// <summary>
	/// A problem in a multi-file operation. The handler answers by setting Reaction (one of
	/// PossibleReactions), with OverwriteCondition for Overwrite and NewName for Rename.
	/// </summary>
	[Serializable]
	public class FileTransferIssueEventArgs : TransferEventArgsBase
	{
		internal FileTransferIssueEventArgs(object data) : base(data)
		{
		}

		public FileTransferIssueType ProblemType { get { return Get<FileTransferIssueType>(ProgressKey.ProblemType); } }

		public Exception Exception { get { return Get<Exception>(ProgressKey.Exception); } }

		public string LocalPath { get { return Get<string>(ProgressKey.LocalPath); } }

		public FileItem LocalItem { get { return Get<FileItem>(ProgressKey.LocalItem); } }

		public string RemotePath { get { return Get<string>(ProgressKey.RemotePath); } }

		public FileItem RemoteItem { get { return Get<FileItem>(ProgressKey.RemoteItem); } }

		public FileTransferIssueReaction PossibleReactions { get { return Get<FileTransferIssueReaction>(ProgressKey.PossibleReactions); } }

		public bool IsReactionPossible(FileTransferIssueReaction reaction)
		{
			return (PossibleReactions & reaction) == reaction;
		}

		public FileTransferIssueReaction Reaction
		{
			get { return Get<FileTransferIssueReaction>(ProgressKey.Reaction); }
			set
			{
				if (!IsReactionPossible(value))
					throw new ArgumentException("This reaction is not possible for this problem.", "value");
				Set(ProgressKey.Reaction, value);
			}
		}

		public FileOverwriteCondition OverwriteCondition
		{
			get { return Get<FileOverwriteCondition>(ProgressKey.OverwriteCondition); }
			set { Set(ProgressKey.OverwriteCondition, value); }
		}

		public string NewName
		{
			get { return Get<string>(ProgressKey.NewName); }
			set
			{
				char[] invalid = Get<char[]>(ProgressKey.InvalidFileNameChars);
				if (value != null && invalid != null && value.IndexOfAny(invalid) >= 0)
					throw new ArgumentException("The name contains invalid characters.", "value");
				Set(ProgressKey.NewName, value);
			}
		}
	}

	/// <summary>
	/// Progress of a multi-file transfer: the current file and the totals.
	/// </summary>
	[Serializable]
	public class FileTransferProgressEventArgs : TransferEventArgsBase
	{
		internal FileTransferProgressEventArgs(object data) : base(data)
		{
		}

		public FileTransferProgressState State { get { return Get<FileTransferProgressState>(ProgressKey.State); } }

		public FileItem Item { get { return Get<FileItem>(ProgressKey.Item); } }

		public long CurrentFileBytesTotal { get { return Get<long>(ProgressKey.CurrentFileBytesTotal); } }

		public long CurrentFileBytesTransferred { get { return Get<long>(ProgressKey.CurrentFileBytesTransferred); } }

		public int FilesTotal { get { return Get<int>(ProgressKey.FilesTotal); } }

		public int FilesProcessed { get { return Get<int>(ProgressKey.FilesProcessed); } }

		public int FilesTransferred { get { return Get<int>(ProgressKey.FilesTransferred); } }

		public long BytesTotal { get { return Get<long>(ProgressKey.BytesTotal); } }

		public long BytesTransferred { get { return Get<long>(ProgressKey.BytesTransferred); } }

		public long BytesPerSecond { get { return Get<long>(ProgressKey.BytesPerSecond); } }

		public double TotalPercentage { get { return Get<double>(ProgressKey.TotalPercent); } }
	}

	/// <summary>
	/// A directory being searched for the items of a multi-file operation.
	/// </summary>
	[Serializable]
	public class DirectoryTraversingEventArgs : TransferEventArgsBase
	{
		internal DirectoryTraversingEventArgs(object data) : base(data)
		{
		}

		public DirectoryScanningState State { get { return Get<DirectoryScanningState>(ProgressKey.State); } }

		public FileItem Item { get { return Get<FileItem>(ProgressKey.Item); } }

		public int FilesTotal { get { return Get<int>(ProgressKey.FilesTotal); } }

		public long BytesTotal { get { return Get<long>(ProgressKey.BytesTotal); } }
	}

	/// <summary>
	/// Progress of a multi-file delete.
	/// </summary>
	[Serializable]
	public class DeleteProgressChangedEventArgs : TransferEventArgsBase
	{
		internal DeleteProgressChangedEventArgs(object data) : base(data)
		{
		}

		public DeleteProgressState State { get { return Get<DeleteProgressState>(ProgressKey.State); } }

		public FileItem Item { get { return Get<FileItem>(ProgressKey.Item); } }

		public int FilesTotal { get { return Get<int>(ProgressKey.FilesTotal); } }

		public int FilesProcessed { get { return Get<int>(ProgressKey.FilesProcessed); } }
	}
}
