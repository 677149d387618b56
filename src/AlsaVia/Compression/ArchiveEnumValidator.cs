/*
 * Checks that archive-related enum arguments hold one of their named values, and maps the
 * traversal mode onto the file-system search mode. Each Validate method takes the value and the
 * caller's parameter name. It returns silently when the value is accepted; otherwise it throws the
 * exception built by ArgumentHelper.smethod_1 from that name, the value and a fixed message. The
 * methods keep no state, so they can be called in any order. HasItemType is a flag test, not a
 * check.
 */
using AlsaVia.FileSystem;

namespace AlsaVia.Compression {

    internal static class ArchiveEnumValidator {

        /// <summary>
        /// Maps each of the three traversal modes to the search mode of the same name. Any other
        /// value, such as an integer cast to the enum, throws with "mode" as the parameter name, so
        /// callers need not validate first.
        /// </summary>
        public static SearchMode ToSearchMode(ArchiveTraversalMode mode) {
            switch (mode) {
                case ArchiveTraversalMode.DeepMatch: return SearchMode.DeepMatch;
                case ArchiveTraversalMode.Recursive: return SearchMode.Recursive;
                case ArchiveTraversalMode.NonRecursive: return SearchMode.NonRecursive;
                default: throw ArgumentHelper.smethod_1("mode", mode, "Invalid enum value.");
            }
        }
        /// <summary>
        /// Treats the value as a set of flags. OR-ing it with All leaves All unchanged only when
        /// every set bit already belongs to All. Zero and any combination of All's bits pass, while
        /// a value carrying even one bit outside All changes the result and throws.
        /// </summary>
        public static void ValidateItemTypes(ArchiveItemTypes value, string paramName) {
            if ((value | ArchiveItemTypes.All) != ArchiveItemTypes.All) throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
        }
        public static void ValidateTraversalMode(ArchiveTraversalMode value, string paramName) {
            switch (value) {
                case ArchiveTraversalMode.Recursive:
                case ArchiveTraversalMode.NonRecursive:
                case ArchiveTraversalMode.DeepMatch:
                    return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateSaveAction(ArchiveSaveAction value, string paramName) {
            switch (value) {
                case ArchiveSaveAction.None: case ArchiveSaveAction.Auto: case ArchiveSaveAction.Shrink: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateSaveMode(ArchiveSaveMode value, string paramName) {
            switch (value) {
                case ArchiveSaveMode.Immediate: case ArchiveSaveMode.Delayed: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateLinkMode(ArchiveLinkMode value, string paramName) {
            switch (value) {
                case ArchiveLinkMode.FollowLinks: case ArchiveLinkMode.SkipLinks: case ArchiveLinkMode.ThrowExceptionOnLinks: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateUnsupportedFeatureExtractMode(ArchiveUnsupportedFeatureExtractMode value, string paramName) {
            switch (value) {
                case ArchiveUnsupportedFeatureExtractMode.ThrowException: case ArchiveUnsupportedFeatureExtractMode.SkipAll: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        /// <summary>
        /// Auto, Never and Always are the only accepted Zip64 settings, and the check looks at
        /// nothing but the value itself.
        /// </summary>
        public static void ValidateZip64Mode(Zip64Mode value, string paramName) {
            switch (value) {
                case Zip64Mode.Auto: case Zip64Mode.Never: case Zip64Mode.Always: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        /// <summary>
        /// Accepts exactly the ten named actions listed. A value formed by OR-ing two of them
        /// passes only if it happens to equal one of the ten.
        /// </summary>
        public static void ValidateProblemActions(ArchiveProblemActions value, string paramName) {
            switch (value) {
                case ArchiveProblemActions.ThrowException:
                case ArchiveProblemActions.Skip:
                case ArchiveProblemActions.Overwrite:
                case ArchiveProblemActions.OverwriteIfOlder:
                case ArchiveProblemActions.OverwriteIfDifferentSize:
                case ArchiveProblemActions.Rename:
                case ArchiveProblemActions.Retry:
                case ArchiveProblemActions.FollowLink:
                case ArchiveProblemActions.Cancel:
                case ArchiveProblemActions.OverwriteIfDifferentChecksum:
                    return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateActionOnExistingFile(ArchiveActionOnExistingFile value, string paramName) {
            switch (value) {
                case ArchiveActionOnExistingFile.ThrowException: case ArchiveActionOnExistingFile.SkipAll: case ArchiveActionOnExistingFile.OverwriteAll: case ArchiveActionOnExistingFile.OverwriteOlder: case ArchiveActionOnExistingFile.OverwriteDifferentSize: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        /// <summary>
        /// Accepted values end with break rather than return. Both leave the switch and the method
        /// returns normally, so the effect matches the other validators.
        /// </summary>
        public static void ValidateOpenMode(ArchiveOpenMode value, string paramName) {
            switch (value) {
                case ArchiveOpenMode.Open: case ArchiveOpenMode.OpenOrCreate: case ArchiveOpenMode.CreateNew: case ArchiveOpenMode.Create: case ArchiveOpenMode.Truncate: break;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateAccessMode(ArchiveAccessMode value, string paramName) {
            switch (value) {
                case ArchiveAccessMode.Auto: case ArchiveAccessMode.Read: case ArchiveAccessMode.ReadWrite: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateCompressionMethod(CompressionMethod value, string paramName) {
            switch (value) {
                case CompressionMethod.NoCompression: case CompressionMethod.Deflate: case CompressionMethod.EnhancedDeflate: break;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        /// <summary>
        /// None and Unknown pass alongside the AES and Zip20 members, and only values outside these
        /// six throw.
        /// </summary>
        public static void ValidateEncryptionAlgorithm(EncryptionAlgorithm value, string paramName) {
            switch (value) {
                case EncryptionAlgorithm.None: case EncryptionAlgorithm.Unknown: case EncryptionAlgorithm.Aes128: case EncryptionAlgorithm.Aes192: case EncryptionAlgorithm.Aes256: case EncryptionAlgorithm.Zip20: break;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidatePasswordActions(ArchivePasswordActions value, string paramName) {
            switch (value) {
                case ArchivePasswordActions.UsePassword: case ArchivePasswordActions.SkipFile: case ArchivePasswordActions.Cancel: break;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        public static void ValidateStreamCloseMode(ArchiveStreamCloseMode value, string paramName) {
            switch (value) {
                case ArchiveStreamCloseMode.Close: case ArchiveStreamCloseMode.LeaveOpen: return;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        /// <summary>
        /// Only the five named values pass. A value OR-ed together from, say, Creation and
        /// LastModification is accepted only if it numerically equals one of those five.
        /// </summary>
        public static void ValidateItemDateTimeType(FileItemDateTimeType value, string paramName) {
            switch (value) {
                case FileItemDateTimeType.None:
                case FileItemDateTimeType.Creation:
                case FileItemDateTimeType.LastAccess:
                case FileItemDateTimeType.LastModification:
                case FileItemDateTimeType.All:
                    break;
                default: throw ArgumentHelper.smethod_1(paramName, value, "Invalid enum value.");
            }
        }
        /// <summary>
        /// Tests for overlap, not containment. The result is true when at least one bit of itemType
        /// is also set in itemTypes, so an itemType with several bits needs only one of them, and a
        /// zero itemType always yields false.
        /// </summary>
        public static bool HasItemType(ArchiveItemTypes itemTypes, ArchiveItemType itemType) {
            return ((int)itemTypes & (int)itemType) != 0;
        }
    }
}
