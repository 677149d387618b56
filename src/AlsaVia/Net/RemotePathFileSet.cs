/*
 * FileSelector for remote paths that treats both '/' and '\\' as separators and "/" as the root.
 */
namespace AlsaVia.Net {
    using AlsaVia.FileSystem;

    internal class RemotePathFileSet : FileSelector {
        public RemotePathFileSet(TransferFileList fileSet) : base(fileSet) { }

        public RemotePathFileSet(string sourcePath, SearchMode traversalMode, FileTransferType transferAction, bool useOneLevelRecursion) : base(useOneLevelRecursion) {
            ParsePattern(sourcePath, traversalMode, transferAction);
            // Runs after ParsePattern, so only sets built from a path pattern match names
            // case-insensitively.
            FileSet.IsCaseSensitive = false;
        }

        protected override char[] SeparatorChars {
            get {
                return new[] { '/', '\\' };
            }
        }

        protected override string RootDirectory {
            get {
                return "/";
            }
        }
    }
 }
