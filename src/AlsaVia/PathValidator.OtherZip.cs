/*
 * Checks a path argument before a search and throws ArgumentException, naming the given parameter.
 * It throws when wildcards appear before the final path segment, or when a files-first or
 * directories-first search is given a path that can only mean a directory.
 */
using System;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	static class PathValidator
	{
		public static void Validate(string path, SearchMode mode, string paramName)
		{
			PathValidator.ValidateCore(path, mode, PathChars.DirectorySeparators, paramName);
		}

		public static void ValidateWithSeparators(string path, SearchMode mode, char[] separators, string paramName)
		{
			PathValidator.ValidateCore(path, mode, separators, paramName);
		}

		static void ValidateCore(string path, SearchMode mode, char[] separators, string paramName)
		{
			// Null or empty paths pass without any check.
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			int wildcardIndex = path.IndexOfAny(PathChars.Wildcards);
			if (wildcardIndex >= 0)
			{
				int separatorIndex = PathHelper.LastIndexOfSeparator(path, separators);
				if (wildcardIndex < separatorIndex)
				{
					throw new ArgumentException("Illegal use of wildcards in path.", paramName);
				}
			}
			if (mode == SearchMode.MatchFilesFirst || mode == SearchMode.MatchDirectoriesFirst)
			{
				// A path is ambiguous when it ends with a separator or its last segment is "." or
				// "..", as in ".", "..", "a/." or "a/.."; "a." and "a.." are not ambiguous.
				bool ambiguous = false;
				int last = path.Length - 1;
				if (PathValidator.Contains<char>(separators, path[last]))
				{
					ambiguous = true;
				}
				else if (path[last] == '.')
				{
					last--;
					switch (path.Length)
					{
					case 1:
						ambiguous = true;
						break;
					case 2:
						if (path[last] == '.' || PathValidator.Contains<char>(separators, path[last]))
						{
							ambiguous = true;
						}
						break;
					default:
						if (PathValidator.Contains<char>(separators, path[last]))
						{
							ambiguous = true;
						}
						else if (path[last] == '.')
						{
							ambiguous = PathValidator.Contains<char>(separators, path[last - 1]);
						}
						break;
					}
				}
				if (ambiguous)
				{
					throw new ArgumentException("Ambiguous usage of path and mode.", paramName);
				}
			}
		}

		static bool Contains<T>(T[] items, T item)
		{
			return Array.IndexOf<T>(items, item) >= 0;
		}
	}
}
