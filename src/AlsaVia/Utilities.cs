using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Reflection;

namespace AlsaVia
{
    /// <summary>
    /// Provides various functionality, non-visible to assemblies using this module.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Initializes the separator and file name character arrays.
        /// </summary>
        static Utilities()
        {
            // Cached once, since the list depends only on the platform.
            invalidFileNameChars = GetInvalidFileNameChars();

            // On platforms where both separators are the same character, only one is kept so the
            // arrays hold distinct characters.
            if (DirectorySeparator == AltDirectorySeparator)
            {
                PathSeparators = new char[] { DirectorySeparator };
                PathSeparatorsWithVolume = new char[] { DirectorySeparator, VolumeSeparator };
            }
            else
            {
                PathSeparators = new char[] { DirectorySeparator, AltDirectorySeparator };
                PathSeparatorsWithVolume = new char[] { DirectorySeparator, AltDirectorySeparator, VolumeSeparator };
            }
        }

        #region Path related methods

        /// <summary>
        /// Array of chars of the returned value of the Path.GetInvalidFileNameChars() method.
        /// </summary>
        private static char[] invalidFileNameChars;

        /// <summary>
        /// Gets CultureInfo.InvariantCulture.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return CultureInfo.InvariantCulture; }
        }

        /// <summary>
        /// Converts a file name wildcard pattern to a regular expression.
        /// </summary>
        /// <param name="pattern">Pattern to convert.</param>
        /// <param name="caseSensitive">If true, the regular expression should be created for case sensitive match.</param>
        /// <returns>Created regular expression.</returns>
        public static Regex CreateWildcardRegex(string pattern, bool caseSensitive)
        {
            return BuildWildcardRegex(pattern, caseSensitive, true, true);
        }

        /// <summary>
        /// Converts a wildcard pattern to a regular expression.
        /// </summary>
        /// <param name="pattern">Pattern to convert.</param>
        /// <param name="caseSensitive">If true, the regular expression should be created for case sensitive match.</param>
        /// <param name="matchStart">Indicates whether or not the RegEx created should begin with a ^.</param>
        /// <param name="matchEnd">Indicates whether or not the RegEx created should end with a $.</param>
        /// <returns>Created regular expression.</returns>
        public static Regex BuildWildcardRegex(string pattern, bool caseSensitive, bool matchStart, bool matchEnd)
        {
            // Create regular expression options.
            RegexOptions options;

            if (caseSensitive)
            {
                options = RegexOptions.None;
            }
            else
            {
                options = RegexOptions.IgnoreCase;
            }

            // Escape the pattern to regular expression syntax.
            // Handle wildcards.
            pattern = Regex.Escape(pattern);
            // Escape turns * and ? into \* and \?, so these replacements act only on wildcards and
            // every other character stays literal; for example "a*.txt" becomes "a.*\.txt".
            pattern = pattern.Replace("\\*", ".*").Replace("\\?", ".");

            // Without the anchors the pattern matches anywhere inside the input, so "*.txt" would
            // also match "a.txt.bak".
            if (matchStart)
            {
                pattern = "^" + pattern;
            }

            if (matchEnd)
            {
                pattern = pattern + "$";
            }

            return new Regex(pattern, options);
        }

        /// <summary>
        /// Removes directory separators from the end of the path.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>File path without directory separators at the end.</returns>
        public static string TrimTrailingSeparators(string path)
        {
            // Trimming a separator-only path such as "///" leaves nothing, so the root separator
            // is returned instead of an empty string.
            path = path.TrimEnd(PathSeparators);
            if (path.Length == 0)
            {
                path = DirectorySeparator.ToString();
            }

            return path;
        }

        /// <summary>
        /// Validates arguments of a reading method, which uses a byte array buffer.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        /// <param name="offset">Buffer offset to read to.</param>
        /// <param name="count">Number of bytes to read.</param>
        public static void ValidateBufferRange(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // An offset equal to the buffer length is allowed so that a zero count at the end is
            // valid.
            if ((offset < 0) || (offset > buffer.Length))
            {
                throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count is negative.");
            }

            // Following checks eliminate all possibilities to reach frameworks specific behaviour.
            int end = offset + count;
            // Catch overflows.
            if ((end < 0) || (end > buffer.Length))
            {
                throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
            }
        }

        #endregion // Path related methods

        #region Assembly version methods

        /// <summary>
        /// Gets version of the assembly.
        /// </summary>
        /// <param name="assembly">Assembly to get version of.</param>
        /// <returns>Version of the assembly.</returns>
        public static Version GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            return assembly.GetName().Version;
        }

        /// <summary>
        /// Gets version of the assembly containing the type.
        /// </summary>
        /// <param name="type">Type to get assembly of and its version.</param>
        /// <returns>Version of an assembly containing the type.</returns>
        public static Version GetTypeAssemblyVersion(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // AssemblyQualifiedName looks like:
            // Namespace.TypeName, AssemblyName, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null
            string qualifiedName = type.AssemblyQualifiedName;

            // Searches for "ersion=" without the leading letter; 7 is the length of that text, so
            // start then points at the version digits.
            int start = qualifiedName.IndexOf("ersion=");
            if (start < 0)
            {
                return new Version();
            }

            start = start + 7;
            int end = qualifiedName.IndexOf(",", start);
            // Checks start rather than end; when no comma follows, end is -1 and Substring throws.
            if (start < 0)
            {
                return new Version();
            }

            // Version parsing throws FormatException for text that is not a version.
            string versionText = qualifiedName.Substring(start, end - start).Trim();
            return new Version(versionText);
        }

        /// <summary>
        /// Gets version of the assembly containing this module.
        /// </summary>
        /// <returns>Version of an assembly containing this module.</returns>
        public static Version GetLibraryVersion()
        {
            return GetTypeAssemblyVersion(typeof(Utilities));
        }
        #endregion

        #region Framework compatibility


        /// <summary>
        /// Check if the current runtime is supported and in case it is not, throws a NotSupportedException.
        /// </summary>
        public static void CheckPlatformSupport()
        {
            string message = string.Format(Culture, "This component has been compiled for {0}. Please use assemblies compiled for your platform.", TargetFrameworkName);
            PlatformID platform = System.Environment.OSVersion.Platform;

            // Unsupported core library on Unix.
            bool unsupportedRuntime = (platform == System.PlatformID.Unix) && (RuntimeVersion.ToString() == "2.0.5.0");

            // Windows CE platform or an unsupported runtime.
            if ((platform == PlatformID.WinCE) || unsupportedRuntime)
            {
                throw new NotSupportedException(message);
            }
        }

        #endregion

        #region Common methods

        /// <summary>
        /// Gets a value denoting the current operating environment and .Net Framework version for which the library code was compiled.
        /// </summary>
        public static string TargetFrameworkName
        {
            get
            {
                return ".NET Framework 2.0/3.x and Mono";
            }
        }

        #endregion

        #region Enviroment-specific methods

        /// <summary>
        /// Get the local configuration newline characters.
        /// </summary>
        public static string NewLine
        {
            get { return System.Environment.NewLine; }
        }

        /// <summary>
        /// Get the local configuration directory separator.
        /// </summary>
        public static char DirectorySeparator
        {
            get { return System.IO.Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// Get the local configuration directory alternative separator.
        /// </summary>
        public static char AltDirectorySeparator
        {
            get { return System.IO.Path.AltDirectorySeparatorChar; }
        }

        /// <summary>
        /// Get the local configuration volume separator.
        /// </summary>
        public static char VolumeSeparator
        {
            get { return System.IO.Path.VolumeSeparatorChar; }
        }

        /// <summary>
        /// Array of the distinct local directory separators.
        /// </summary>
        public static readonly char[] PathSeparators;

        /// <summary>
        /// Array of the distinct local directory separators and the volume separator.
        /// </summary>
        public static readonly char[] PathSeparatorsWithVolume;

        /// <summary>
        /// Array of slash and backslash separators.
        /// </summary>
        public static readonly char[] SlashSeparators = new char[] { '/', '\\' };

        /// <summary>
        /// Array of wildcard characters.
        /// </summary>
        public static readonly char[] WildcardChars = new char[] { '*', '?' };

        /// <summary>
        /// Gets the list of chars, which should not be used in file names.
        /// </summary>
        /// <returns>Character array.</returns>
        public static char[] GetInvalidFileNameChars()
        {
            return Path.GetInvalidFileNameChars();
        }
        #endregion

        #region Filename methods

        /// <summary>
        /// Checks whether string contains no characters that are invalid in file names.
        /// </summary>
        /// <param name="value">String to test.</param>
        /// <returns>Whether the string contains no invalid file name characters.</returns>
        public static bool IsValidFileName(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            return value.IndexOfAny(invalidFileNameChars) < 0;
        }

        /// <summary>
        /// Gets absolute path from absolute or relative path using current path.
        /// </summary>
        /// <param name="path">Absolute or relative path.</param>
        /// <param name="currentPath">Absolute path.</param>
        /// <param name="separators">List of directory separators.</param>
        /// <returns>Absolute path.</returns>
        public static string ResolvePath(string path, string currentPath, char[] separators)
        {
            return ResolvePathWithOptions(path, currentPath, separators, false, false);
        }

        /// <summary>
        /// Gets absolute path from absolute or relative path using current path.
        /// </summary>
        /// <param name="path">Absolute or relative path.</param>
        /// <param name="currentPath">Absolute path.</param>
        /// <param name="separators">List of directory separators.</param>
        /// <param name="resolveTraversal">Resolve path traversal symbols (. and ..) instead of keeping them.</param>
        /// <param name="keepTrailingSeparator">Keep trailing directory separator, if exists.</param>
        /// <returns>Absolute path.</returns>
        public static string ResolvePathWithOptions(string path, string currentPath, char[] separators, bool resolveTraversal, bool keepTrailingSeparator)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (currentPath == null)
            {
                throw new ArgumentNullException("currentPath");
            }

            if (currentPath.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "currentPath");
            }

            if (separators == null)
            {
                throw new ArgumentNullException("separators");
            }

            if (separators.Length == 0)
            {
                throw new ArgumentException("Array cannot be empty.", "separators");
            }

            // Empty path refers to the current path.
            if (path.Length == 0)
            {
                return currentPath;
            }

            if (Array.IndexOf(separators, path[0]) >= 0)
            {
                return NormalizePath(path, separators, resolveTraversal, keepTrailingSeparator);
            }

            // A relative path is joined onto currentPath with the first separator and then
            // normalized.
            return NormalizePath(currentPath + separators[0] + path, separators, resolveTraversal, keepTrailingSeparator);
        }

        /// <summary>
        /// Gets normalized file path.
        /// </summary>
        /// <param name="path">Absolute or relative file path to resolve.</param>
        /// <param name="separators">List of directory separators.</param>
        /// <param name="resolveTraversal">Resolve path traversal symbols (. and ..) instead of keeping them.</param>
        /// <param name="keepTrailingSeparator">Keep trailing directory separator, if exists.</param>
        /// <returns>Normalized absolute or relative file path.</returns>
        public static string NormalizePath(string path, char[] separators, bool resolveTraversal, bool keepTrailingSeparator)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "path");
            }

            if (separators == null)
            {
                throw new ArgumentNullException("separators");
            }

            if (separators.Length == 0)
            {
                throw new ArgumentException("Array cannot be empty.", "separators");
            }

            string separator = separators[0].ToString();
            bool isAbsolute = Array.IndexOf(separators, path[0]) >= 0;

            // Remember the initial path size to detect trailing separator.
            int originalLength = path.Length;
            // Trimming first lets the trailing separator be detected by the length change and
            // keeps an empty last segment out of the split.
            path = path.TrimEnd(separators);
            // A path made only of separators normalizes to the root.
            if (path.Length == 0)
            {
                return separator;
            }

            bool hasTrailingSeparator = keepTrailingSeparator && (path.Length < originalLength);

            // Level of parent directory references (..).
            int parentLevel = 0;

            // Resolved path factors.
            List<string> parts = new List<string>();
            string[] segments = path.Split(separators);

            for (int index = 0; index < segments.Length; index++)
            {
                switch (segments[index])
                {
                    // Empty segments from doubled or leading separators are dropped, so "a//b"
                    // becomes "a/b".
                    case "":
                        continue;

                    case ".":
                        if (!resolveTraversal)
                        {
                            parts.Add(segments[index]);
                        }

                        continue;

                    case "..":
                        if (!resolveTraversal)
                        {
                            parts.Add(segments[index]);
                        }
                        else
                        {
                            if (parts.Count > 0)
                            {
                                // ".." removes the previous component; for example "a/b/../c"
                                // resolves to "a/c".
                                parts.RemoveAt(parts.Count - 1);
                            }
                            else
                            {
                                // A ".." with nothing left to remove is counted, to be restored in
                                // front of a relative path.
                                parentLevel++;
                            }
                        }
                        continue;

                    default:
                        parts.Add(segments[index]);
                        break;
                }
            }

            // For absolute paths the surplus ".." segments are discarded, so "/../a" resolves to
            // "/a".
            if (!isAbsolute)
            {
                for (int level = 0; level < parentLevel; level++)
                {
                    parts.Insert(level, "..");
                }
            }

            if (parts.Count == 0)
            {
                if (isAbsolute)
                {
                    return separator;
                }
                else
                {
                    // A relative path that resolves to nothing becomes ".", for example "a/..".
                    path = ".";
                }
            }
            else if (parts.Count == 1)
            {
                path = parts[0];
            }
            else
            {
                path = string.Join(separator, parts.ToArray());
            }

            if (isAbsolute)
            {
                path = separator + path;
            }

            if (hasTrailingSeparator)
            {
                return path + separator;
            }

            return path;
        }

        #endregion
        #region Time comparison

        /// <summary>
        /// Compares two date-time values given the desired time precision.
        /// </summary>
        /// <param name="value1">Object to compare.</param>
        /// <param name="value2">Object to compare to.</param>
        /// <param name="granularity">Granularity of the check (less is more precise).</param>
        /// <returns>Comparison value.</returns>
        public static int? CompareTimes(DateTime? value1, DateTime? value2, TimeComparisonType granularity)
        {
            if (value1.HasValue && value2.HasValue)
            {
                DateTime left = value1.Value;
                DateTime right = value2.Value;

                // Do not compare local time to UTC.
                if ((left.Kind != DateTimeKind.Unspecified) && (right.Kind != DateTimeKind.Unspecified) && (left.Kind != right.Kind))
                {
                    left = left.ToUniversalTime();
                    right = right.ToUniversalTime();
                }

                switch (granularity)
                {
                    case TimeComparisonType.Days:
                    {
                        left = left.Date;
                        right = right.Date;
                        break;
                    }

                    case TimeComparisonType.Seconds:
                    {
                        left = new DateTime(left.Year, left.Month, left.Day, left.Hour, left.Minute, left.Second);
                        right = new DateTime(right.Year, right.Month, right.Day, right.Hour, right.Minute, right.Second);
                        break;
                    }

                    case TimeComparisonType.TwoSeconds:
                    {
                        // Clearing the lowest bit rounds the seconds down to even, for example 37
                        // becomes 36, so times one second apart around an odd second count as
                        // equal.
                        left = new DateTime(left.Year, left.Month, left.Day, left.Hour, left.Minute, (left.Second & ~0x01));
                        right = new DateTime(right.Year, right.Month, right.Day, right.Hour, right.Minute, (right.Second & ~0x01));
                        break;
                    }

                    case TimeComparisonType.None:
                    {
                        break;
                    }

                    default:
                    {
                        throw ArgumentErrors.smethod_1("granularity", granularity, "Invalid enum value.");
                    }
                }

                return left.CompareTo(right);
            }

            // Null when either value is missing, so callers must handle an unknown result.
            return null;
        }

        #endregion // Time comparison

        #region Version methods

        /// <summary>
        /// Determines whether the current operational system is Unix.
        /// </summary>
        /// <returns>true, if the current operational system is Unix; otherwise, false.</returns>
        public static bool IsUnixLike
        {
            get
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        return true;

                    default:
                        return false;
                }
            }
        }

        #endregion // Version methods

        #region Mono methods

        /// <summary>
        /// Cached value of the GetMonoMajorVersion method.
        /// </summary>
        private static int monoMajorVersion = 0;

        /// <summary>
        /// Gets major version of the Mono platform.
        /// May return null, if the mono platform could not be detected or is not in use.
        /// </summary>
        /// <returns>Major version of the platform.</returns>
        public static int? GetMonoMajorVersion()
        {
            int majorVersion = monoMajorVersion;

            // 0 means not yet probed; -1 caches a failed probe so reflection runs only once.
            if (majorVersion == 0)
            {
                majorVersion = -1;

                try
                {
                    // Reflection is used so the code runs on runtimes without the Mono.Runtime
                    // type.
                    Type runtimeType = Type.GetType("Mono.Runtime", false);

                    if (runtimeType != null)
                    {
                        MethodInfo displayNameMethod = runtimeType.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

                        if (displayNameMethod != null)
                        {
                            string displayName = displayNameMethod.Invoke(null, null) as string;

                            if (displayName != null)
                            {
                                int spaceIndex = displayName.IndexOf(' ');

                                // The display name is expected to start with a version followed by
                                // a space; the version text before the space is parsed.
                                if (spaceIndex > 1)
                                {
                                    Version monoVersion = new Version(displayName.Substring(0, spaceIndex));
                                    majorVersion = monoVersion.Major;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                monoMajorVersion = majorVersion;
            }

            if (majorVersion < 0)
            {
                return null;
            }

            return majorVersion;
        }

        #endregion // Mono methods

        #region Core library info

        /// <summary>
        /// Cached value of the RuntimeVersion property.
        /// </summary>
        private static Version runtimeVersion = null;

        /// <summary>
        /// Only empty Version instance.
        /// </summary>
        public readonly static Version ZeroVersion =
            new Version(0, 0, 0, 0);

        /// <summary>
        /// Gets version of the core library module.
        /// </summary>
        /// <returns>Accurate version always, 0.0.0.0 in case of a failure.</returns>
        public static Version RuntimeVersion
        {
            get
            {
                if (runtimeVersion == null)
                {
                    // Set before the attempt so a failure caches the zero version and is not
                    // retried.
                    runtimeVersion = ZeroVersion;
                    try
                    {
                        runtimeVersion = typeof(int).GetType().Assembly.GetName().Version;
                    }
                    catch
                    {
                    }
                }

                return runtimeVersion;
            }
        }

        /// <summary>
        /// Cached value of the RuntimeLocation property.
        /// </summary>
        private static string runtimeLocation = null;

        /// <summary>
        /// Gets filename of the module file of the current core library build.
        /// </summary>
        /// <returns>Accurate filename always, empty string in case of a failure.</returns>
        public static string RuntimeLocation
        {
            get
            {
                if (runtimeLocation == null)
                {
                    // Empty string is cached on failure, so the lookup is tried only once.
                    runtimeLocation = "";
                    try
                    {
                        runtimeLocation = typeof(int).GetType().Assembly.Location;
                    }
                    catch
                    {
                    }
                }

                return runtimeLocation;
            }
        }

        #endregion // Core library info

        #region Reflection style

        /// <summary>
        /// Tries to parse a string to an integer.
        /// </summary>
        /// <param name="value">String to parse.</param>
        /// <param name="result">Parsed integer.</param>
        /// <returns>Whether the parsing succeeded.</returns>
        public static bool TryParseInt(string value, out int result)
        {
            return int.TryParse(value, out result);
        }

        #endregion // Reflection style

        #region File name validation

        /// <summary>
        /// Checks whether the remote file or directory name is valid according to the conventions.
        /// Note, that NULL (empty name), '.' and '..' are considered valid.
        /// </summary>
        /// <param name="name">Remote file or directory name to check.</param>
        /// <returns>Whether remote file or directory name is valid.</returns>
        public static bool IsValidPath(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            // NUL in file name.
            if (name.IndexOf('\0') >= 0)
            {
                return false;
            }

            // Directory with unix separator in path.
            if (name.Split('/').Length > 2)
            {
                return false;
            }

            // Directory with windows separator in path.
            if (name.Split('\\').Length > 2)
            {
                return false;
            }

            return true;
        }
        #endregion // File name validation
        #region Timer implementation compatibility

        /// <summary>
        /// Executes a delegate once async after a specified delay.
        /// </summary>
        /// <param name="callback">Delegate to execute.</param>
        /// <param name="errorCallback">Error handling delegate.</param>
        /// <param name="delay">Execution delay.</param>
        public static void RunDelayed(VoidCallback callback, ErrorCallback<Exception> errorCallback, int delay)
        {
            // Initial single execution.
            System.Threading.Timer timer = null;
            // The timer fires once after delay; Timeout.Infinite as period prevents repeats.
            timer = new System.Threading.Timer(
                delegate(object obj)

                    {
                        try
                        {
                            // Disposes the timer, and thus stops it from running again.
                            timer.Dispose();

                            // Invoke the delegate.
                            callback();
                        }
                        catch (Exception e)
                        {
                            // Exceptions from the callback go to errorCallback so they are not
                            // raised on the timer thread.
                            errorCallback(e);
                        }
                    }
                    ,
                    null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            timer.Change(delay, System.Threading.Timeout.Infinite);
        }
        #endregion // Timer implementation compatibility

        #region Math functions

        /// <summary>
        /// Gets smallest value of the given T instances.
        /// </summary>
        /// <typeparam name="T">Type of values to be compared.</typeparam>
        /// <param name="values">Values to be compared.</param>
        /// <returns>Smallest value of the given T instances.</returns>
        public static T FindMinimum<T>(params T[] values)
            where T : IComparable
        {
            // Requires at least one value; an empty array throws IndexOutOfRangeException.
            T minimum = values[0];

            for (int index = 1; index < values.Length; index++)
            {
                // Ties keep the earlier value.
                if (minimum.CompareTo(values[index]) > 0)
                {
                    minimum = values[index];
                }
            }

            return minimum;
        }

        #endregion // Math functions
    }
}
