/*
 * Static helpers for transfer code. They map a TransferStep to the matching scanning, delete or
 * file-transfer state, throwing ArgumentException for steps a map does not cover. They repeat a
 * string replacement until the length stops changing and test a string's first or last character.
 * They also rewrite a path to one separator character, optionally resolving a bare drive letter,
 * and report whether it ends in a separator or a "." / ".." segment.
 */
using System;
using System.Collections.Generic;
using AlsaVia.FileSystem;
using System.IO;

namespace AlsaVia {
	static class FileSystemHelpers {
		public static DirectoryScanningState ToDirectoryScanningState(TransferStep step) {
			switch (step) {
				case TransferStep.StartRecursing:
					return DirectoryScanningState.StartRecursing;
				case TransferStep.RecurseBackward:
					return DirectoryScanningState.RecurseBackward;
				case TransferStep.Success:
					return DirectoryScanningState.Success;
				case TransferStep.Failure:
					return DirectoryScanningState.Failure;
				case TransferStep.Cancel:
					return DirectoryScanningState.Cancel;
				default:
					throw new ArgumentException("Invalid BatchOperationStep to convert.", "step");
			}
		}

		public static DeleteProgressState ToDeleteProgressState(TransferStep step) {
			switch (step) {
				case TransferStep.Success:
					return DeleteProgressState.Success;
				case TransferStep.StartFile:
					return DeleteProgressState.StartFile;
				case TransferStep.StartDirectoryBackward:
					return DeleteProgressState.StartDirectoryBackward;
				case TransferStep.Retry:
					return DeleteProgressState.Retrying;
				case TransferStep.DirectoryNotEmpty:
					return DeleteProgressState.DirectoryNotEmpty;
				case TransferStep.Skip:
					return DeleteProgressState.SkipDirectory;
				default:
					throw new ArgumentException("Invalid BatchOperationStep to convert.", "step");
			}
		}

		public static FileTransferProgressState ToFileTransferProgressState(TransferStep step) {
			switch (step) {
				case TransferStep.Success:
					return FileTransferProgressState.TransferComplete;
				case TransferStep.StartFile:
					return FileTransferProgressState.InitializingTransfer;
				case TransferStep.TransferData:
					return FileTransferProgressState.TransferringData;
				case TransferStep.Retry:
					return FileTransferProgressState.Retrying;
				// Both Success and CompleteFile map to TransferComplete.
				case TransferStep.CompleteFile:
					return FileTransferProgressState.TransferComplete;
				case TransferStep.Skip:
					return FileTransferProgressState.Skipping;
				default:
					throw new ArgumentException("Invalid BatchOperationStep to convert.", "step");
			}
		}

		public static string ReplaceAll(string value, string oldValue, string newValue) {
			string text = value.Replace(oldValue, newValue);
			// Replacing again while the length changes collapses runs a single pass leaves.
			// ReplaceAll("***", "**", "*") gives "**" after the first pass and "*" after the
			// second, then stops because the length no longer changes.
			while (text.Length != value.Length) {
				value = text;
				text = value.Replace(oldValue, newValue);
			}
			return value;
		}

		public static bool StartsWithAny(string value, params char[] chars) {
			if (value.Length == 0)
				return false;
			return IsCharAt(value, 0, chars);
		}

		public static bool EndsWithAny(string value, params char[] chars) {
			if (value.Length == 0)
				return false;
			return IsCharAt(value, value.Length - 1, chars);
		}

		/// <summary>
		/// No bounds check is made here; StartsWithAny and EndsWithAny guard against an empty
		/// string before calling.
		/// </summary>
		public static bool IsCharAt(string value, int index, params char[] chars) {
			return Array.IndexOf(chars, value[index]) >= 0;
		}

		public static string NormalizePath(string path, char[] separators, bool resolveDrive, out bool endsWithSeparator, out bool endsWithDot) {
			// The first separator becomes the canonical one, and every other separator is replaced
			// by it. The path must be non-empty, since its last character is read below.
			char c = separators[0];
			int index = 1;
			while (index < separators.Length) {
				path = path.Replace(separators[index], c);
				index++;
			}
			// "C:" alone becomes its full path. "C:dir", with no separator after the colon,
			// becomes the full path of "C:" combined with "dir". "C:/dir" in canonical form is
			// left as is.
			if (resolveDrive && path.Length > 1 && char.IsLetter(path[0]) && path[1] == LibraryInitializer.VolumeSeparator) {
				if (path.Length == 2)
					path = FileHelper.GetFullPathSafe(path);
				else {
					if (path[2] != c) {
						path = Path.Combine(FileHelper.GetFullPathSafe(path.Substring(0, 2)), path.Remove(0, 2));
					}
				}
			}
			// This flag is taken before trimming, so "a/b/" reports a trailing separator.
			endsWithSeparator = path[path.Length - 1] == c;
			string text = path;
			char[] trimChars = new char[1];
			trimChars[0] = c;
			string trimmed = text.Trim(trimChars);
			// Separators are trimmed from both ends before the dot test. For example, "." and ".."
			// give true, "a/./" trims to "a/." and gives true, and "a." gives false because the
			// dot does not follow a separator.
			switch (trimmed.Length) {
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
					endsWithDot = (trimmed.EndsWith(c + ".", StringComparison.Ordinal) || trimmed.EndsWith(c + "..", StringComparison.Ordinal));
					break;
			}
			return path;
		}

		public static bool EndsWithDirectoryMarker(string path, char[] separators) {
			bool endsWithSeparator;
			bool endsWithDot;
			// The normalized path is discarded; only the two flags are used.
			NormalizePath(path, separators, false, out endsWithSeparator, out endsWithDot);
			return endsWithSeparator || endsWithDot;
		}

		public static bool HasWildcardBeforeSeparator(string path, char[] separators) {
			int wildcardIndex = path.IndexOfAny(LibraryInitializer.WildcardChars);
			int separatorIndex = path.LastIndexOfAny(separators);
			return wildcardIndex >= 0 && wildcardIndex < separatorIndex;
		}
	}
}
