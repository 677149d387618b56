/*
 * Selects remote paths for SCP operations on top of FileSetBase, rooted at "/". It can wrap an
 * existing transfer file set or be built from one path, search mode and action.
 */
using AlsaVia.IO;

namespace AlsaVia.Net
{
    internal class ScpFileSet : FileSetBase
    {
        /// <summary>
        /// Leaves _pathSeparators null, so PathSeparators returns null for sets built this way.
        /// </summary>
        public ScpFileSet(TransferFileSet fileSet)
            :
            base(fileSet)
        {
        }

        public ScpFileSet(char[] pathSeparators, string path, SearchMode mode, TransferAction action, bool recursive)
            :
            base(recursive)
        {
            _pathSeparators = pathSeparators;
            Add(path, mode, action);
            // Matching is set case-insensitive after the path has been added.
            Options.IsCaseSensitive = false;
        }

        protected override char[] PathSeparators
        {
            get
            {
                return _pathSeparators;
            }
        }

        protected override string RootPath
        {
            get
            {
                return "/";
            }
        }

        private char[] _pathSeparators;
    }
}
