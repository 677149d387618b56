/*
 * Pairs an entry enumerator with the path it lists and a recursion flag; Size and the nullable
 * Offset are public fields for callers to set, and a null Offset is kept distinct from zero.
 */
using global::FileSystem;

namespace AlsaVia.Net.Servers
{
    internal class PathNode : IEntryEnumerator
    {
        public PathNode(IEntryEnumerator enumerator, string path, bool recursive)
        {
            this.enumerator = enumerator;
            this.path = path;
            this.Recursive = recursive;
        }

        public IEntryEnumerator Enumerator
        {
            get
            {
                return enumerator;
            }
        }

        public string Path
        {
            get
            {
                return path;
            }
        }

        public long Size;
        public long? Offset;
        public bool Recursive;

        private readonly IEntryEnumerator enumerator;
        private readonly string path;
    }
}
