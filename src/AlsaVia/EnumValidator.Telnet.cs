/*
 * Static guards that throw when an enum argument holds a value outside the set each method
 * accepts, and they name the argument through paramName. Most of them switch over the enum: the
 * listed cases return, and anything that falls through gets the factory's exception. A new enum
 * member therefore stays rejected until it is added to the matching case list. Overwrite mode also
 * makes Append depend on a flag. Item date-times are checked as a bit set instead.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia
{
	internal static class EnumValidator
	{
		public static void ValidateTimeComparison(TimeComparisonType granularity,string paramName)
		{
			switch(granularity)
			{
				case TimeComparisonType.Default:
				case TimeComparisonType.const_1:
				case TimeComparisonType.const_2:
				case TimeComparisonType.const_5:
					return;
			}
			throw ArgumentExceptionFactory.smethod_1(paramName,granularity,"Invalid enum value.");
		}

		public static void ValidateSearchMode(SearchMode traversalMode,string paramName)
		{
			switch(traversalMode)
			{
				case SearchMode.TopDirFilesOnly:
				case SearchMode.TopDirFilesAndSubDirs:
				case SearchMode.AllSubDirsFilesAndDirs:
				case SearchMode.Default:
					return;
			}
			throw ArgumentExceptionFactory.smethod_1(paramName,traversalMode,"Invalid enum value.");
		}

		public static void ValidateFileCopyType(FileCopyType transferMethod,string paramName)
		{
			switch(transferMethod)
			{
				case FileCopyType.Default:
				case FileCopyType.TmpFile:
					return;
			}
			throw ArgumentExceptionFactory.smethod_1(paramName,transferMethod,"Invalid enum value.");
		}

		public static void ValidateOverwriteMode(OverwriteMode actionOnExistingFiles,string paramName,bool allowAppend)
		{
			switch(actionOnExistingFiles)
			{
				case OverwriteMode.Default:
				case OverwriteMode.Never:
				case OverwriteMode.OnlyLargerSize:
				case OverwriteMode.OnlyNewerDate:
				case OverwriteMode.OnlyDifferentSize:
				case OverwriteMode.OnlyDifferentChecksum:
				case OverwriteMode.Always:
					return;
				// Append passes only when the caller sets allowAppend. Otherwise it gets a plain
				// ArgumentException, whose message differs from the unknown-value case.
				case OverwriteMode.Append:
					if(!allowAppend)
						throw new ArgumentException(string.Format(SystemUtilities.InvariantCulture,"Enum value '{0}' is not supported.",new object[] {actionOnExistingFiles}),paramName);
					return;
			}
			throw ArgumentExceptionFactory.smethod_1(paramName,actionOnExistingFiles,"Invalid enum value.");
		}

		public static void ValidateLinkFollowMode(LinkFollowMode linkProcessingMode,string paramName)
		{
			switch(linkProcessingMode)
			{
				case LinkFollowMode.Onfile:
				case LinkFollowMode.never:
				case LinkFollowMode.Default:
					return;
			}
			throw ArgumentExceptionFactory.smethod_1(paramName,linkProcessingMode,"Invalid enum value.");
		}

		public static void ValidateFileModeMode(FileModeMode moveMode,string paramName)
		{
			switch(moveMode)
			{
				case FileModeMode.always:
				case FileModeMode.TmpFile:
					return;
			}
			throw ArgumentExceptionFactory.smethod_1(paramName,moveMode,"Invalid enum value.");
		}

		public static void ValidateItemDateTimes(FileItemDateTimeType itemDateTimes,string paramName)
		{
			// Treats the value as flags, so any bit above the lowest three rejects it. For
			// example, 5 passes and 0 passes, while 8 throws.
			if(((int)itemDateTimes&~7)!=0)
			{
				throw ArgumentExceptionFactory.smethod_1(paramName,itemDateTimes,"Invalid enum value.");
			}
		}
	}
}
