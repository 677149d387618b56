/*
 * Checks path arguments and throws ArgumentException, naming the given parameter, when a path
 * misuses wildcards or ends ambiguously in a backward search mode. Both public methods forward to
 * one shared check. They differ only in whether the separators come from
 * LibraryInitializer.PathSeparators or from the caller. A null or empty path is accepted without
 * any check.
 */
using System;

using AlsaVia.FileSystem;


namespace AlsaVia
{
    internal static class PathArgumentValidator
    {
        public static void ValidatePath(string path, SearchMode mode, string paramName)
        {
            ValidatePathCore(path, mode, LibraryInitializer.PathSeparators, paramName);
        }

        
        public static void ValidatePathWithSeparators(string path, SearchMode mode, char[] separators, string paramName)
        {
            ValidatePathCore(path, mode, separators, paramName);
        }
        

        private static void ValidatePathCore(string path, SearchMode mode, char[] separators, string paramName)
        {
            // Returning here also keeps path[path.Length - 1] further down from indexing an empty
            // string.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Wildcards are allowed only in the last segment. If the first wildcard sits before
            // the last separator, it lies in a directory segment and the call throws. With no
            // separator, LastIndexOfAny returns -1, so any wildcard position passes.
            int wildcardIndex = path.IndexOfAny(LibraryInitializer.WildcardChars);
            
            if (wildcardIndex >= 0)
            {
                int separatorIndex = path.LastIndexOfAny(separators);
                
                if (wildcardIndex < separatorIndex)
                {
                    throw new ArgumentException("Illegal use of wildcards in path.", paramName);
                }
            }

            // In Backward or RecurseBackward mode, a path ending in a separator or in a "." or ".."
            // segment counts as ambiguous and throws. "a/", ".", "..", "a/." and "a/.." all fail,
            // while "a." and "..." pass.
            if (mode == SearchMode.Backward || mode == SearchMode.RecurseBackward)
            {
                bool ambiguous = false;
                int index = path.Length - 1;
                if (Contains(separators, path[index]))
                {
                    ambiguous = true;
                }
                else if (path[index] == '.')
                {
                    index--;
                    // Length one means the path is just "."; length two is split out so the later
                    // path[index - 1] never reads index -1.
                    if (path.Length == 1)
                    {
                        ambiguous = true;
                    }
                    else if (path.Length == 2)
                    {
                        if (path[index] == '.' || Contains(separators, path[index]))
                        {
                            ambiguous = true;
                        }
                    }
                    else if (Contains(separators, path[index]))
                    {
                        ambiguous = true;
                    }
                    else if (path[index] == '.')
                    {
                        // Here the path ends in ".." and is at least three long, so "a/.." throws
                        // while "a.." passes.
                        ambiguous = Contains(separators, path[index - 1]);
                    }
                }
                if (ambiguous)
                {
                    throw new ArgumentException("Ambiguous usage of path and mode.", paramName);
                }
            }
        }


        /// <summary>
        /// Array.IndexOf uses default equality for T, so for a char array this is an exact
        /// character match.
        /// </summary>
        private static bool Contains<T>(T[] items, T value)
        {
            return Array.IndexOf(items, value) >= 0;
        }
    }
}
