/*
 * Static helpers for path handling, wildcard matching, buffer argument checks, time comparison,
 * runtime and platform detection, and delayed execution. The static constructor builds the
 * separator arrays from the platform's Path characters. The path methods take one of these arrays
 * and emit its first element as the separator. CombinePathWithBase joins a relative path onto a
 * base and hands the result to NormalizePath, which collapses empty segments and, on request, '.'
 * and '..'. Runtime facts are looked up on first use and cached in static fields: the Mono major
 * version, and the core library's version and location.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using AlsaVia.FileSystem;

namespace AlsaVia
{
  // Not exported
  internal static class CommonHelper
  {
    /// <summary>
    /// Cached once by the static constructor so IsValidFileName reuses one array instead of asking
    /// Path on every call.
    /// </summary>
    private static char[] invalidFileNameChars;
    public static readonly char[] PathSeparators;
    public static readonly char[] PathSeparatorsWithVolume;
    public static readonly char[] SlashSeparators;
    public static readonly char[] WildcardChars;
    /// <summary>
    /// Zero means not looked up yet; -1 means looked up with no Mono version found.
    /// </summary>
    private static int monoVersion;
    private static Version runtimeVersion;
    public static readonly Version EmptyVersion;
    private static string assemblyLocation;

    /// <summary>
    /// Where both directory separator characters are the same, each separator array holds only one
    /// copy of it.
    /// </summary>
    static CommonHelper()
    {
      SlashSeparators = new char[] { '/', '\\' };
      WildcardChars = new char[] { '*', '?' };
      EmptyVersion = new Version(0, 0, 0, 0);
      invalidFileNameChars = GetInvalidFileNameChars();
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

    public static CultureInfo InvariantCulture
    {
      get { return CultureInfo.InvariantCulture; }
    }

    public static Regex WildcardToRegex(string mask, bool caseSensitive)
    {
      return BuildWildcardRegex(mask, caseSensitive, true, true);
    }

    /// <summary>
    /// The whole mask is escaped first, so only '*' and '?' act as wildcards: Escape turns them
    /// into \* and \?, which are then swapped for '.*' and '.'. Example: '*.txt' with both anchors
    /// becomes ^.*\.txt$, which matches 'a.txt' but not 'a.txt.bak'. Without anchors the pattern
    /// may match anywhere inside the input.
    /// </summary>
    public static Regex BuildWildcardRegex(string mask, bool caseSensitive, bool anchorStart, bool anchorEnd)
    {
      RegexOptions options;
      if (caseSensitive)
      {
        options = RegexOptions.None;
      }
      else
      {
        options = RegexOptions.IgnoreCase;
      }

      mask = Regex.Escape(mask);
      mask = mask.Replace("\\*", ".*").Replace("\\?", ".");
      if (anchorStart)
      {
        mask = "^" + mask;
      }
      if (anchorEnd)
      {
        mask += "$";
      }

      return new Regex(mask, options);
    }

    /// <summary>
    /// A path made only of separators, such as '//', or an empty path comes back as a single
    /// DirectorySeparator, so the root survives trimming.
    /// </summary>
    public static string TrimTrailingSeparators(string path)
    {
      path = path.TrimEnd(PathSeparators);
      if (path.Length == 0)
      {
        path = DirectorySeparator.ToString();
      }
      return path;
    }

    public static void ValidateBufferRange(byte[] buffer, int offset, int count)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      // An offset equal to buffer.Length is accepted, so a zero-length range at the very end
      // passes.
      if ((offset < 0) || (offset > buffer.Length))
      {
        throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
      }

      if (count < 0)
      {
        throw new ArgumentOutOfRangeException("count", "Count is negative.");
      }

      // A sum that overflows int wraps negative and is caught by the first test. Otherwise, for a
      // 10-byte buffer, offset 8 with count 3 gives 11 and is rejected.
      int endOffset = offset + count;
      if ((endOffset < 0) || (endOffset > buffer.Length))
      {
        throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
      }
    }

    public static Version GetAssemblyVersion(Assembly assembly)
    {
      if (assembly == null)
      {
        throw new ArgumentNullException("assembly");
      }

      return assembly.GetName().Version;
    }

    public static Version GetTypeAssemblyVersion(Type type)
    {
      if (type == null)
      {
        throw new ArgumentNullException("type");
      }

      // Would be easier if .NET 2 had AssemblyName.FromType
      string qname = type.AssemblyQualifiedName;
      int p = qname.IndexOf("ersion=");
      if (p < 0)
      {
        return new Version(0, 0);
      }
      p += 7; // strlen("version")
      int pe = qname.IndexOf(",", p);
      if (p < 0)
      {
        return new Version(0, 0);
      }
      string v = qname.Substring(p, pe - p).Trim();
      return new Version(v);
    }

    public static Version GetLibraryVersion()
    {
      return GetTypeAssemblyVersion(typeof(CommonHelper));
    }

    /// <summary>
    /// Throws NotSupportedException on Windows CE, and on Unix when the core library reports
    /// version 2.0.5.0.
    /// </summary>
    public static void CheckPlatformSupport()
    {
      string message = string.Format(InvariantCulture,
        "This component has been compiled for {0}. Please use assemblies compiled for your platform.",
        TargetFrameworkName);

      PlatformID actualPlatform = Environment.OSVersion.Platform;
      bool unixOnMac = (actualPlatform == PlatformID.Unix) && (RuntimeVersion.ToString() == "2.0.5.0");

      if ((actualPlatform == PlatformID.WinCE) || unixOnMac)
      {
        throw new NotSupportedException(message);
      }
    }

    public static string TargetFrameworkName
    {
      get
      {
        return ".NET Framework 4.x and Mono";
      }
    }

    public static string NewLine
    {
      get
      {
        return Environment.NewLine;
      }
    }

    public static char DirectorySeparator
    {
      get
      {
        return Path.DirectorySeparatorChar;
      }
    }

    public static char AltDirectorySeparator
    {
      get
      {
        return Path.AltDirectorySeparatorChar;
      }
    }

    public static char VolumeSeparator
    {
      get
      {
        return Path.VolumeSeparatorChar;
      }
    }

    public static char[] GetInvalidFileNameChars()
    {
      return Path.GetInvalidFileNameChars();
    }

    public static bool IsValidFileName(string value)
    {
      if (value == null)
      {
        throw new ArgumentNullException("value");
      }
      return value.IndexOfAny(invalidFileNameChars) < 0;
    }

    public static string CombinePath(string path, string currentPath,
        char[] separators)
    {
      return CombinePathWithBase(path, currentPath, separators, false, false);
    }

    /// <summary>
    /// An empty path returns currentPath unchanged and unnormalized. A path that starts with any
    /// separator is normalized alone, ignoring currentPath. Otherwise the two are joined with
    /// separators[0] first. Example: base '/home' and path 'docs/../pics' with resolveDots give
    /// '/home/pics'.
    /// </summary>
    public static string CombinePathWithBase(string path, string currentPath,
        char[] separators, bool resolveDots, bool keepTrailingSeparator)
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

      if (path.Length == 0)
      {
        return currentPath;
      }
      else if (Array.IndexOf(separators, path[0]) >= 0)
      {
        return NormalizePath(path, separators, resolveDots, keepTrailingSeparator);
      }
      else
      {
        return NormalizePath(currentPath + separators[0] + path, separators, resolveDots, keepTrailingSeparator);
      }
    }

    /// <summary>
    /// Mixed separators all come out as separators[0]. Example: '/a/./b/../c/' with resolveDots and
    /// keepTrailingSeparator gives '/a/c/'. Without resolveDots the same input gives
    /// '/a/./b/../c/'.
    /// </summary>
    public static string NormalizePath(string path, char[] separators,
        bool resolveDots, bool keepTrailingSeparator)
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

      // Absoluteness is judged before trimming, so '/' alone trims to empty and returns the
      // separator below.
      bool absolute = Array.IndexOf(separators, path[0]) >= 0;
      int origLength = path.Length;

      // Trim trailing slashes
      path = path.TrimEnd(separators);
      if (path.Length == 0)
      {
        return separator;
      }

      // If the path was trimmed, keep one trailing separator when requested
      bool addTrailingSeparator = keepTrailingSeparator && (path.Length < origLength);

      // Counts '..' segments that found no earlier element to remove.
      int aboveRoot = 0;
      List<string> elements = new List<string>();
      string[] splitPath = path.Split(separators);
      int index;
      int index2;

      for (index = 0; index < splitPath.Length; index++)
      {
        switch (splitPath[index])
        {
          case "" :
            break;

          case ".":
            // ignore 'current directory' when resolving
            if (!resolveDots)
            {
              elements.Add(splitPath[index]);
            }
            break;

          case "..":
            // Remove the previous element, or count levels above the start
            if (!resolveDots)
            {
              elements.Add(splitPath[index]);
            }
            else if (elements.Count > 0)
            {
              elements.RemoveAt(elements.Count - 1);
            }
            else
            {
              aboveRoot++;
            }
            break;

          default :
            elements.Add(splitPath[index]);
            break;
        }
      }

      // For a relative path the surplus '..' segments go back in front, so '../x/..' with
      // resolveDots becomes '..'. For an absolute path they are dropped, so '/../a' becomes '/a'.
      if (!absolute)
      {
        for (index2 = 0; index2 < aboveRoot; index2++)
        {
          elements.Insert(index2, "..");
        }
      }

      if (elements.Count == 0)
      {
        if (absolute)
        {
          // If NO elements are left (root only)
          return separator;
        }
        else
        {
          // all removed, but a relative result is expected
          path = ".";
        }
      }
      else if (elements.Count == 1)
      {
        path = elements[0];
      }
      else
      {
        path = String.Join(separator, elements.ToArray());
      }

      if (absolute)
      {
        path = separator + path;
      }

      if (addTrailingSeparator)
      {
        return path + separator;
      }
      else
      {
        return path;
      }
    }

    /// <summary>
    /// Returns null when either time is missing. Times of two different known kinds are both
    /// converted to UTC first; an Unspecified kind is compared as it stands. TwoSeconds clears the
    /// low bit of the seconds, so 10:00:37 equals 10:00:36 while 10:00:38 is later.
    /// </summary>
    public static int? CompareTimes(DateTime? a, DateTime? b, TimeComparisonType timeComparisonGranularity)
    {
      if (a != null && b != null)
      {
        DateTime aValue = a.Value;
        DateTime bValue = b.Value;
        if (aValue.Kind != DateTimeKind.Unspecified &&
            bValue.Kind != DateTimeKind.Unspecified &&
            aValue.Kind != bValue.Kind)
        {
          aValue = aValue.ToUniversalTime();
          bValue = bValue.ToUniversalTime();
        }
        switch (timeComparisonGranularity)
        {
          // Here we want to ignore milliseconds a microseconds as properly as possible.
          case TimeComparisonType.Second :
            aValue = new DateTime(aValue.Year, aValue.Month, aValue.Day, aValue.Hour, aValue.Minute, aValue.Second);
            bValue = new DateTime(bValue.Year, bValue.Month, bValue.Day, bValue.Hour, bValue.Minute, bValue.Second);
            break;

          case TimeComparisonType.TwoSeconds :
            aValue = new DateTime(aValue.Year, aValue.Month, aValue.Day, aValue.Hour, aValue.Minute, aValue.Second & (~1));
            bValue = new DateTime(bValue.Year, bValue.Month, bValue.Day, bValue.Hour, bValue.Minute, bValue.Second & (~1));
            break;

          case TimeComparisonType.Date:
            aValue = aValue.Date;
            bValue = bValue.Date;
            break;

          case TimeComparisonType.Exact:
            break;

          default:
            throw ArgumentHelper.InvalidEnumArgument("granularity", timeComparisonGranularity, "Invalid enum value.");
        }
        return aValue.CompareTo(bValue);
      }
      else
      {
        return null;
      }
    }

    public static bool IsUnixOrMac
    {
      get
      {
        // Lower-casing the PlatformID name lets both PlatformID.Unix and PlatformID.MacOSX match.
        string m = Environment.OSVersion.Platform.ToString().ToLower(InvariantCulture);
        return m == "unix" || m == "macosx";
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public static int? GetMonoMajorVersion()
    {
      // The lookup runs only while the cache is zero. A lookup that finds nothing stores -1 so it
      // is not repeated.
      int result = monoVersion;
      if (result == 0)
      {
        result = -1;
        try
        {
          // Reflection lets this run where Mono.Runtime is absent; any exception in the lookup
          // leaves the result at -1.
          Type type = Type.GetType("Mono.Runtime", false);
          if (type != null)
          {
            MethodInfo methodInfo = type.GetMethod("GetDisplayName",
              BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (methodInfo != null)
            {
              string monoDisplayName = methodInfo.Invoke(null, null) as string;
              if (monoDisplayName != null)
              {
                // The version is the text before the first space and must be at least two
                // characters long. A display name beginning '3.2.1 (' yields 3.
                int p = monoDisplayName.IndexOf(' ');
                if (p > 1)
                {
                  Version version = new Version(monoDisplayName.Substring(0, p));
                  result = version.Major;
                }
              }
            }
          }
        }
        catch
        {
        }
        monoVersion = result;
      }
      // Callers see null both when Mono is absent and when its display name could not be parsed.
      return result < 0 ? null : (int?)result;
    }

    public static Version RuntimeVersion
    {
      get
      {
        if (runtimeVersion == null)
        {
          runtimeVersion = EmptyVersion;
          try
          {
            runtimeVersion = typeof(Int32).Assembly.GetName().Version;
          }
          catch
          {
          }
        }
        return runtimeVersion;
      }
    }

    public static string AssemblyLocation
    {
      get
      {
        // Gives the location of the assembly that defines Int32, not of this library. The empty
        // value stored first stays cached if reading Location throws.
        if (assemblyLocation == null)
        {
          assemblyLocation = "";
          try
          {
            assemblyLocation = typeof(Int32).Assembly.Location;
          }
          catch
          {
          }
        }
        return assemblyLocation;
      }
    }

    public static bool TryParseInt(string s, out int result)
    {
      return Int32.TryParse(s, out result);
    }

    /// <summary>
    /// Null or empty counts as valid. A NUL character fails, as does more than one '/' or more than
    /// one '\': 'a/b' passes, but 'a/b/c' splits into three parts and fails.
    /// </summary>
    public static bool IsValidPath(string path)
    {
      if (String.IsNullOrEmpty(path))
      {
        return true;
      }
      else if (path.IndexOf('\0') >= 0)
      {
        return false;
      }
      else if (path.Split('/').Length > 2)
      {
        // More than one forward slash
        return false;
      }
      else if (path.Split('\\').Length > 2)
      {
        // More than one backslash
        return false;
      }
      else
      {
        return true;
      }
    }

    // Perform an action asynchronously after specified delay
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    public static void RunAfterDelay(Action action, Action<Exception> exceptionHandler, int delay)
    {
      Timer timer = null;
      // The timer is created stopped, so the callback cannot run before the timer variable it
      // disposes is assigned. Change then fires it once, since the period is Infinite.
      timer = new Timer(
        delegate(object sender)
        {
          // The timer is disposed before the action runs. An exception from either goes to
          // exceptionHandler on the timer's callback thread instead of propagating.
          try
          {
            timer.Dispose();
            action();
          }
          catch (Exception e)
          {
            exceptionHandler(e);
          }
        },
        null, Timeout.Infinite, Timeout.Infinite);
      timer.Change(delay, Timeout.Infinite);
    }

    /// <summary>
    /// Throws IndexOutOfRangeException with no arguments, because args[0] is read first. Only a
    /// strictly greater current result is replaced, so on ties the earliest argument is kept.
    /// </summary>
    public static T MinOf<T>(params T[] args)
      where T : IComparable
    {
      T result = args[0];
      for (int i = 1; i < args.Length; ++i)
      {
        if (result.CompareTo(args[i]) > 0)
        {
          result = args[i];
        }
      }
      return result;
    }
  }
}
