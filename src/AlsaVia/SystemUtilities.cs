/*
 * Static helpers for paths, wildcards, buffers, date comparison and runtime version lookups. The
 * static constructor fills the separator, wildcard and invalid-character arrays once.
 * CombinePathWithBase delegates to NormalizePath, and IsValidFileName reads the cached
 * invalid-character array. The Mono, framework-version and framework-location lookups store a
 * fallback in a static field before trying, so a failure is cached rather than retried. RunDelayed
 * and the nested DelayedAction run a callback once on a timer thread.
 */
using AlsaVia;
using AlsaVia.FileSystem;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace AlsaVia
{
	internal static class SystemUtilities
	{
		private static char[] invalidFileNameChars;

		public static readonly char[] PathSeparators;

		public static readonly char[] PathSeparatorsWithVolume;

		public static readonly char[] UnixAndWindowsSeparators;

		public static readonly char[] WildcardCharacters;

		/// <summary>
		/// 0 means not yet computed, and -1 means computed with no Mono version found. Any other
		/// value is the cached major version.
		/// </summary>
		private static int monoMajorVersion;

		private static Version frameworkVersion;

		public static readonly Version EmptyVersion;

		private static string frameworkLocation;

		static SystemUtilities()
		{
			UnixAndWindowsSeparators=new char[] {'/','\\'};
			WildcardCharacters=new char[] {'*','?'};
			EmptyVersion=new Version(0,0,0,0);
			invalidFileNameChars=GetInvalidFileNameChars();
			
			// Where both separators are the same character, only one copy goes into the arrays, so
			// they hold no duplicates.
			if(DirectorySeparator==AltDirectorySeparator)
			{
				PathSeparators=new char[] {DirectorySeparator};
				PathSeparatorsWithVolume=new char[] {DirectorySeparator,VolumeSeparator};
				return;
			}
			PathSeparators=new char[] {DirectorySeparator,AltDirectorySeparator};
			PathSeparatorsWithVolume=new char[] {DirectorySeparator,AltDirectorySeparator,VolumeSeparator};
		}

		public static CultureInfo InvariantCulture
		{
			get
			{
				return CultureInfo.InvariantCulture;
			}
		}

		public static Regex WildcardToRegex(string pattern,bool caseSensitive)
		{
			return BuildWildcardRegex(pattern,caseSensitive,true,true);
		}

		public static Regex BuildWildcardRegex(string pattern,bool caseSensitive,bool matchStart,bool matchEnd)
		{
			RegexOptions regexOptions;
			
			if(caseSensitive)
				regexOptions=RegexOptions.None;
			else
				regexOptions=RegexOptions.IgnoreCase;
			
			// Escaping makes every metacharacter literal, and the wildcards are then swapped back
			// in. For example, "*.txt" becomes "\*\.txt", then ".*\.txt", then "^.*\.txt$" with
			// both anchors.
			pattern=Regex.Escape(pattern);
			pattern=pattern.Replace("\\*",".*").Replace("\\?",".");
			if(matchStart)
				pattern="^"+pattern;
			if(matchEnd)
				pattern+="$";
			
			return new Regex(pattern,regexOptions);
		}

		public static string TrimTrailingSeparators(string path)
		{
			// A path made only of separators, such as "/", trims to empty and comes back as a
			// single DirectorySeparator, so the root survives.
			path=path.TrimEnd(PathSeparators);
			if(path.Length==0)
			{
				path=DirectorySeparator.ToString();
			}
			return path;
		}

		public static void ValidateBufferRange(byte[] buffer,int offset,int count)
		{
			if(buffer==null)
				throw new ArgumentNullException("buffer");
			if(offset<0 || offset>buffer.Length)
				throw new ArgumentOutOfRangeException("offset","Buffer offset is out of range.");
			if(count<0)
				throw new ArgumentOutOfRangeException("count","Count is negative.");
			
			// Checking for a negative sum catches offset plus a count near int.MaxValue, which
			// wraps around instead of exceeding buffer.Length.
			int num=offset+count;
			if(num<0 || num>buffer.Length)
				throw new ArgumentOutOfRangeException("count","Part of data is outside the buffer.");
		}

		public static Version GetAssemblyVersion(Assembly assembly)
		{
			if(assembly==null)
				throw new ArgumentNullException("assembly");
			
			return assembly.GetName().Version;
		}

		public static Version GetTypeAssemblyVersion(Type type)
		{
			if(type==null)
				throw new ArgumentNullException("type");
			
			string assemblyQualifiedName=type.AssemblyQualifiedName;
			int num=assemblyQualifiedName.IndexOf("ersion=");
			if(num<0)
				return new Version(0,0);
			
			num+=7;
			int num2=assemblyQualifiedName.IndexOf(",",num);
			if(num<0)
				return new Version(0,0);
			
			string version=assemblyQualifiedName.Substring(num,num2-num).Trim();
			return new Version(version);
		}

		public static Version GetLibraryVersion()
		{
			return GetTypeAssemblyVersion(typeof(SystemUtilities));
		}

		public static void ThrowIfUnsupportedPlatform()
		{
			CultureInfo cultureInfo=InvariantCulture;
			string format="This component has been compiled for {0}. Please use assemblies compiled for your platform.";
			object[] array=new object[1];
			array[0]=TargetFrameworkName;
			string text=string.Format(cultureInfo,format,array);
			
			PlatformID platform=Environment.OSVersion.Platform;
			
			// Throws on Windows CE, and on Unix only when the framework version string equals the
			// value compared here.
			bool b=(platform==PlatformID.Unix && FrameworkVersion.ToString()=="2.0.5.0");
			
			if(platform==PlatformID.WinCE || b)
				throw new NotSupportedException(text);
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
			if(value==null)
				throw new ArgumentNullException("value");

			return (value.IndexOfAny(invalidFileNameChars)<0);
		}

		public static string CombinePath(string path,string currentPath,char[] separators)
		{
			return CombinePathWithBase(path,currentPath,separators,false,false);
		}

		public static string CombinePathWithBase(string path,string currentPath,char[] separators,bool resolveDots,bool keepTrailingSeparator)
		{
			if(path==null)
				throw new ArgumentNullException("path");
			if(currentPath==null)
				throw new ArgumentNullException("currentPath");
			if(currentPath.Length==0)
				throw new ArgumentException("Path cannot be empty.","currentPath");
			if(separators==null)
				throw new ArgumentNullException("separators");
			if(separators.Length==0)
				throw new ArgumentException("Array cannot be empty.","separators");
			
			// An empty path returns currentPath exactly as given, without normalization.
			if(path.Length==0)
			{
				return currentPath;
			}
			// A path starting with any separator is rooted and ignores currentPath. Otherwise it
			// is appended after separators[0], so "b" under "/a" with {'/'} gives "/a/b".
			if(Array.IndexOf(separators,path[0])>=0)
			{
				return NormalizePath(path,separators,resolveDots,keepTrailingSeparator);
			}
			return NormalizePath(currentPath+separators[0]+path,separators,resolveDots,keepTrailingSeparator);
		}

		/// <summary>
		/// Splits on any separator, drops empty segments, optionally resolves "." and "..", and
		/// rejoins with separators[0], keeping a leading separator and, if asked, one trailing
		/// separator. For example, "/a/./b/../c/" with {'/'} and both flags set gives "/a/c/".
		/// </summary>
		public static string NormalizePath(string path,char[] separators,bool resolveDots,bool keepTrailingSeparator)
		{
			if(path==null)
				throw new ArgumentNullException("path");
			if(path.Length==0)
				throw new ArgumentException("Path cannot be empty.","path");
			if(separators==null)
				throw new ArgumentNullException("separators");
			if(separators.Length==0)
				throw new ArgumentException("Array cannot be empty.","separators");
			
			string text=separators[0].ToString();
			bool flag=Array.IndexOf(separators,path[0])>=0;
			int length=path.Length;
			
			path=path.TrimEnd(separators);
			if(path.Length==0)
			{
				return text;
			}
			
			// Several trailing separators still come back as one, and only when
			// keepTrailingSeparator is set.
			bool flag2=keepTrailingSeparator && path.Length<length;
			
			int num=0;
			List<string> list=new List<string>();
			string[] array=path.Split(separators);
			int i;
			
			for(i=0;i<array.Length;i++)
			{
				switch(array[i])
				{
					case "":
						break;
					case ".":
						if(!resolveDots)
						{
							list.Add(array[i]);
						}
						break;
					case "..":
						if(!resolveDots)
						{
							list.Add(array[i]);
						}
						else if(list.Count>0)
						{
							list.RemoveAt(list.Count-1);
						}
						else
						{
							// A ".." with nothing left to cancel is counted rather than dropped.
							num++;
						}
						break;
					default:
						list.Add(array[i]);
						break;
				}
			}
			
			// Counted ".." segments are restored only for relative paths, so "../x" stays "../x"
			// while "/../x" becomes "/x".
			if(!flag)
			{
				for(i=0;i<num;i++)
				{
					list.Insert(i,"..");
				}
			}
			
			// When nothing is left, a rooted path becomes the root, and a relative one becomes "."
			// (for example, "a/.." with resolveDots).
			if(list.Count==0)
			{
				if(flag)
				{
					return text;
				}
				path=".";
			}
			else if(list.Count==1)
			{
				path=list[0];
			}
			else
			{
				path=string.Join(text,list.ToArray());
			}
			if(flag)
			{
				path=text+path;
			}
			if(flag2)
			{
				return path+text;
			}
			return path;
		}

		/// <summary>
		/// Returns null if either value is missing. Otherwise it returns the CompareTo result after
		/// both values are cut to the granularity, and unhandled granularities throw.
		/// </summary>
		public static int? CompareDateTimes(DateTime? first,DateTime? second,TimeComparisonType granularity)
		{
			if(!first.HasValue || !second.HasValue)
				return null;
			
			DateTime value=first.Value;
			DateTime value2=second.Value;
			
			// Converts to UTC only when both kinds are set and differ. If either kind is
			// Unspecified, the values are compared as they stand.
			if(value.Kind!=DateTimeKind.Unspecified && value2.Kind!=DateTimeKind.Unspecified && value.Kind!=value2.Kind)
			{
				value=value.ToUniversalTime();
				value2=value2.ToUniversalTime();
			}
			
			switch(granularity)
			{
				default:
					throw ArgumentHelper.InvalidEnumArgument("granularity",granularity,"Invalid enum value.");
				
				case TimeComparisonType.Exact:
					break;
				
				case TimeComparisonType.TwoSeconds:
					// Clears the low bit of the seconds and drops milliseconds, so 36 and 37
					// seconds match while 38 does not.
					value=new DateTime(value.Year,value.Month,value.Day,value.Hour,value.Minute,value.Second&(~1));
					value2=new DateTime(value2.Year,value2.Month,value2.Day,value2.Hour,value2.Minute,value2.Second&(~1));
					break;
				
				case TimeComparisonType.Date:
					value=value.Date;
					value2=value2.Date;
					break;
				
				case TimeComparisonType.Second:
					value=new DateTime(value.Year,value.Month,value.Day,value.Hour,value.Minute,value.Second);
					value2=new DateTime(value2.Year,value2.Month,value2.Day,value2.Hour,value2.Minute,value2.Second);
					break;
			}
			
			return value.CompareTo(value2);
		}
		
		public static bool IsUnixOrMacOS
		{
			get
			{
				PlatformID platform=Environment.OSVersion.Platform;
				switch(platform)
				{
					case PlatformID.Unix:
					case PlatformID.MacOSX:
						return true;
				}
				return false;
			}
		}
		
		public static int? GetMonoMajorVersion()
		{
			int num=monoMajorVersion;
			
			if(num==0)
			{
				// -1 is stored before trying, so a failure, including any exception the empty
				// catch swallows, is cached.
				num=-1;
				
				try
				{
					Type type=Type.GetType("Mono.Runtime",false);
					if(type!=null)
					{
						MethodInfo method=type.GetMethod("GetDisplayName",BindingFlags.Static|BindingFlags.NonPublic|BindingFlags.Public);
						if(method!=null)
						{
							object obj=method.Invoke(null,null);
							string text=obj as string;
							if(text!=null)
							{
								// Parses the text before the first space, so "6.12.0 (x)" gives 6.
								// A space at index 0 or 1 leaves -1.
								int num2=text.IndexOf(' ');
								if(num2>1)
								{
									Version version=new Version(text.Substring(0,num2));
									num=version.Major;
								}
							}
						}
					}
					
				}
				catch
				{
				}
				
				monoMajorVersion=num;
			}
			
			if(num<0)
				return null;
			
			return new int?(num);
		}

		public static Version FrameworkVersion
		{
			get
			{
				if(frameworkVersion==null)
				{
					frameworkVersion=EmptyVersion;
					
					try
					{
						// typeof(int).GetType() is the runtime Type class, so this reads the
						// version of the core library that defines it.
						frameworkVersion=typeof(int).GetType().Assembly.GetName().Version;
					}
					catch
					{
					}
				}
				return frameworkVersion;
			}
		}

		public static string FrameworkLocation
		{
			get
			{
				if(frameworkLocation==null)
				{
					frameworkLocation="";
					
					try
					{
						frameworkLocation=typeof(int).GetType().Assembly.Location;
					}
					catch
					{
					}
				}
				return frameworkLocation;
			}
		}

		public static bool TryParseInt(string value,out int result)
		{
			return int.TryParse(value,out result);
		}
		
		public static bool IsValidPath(string value)
		{
			// Null or empty passes. A NUL fails, as does a second '/' or a second '\', so "a/b"
			// passes and "a/b/c" fails.
			if(string.IsNullOrEmpty(value))
				return true;
			
			if(value.IndexOf('\0')>=0)
				return false;
			
			if(value.Split(new char[] {'/'}).Length>2)
				return false;
			
			if(value.Split(new char[] {'\\'}).Length>2)
				return false;
			
			return true;
		}
		
		
		public static void RunDelayed(Action callback,Action<Exception> errorCallback,int delay)
		{
			SystemUtilities.DelayedAction delayedAction=new SystemUtilities.DelayedAction();
			delayedAction.Callback=callback;
			delayedAction.ErrorCallback=errorCallback;
			
			delayedAction.TimerHandle=null;
			// The timer starts disabled and is armed by Change only after TimerHandle is set, so
			// Run never sees a null handle, even with a delay of 0.
			delayedAction.TimerHandle=new System.Threading.Timer(delayedAction.Run,null,-1,-1);
			delayedAction.TimerHandle.Change(delay,-1);
		}
		
			
		/// <summary>
		/// On ties the earliest element wins, since only a strictly smaller value replaces the
		/// current result. An empty array fails at values[0].
		/// </summary>
		public static T MinOf<T>(params T[] values)
			where T:IComparable
		{
			T result=values[0];
			
			for(int i=1;i<values.Length;i++)
			{
				if(result.CompareTo(values[i])>0)
				{
					result=values[i];
				}
			}
			return result;
		}
		
		
		private sealed class DelayedAction
		{
			public System.Threading.Timer TimerHandle;

			public Action Callback;

			public Action<Exception> ErrorCallback;

			/// <summary>
			/// Disposes the one-shot timer before invoking Callback. An exception from either goes
			/// to ErrorCallback on the timer thread.
			/// </summary>
			public void Run(object state)
			{
				try
				{
					TimerHandle.Dispose();
					Callback.Invoke();
				}
				catch(Exception obj)
				{
					ErrorCallback.Invoke(obj);
				}
			}
		}
	}
}
