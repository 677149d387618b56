/*
 * A FileItem whose path, name, file-or-directory kind and length are given at creation through two
 * factories. Only the length can change afterwards, through SetLength. All timestamps are null and
 * it never reports a link.
 */
namespace AlsaVia
{
    internal class SizedItem : AlsaVia.FileSystem.FileItem
    {
        private string path;

        private string name;

        private long length;

        private bool isFile;

        private SizedItem(bool isFile, string path, string name, long length)
        {
            this.path = path;
            this.name = name;
            this.length = length;
            this.isFile = isFile;
        }

        /// <summary>
        /// Callers pass -1 as the length when it is not yet known, as CommandCompletion does.
        /// </summary>
        public static SizedItem CreateFile(string path, string name, long length)
        {
            return new SizedItem(true, path, name, length);
        }

        /// <summary>
        /// Directories always start with length 0.
        /// </summary>
        public static SizedItem CreateDirectory(string path, string name)
        {
            return new SizedItem(false, path, name, 0L);
        }

        /// <summary>
        /// No range check is done here; CommandCompletion.CreateFromStream uses this to fill in a
        /// seekable stream's length.
        /// </summary>
        public void SetLength(long length)
        {
            this.length = length;
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public override string Path
        {
            get
            {
                return path;
            }
        }

        public override long Length
        {
            get
            {
                return length;
            }
        }

        /// <summary>
        /// All three timestamp getters return an empty Nullable, since this item has no time data.
        /// </summary>
        protected override System.Nullable<System.DateTime> GetLastWriteTime()
        {
            return default(System.Nullable<System.DateTime>);
        }

        protected override System.Nullable<System.DateTime> GetLastAccessTime()
        {
            return default(System.Nullable<System.DateTime>);
        }

        protected override System.Nullable<System.DateTime> GetCreationTime()
        {
            return default(System.Nullable<System.DateTime>);
        }

        public override bool IsFile
        {
            get
            {
                return isFile;
            }
        }

        /// <summary>
        /// Derived from the same flag as IsFile, so exactly one of the two is true.
        /// </summary>
        public override bool IsDirectory
        {
            get
            {
                return ! isFile;
            }
        }

        public override bool IsLink
        {
            get
            {
                return false;
            }
        }
    }
}
