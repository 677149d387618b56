using System;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    /// <summary>
    /// Provides string-related utilities.
    /// </summary>
    static class PathValidator
    {
        /// <summary>
        /// Checks whether a specified path makes proper use of <see cref="SearchMode"/> values and throws an exception accordingly.
        /// </summary>
        /// <remarks>With <see cref="SearchMode"/> values such as <see cref="SearchMode.MatchFilesDeep"/> and <see cref="SearchMode.MatchFilesShallow"/>,
        /// a path that ends with a path segment separator, or with a "." or ".." segment, is ambiguous as to whether it names a file or a directory;
        /// an <see cref="ArgumentException"/> is thrown if such ambiguity is found.
        /// <para/>
        /// The method also ensures no wildcard appears before the last path segment separator; <see cref="ArgumentException"/> is thrown
        /// whenever such an issue is detected.
        /// </remarks>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="traversalMode">Specifies the path traversal mode that should accompany the path.</param>
        /// <param name="paramName">Name of the parameter corresponding to <paramref name="path"/>.</param>
        public static void ValidatePath(string path, SearchMode traversalMode, string paramName)
        {
            Validate(path, traversalMode, Utilities.PathSeparatorsWithVolume, paramName);
        }

        public static void ValidatePathWithSeparators(string path, SearchMode traversalMode, char[] separators, string paramName)
        {
            Validate(path, traversalMode, separators, paramName);
        }

        private static void Validate(string path,
            SearchMode traversalMode, char[] separators, string paramName)
        {
            // Null or empty paths are accepted without checks; the ambiguity test below relies on
            // this, since it reads the last character.
            if (string.IsNullOrEmpty(path))
                return;

            int i = path.IndexOfAny(Utilities.WildcardChars);

            if (i >= 0)
            {
                // Let's check whether the wildcard char is not part of a volume or directory/file path first
                int pathSegmentSeparatorIndex = PathUtility.smethod_1(path, separators);

                if (i < pathSegmentSeparatorIndex)
                    throw new ArgumentException("Illegal use of wildcards in path.", paramName);
            }

            // Make sure there is no ambiguity with original path, for instance if path is "dir1/dir2/./"
            // and mode is MatchDeep, then it's ambiguous to the underlying system as to whether the
            // path refers to a file ("dir2") or directory ("dir2") with respect to the right-most path
            // segment, and with respect to how the resulting segments will be appended from that point.

            if (traversalMode == SearchMode.MatchFilesDeep ||
                traversalMode == SearchMode.MatchFilesShallow)
            {
                bool isAmbiguous = false;

                int index = path.Length - 1;

                // A trailing separator, as in "dir/", leaves it unclear whether the last segment
                // names a file or a directory.
                if (System.Array.IndexOf(separators, path[index]) >= 0)
                {
                    isAmbiguous = true;
                }
                else if (path[index] == '.')
                {

                    // index now points at the character just before the trailing '.'.
                    --index;

                    // Length is at least 1 here, so case 0 is never reached; case 1 is the bare
                    // ".".
                    switch (path.Length)
                    {
                        case 0:
                        case 1:
                            // "." or ".."
                            isAmbiguous = true;
                            break;
                        case 2:
                            // Catches ".." and a separator followed by ".", such as "/.".
                            if (path[index] == '.' || System.Array.IndexOf(separators, path[index]) >= 0)
                                isAmbiguous = true;
                            break;
                        default:
                            // Longer paths are ambiguous when they end in a "." or ".." segment,
                            // e.g. "a/." or "a/.."; "a.." or "file." pass.
                            if (System.Array.IndexOf(separators, path[index]) >= 0)
                                isAmbiguous = true;
                            else if (path[index] == '.')
                                isAmbiguous = System.Array.IndexOf(separators, path[index - 1]) >= 0;
                            break;
                    }
                }

                if (isAmbiguous)
                {
                    throw new ArgumentException("Ambiguous usage of path and mode.", paramName);
                }
            }
        }
    }
}
