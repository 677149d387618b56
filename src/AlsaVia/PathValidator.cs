/*
 * Checks path arguments and throws ArgumentException in two cases. The first is a wildcard that
 * appears before the last separator. The second is a backward search mode whose path ends in a
 * separator or in a "." or ".." segment. Null or empty paths always pass. ValidatePath uses the
 * separators that include the volume character, while ValidatePathWithSeparators lets the caller
 * supply them.
 */
namespace AlsaVia
{
    internal static class PathValidator
    {
        public static void ValidatePath(string path, AlsaVia.FileSystem.SearchMode mode, string paramName)
        {
            Validate(path, mode, AlsaVia.PathUtilities.SeparatorsWithVolume, paramName);
        }

        public static void ValidatePathWithSeparators(string path, AlsaVia.FileSystem.SearchMode mode, char[] separators, string paramName)
        {
            Validate(path, mode, separators, paramName);
        }

        private static void Validate(string path, AlsaVia.FileSystem.SearchMode mode, char[] separators, string paramName)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            int wildcardIndex = path.IndexOfAny(AlsaVia.PathUtilities.WildcardChars);

            if (wildcardIndex >= 0)
            {
                int separatorIndex = PathSplitter.LastIndexOfAnyChar(path, separators);

                if (wildcardIndex < separatorIndex)
                {
                    throw new System.ArgumentException("Illegal use of wildcards in path.", paramName);
                }
            }

            // The flag is set when the last segment is empty, "." or "..". Each case below reads
            // the path from its end.
            if (mode == AlsaVia.FileSystem.SearchMode.RecurseBackward || mode == AlsaVia.FileSystem.SearchMode.Backward)
            {
                bool flag = false;
                int index = path.Length - 1;

                if (Contains<char>(separators, path[index]))
                {
                    flag = true;
                }
                else if (path[index] == '.')
                {
                    index--;
                    // Traces: "." (length 1) and ".." (length 2) are flagged, as are "x/." and
                    // "x/.."; "a." and "a.." pass because the character before the dots is not a
                    // separator.
                    switch (path.Length)
                    {
                        case 1:
                            flag = true;
                            break;
                        case 2:
                            if ((path[index] == '.' || Contains<char>(separators, path[index])))
                            {
                                flag = true;
                            }
                            break;
                        default:
                            if (Contains<char>(separators, path[index]))
                            {
                                flag = true;
                            }
                            else if (path[index] == '.')
                            {
                                flag = Contains<char>(separators, path[index - 1]);
                            }
                            break;
                    }
                }

                if (flag)
                {
                    throw new System.ArgumentException("Ambiguous usage of path and mode.", paramName);
                }
            }
        }

        /// <summary>
        /// A linear search with Array.IndexOf, used because the separators arrive as a plain char
        /// array.
        /// </summary>
        private static bool Contains<T>(T[] items, T value)
        {
            return System.Array.IndexOf<T>(items, value) >= 0;
        }
    }
}
