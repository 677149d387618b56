/*
 * Static helpers that translate ReplyCode values into scanning, delete and transfer progress
 * states, and string and path routines that FileSelector.ParsePattern and callers use to normalize
 * patterns and inspect separators, dot segments and wildcards.
 */
using System;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	internal static class PathUtilities2
	{
		/// <summary>
		/// Several reply codes may map to the same state; any code not listed throws
		/// ArgumentException.
		/// </summary>
		public static DirectoryScanningState ToScanningState(ReplyCode step)
		{
			switch (step)
			{
				case ReplyCode.Reply16:
					return DirectoryScanningState.StartRecursing;

				case ReplyCode.Reply17:
					return DirectoryScanningState.RecurseBackward;

				case ReplyCode.None:
					return DirectoryScanningState.Cancel;

				case ReplyCode.Reply1:
					return DirectoryScanningState.StartRecursing;

				case ReplyCode.Reply2:
					return DirectoryScanningState.Success;
			}
			throw new ArgumentException("Invalid BatchOperationStep to convert.", "step");
		}

		public static DeleteProgressState ToDeleteProgressState(ReplyCode step)
		{
			switch (step)
			{
				case ReplyCode.Reply4:
					return DeleteProgressState.StartFile;

				case ReplyCode.Reply9:
					return DeleteProgressState.StartDirectoryBackward;

				case ReplyCode.None:
					return DeleteProgressState.SkipDirectory;

				case ReplyCode.Reply14:
					return DeleteProgressState.Success;

				case ReplyCode.Reply15:
					return DeleteProgressState.Success;

				case ReplyCode.Reply20:
					return DeleteProgressState.Retrying;
			}
			throw new ArgumentException("Invalid BatchOperationStep to convert.", "step");
		}

		public static FileTransferProgressState ToTransferProgressState(ReplyCode step)
		{
			switch (step)
			{
				case ReplyCode.Reply4:
					return FileTransferProgressState.InitializingTransfer;

				case ReplyCode.Reply6:
					return FileTransferProgressState.TransferComplete;

				case ReplyCode.Reply20:
					return FileTransferProgressState.Retrying;

				case ReplyCode.None:
					return FileTransferProgressState.Skipping;

				case ReplyCode.Reply13:
					return FileTransferProgressState.TransferringData;

				case ReplyCode.Reply9:
					return FileTransferProgressState.Retrying;
			}
			throw new ArgumentException("Invalid BatchOperationStep to convert.", "step");
		}

		/// <summary>
		/// Replaces repeatedly until a pass leaves the length unchanged, so "***" with "**"→"*"
		/// goes "***"→"**"→"*"; with a same-length newValue the text is returned as given.
		/// </summary>
		public static string ReplaceAll(string text, string oldValue, string newValue)
		{
			string replaced;
			while (text.Length != ((replaced = text.Replace(oldValue, newValue)).Length))
			{
				text = replaced;
			}
			return text;
		}

		/// <summary>
		/// Empty text yields false instead of an index error.
		/// </summary>
		public static bool StartsWithAny(string text, params char[] chars)
		{
			if (text.Length == 0)
			{
				return false;
			}
			return PathUtilities2.ContainsCharAt(text, 0, chars);
		}

		public static bool EndsWithAny(string text, params char[] chars)
		{
			if (text.Length == 0)
			{
				return false;
			}
			return PathUtilities2.ContainsCharAt(text, text.Length - 1, chars);
		}

		/// <summary>
		/// Index must lie inside text; an out-of-range index throws.
		/// </summary>
		public static bool ContainsCharAt(string text, int index, params char[] chars)
		{
			return Array.IndexOf<char>(chars, text[index]) >= 0;
		}

		/// <summary>
		/// Rewrites every alternate separator as separators[0], then for drive-relative local paths
		/// expands "C:" to its full path and "C:foo" to that full path combined with "foo";
		/// "C:\foo" is left alone. The path must be non-empty, since its last character is read.
		/// </summary>
		public static string NormalizePath(string path, char[] separators, bool expandDriveRelative, out bool endsWithSeparator, out bool endsWithDot)
		{
			char separator = separators[0];
			for (int i = 1; i < separators.Length; i++)
			{
				path = path.Replace(separators[i], separator);
			}
			if (expandDriveRelative && path.Length > 1 && char.IsLetter(path[0]) && path[1] == PathUtilities.VolumeSeparator)
			{
				if (path.Length == 2)
				{
					path = LocalFileHelper.ToFullPath(path);
				}
				else if (path[2] != separator)
				{
					path = System.IO.Path.Combine(LocalFileHelper.ToFullPath(path.Substring(0, 2)), path.Remove(0, 2));
				}
			}
			endsWithSeparator = (path[path.Length - 1] == separator);
			string trimmed = path.Trim(new char[]
			{
				separator
			});
			// After outer separators are trimmed, a dot segment is ".", "..", or a trailing "/."
			// or "/.."; "a/b/.." sets endsWithDot, "a/b.." does not.
			switch (trimmed.Length)
			{
				case 0:
					endsWithDot = false;
					break;
				case 1:
					endsWithDot = (trimmed[0] == '.');
					break;
				case 2:
					endsWithDot = trimmed.Equals("..", StringComparison.Ordinal);
					break;
				default:
					endsWithDot = (trimmed.EndsWith(string.Concat(new object[]
					{
						separator,
						"."
					}), StringComparison.Ordinal) || trimmed.EndsWith(string.Concat(new object[]
					{
						separator,
						".."
					}), StringComparison.Ordinal));
					break;
			}
			return path;
		}

		/// <summary>
		/// Without drive expansion, reports whether the path ends in a separator or a dot segment.
		/// </summary>
		public static bool EndsWithDotSegment(string path, char[] separators)
		{
			bool endsWithSeparator;
			bool endsWithDot;
			PathUtilities2.NormalizePath(path, separators, false, out endsWithSeparator, out endsWithDot);
			return endsWithSeparator || endsWithDot;
		}

		public static bool HasWildcardBeforeSeparator(string path, char[] separators)
		{
			int wildcardIndex = path.IndexOfAny(PathUtilities.WildcardChars);
			int separatorIndex = PathSplitter.LastIndexOfAnyChar(path, separators);
			return wildcardIndex >= 0 && wildcardIndex < separatorIndex;
		}
	}
}
