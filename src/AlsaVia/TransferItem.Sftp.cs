/*
 * Represents a file or directory entry whose path, name and length are given up front rather than
 * read from a file system. Instances come only from CreateFile or CreateDirectory, because the
 * constructor is private. Directories get length 0, and files take whatever length the caller
 * passes, which SetLength can replace later.
 */
using System;

using AlsaVia.FileSystem;


namespace AlsaVia
{
    internal class TransferItem : FileItem
    { 
        private string path;
        private string name;
        private long length;
        private bool isFile;

        
        private TransferItem(bool isFile, string path, string name, long length)
        { 
            this.path   = path;
            this.name   = name;
            this.length     = length;
            this.isFile = isFile;
        }


        public static TransferItem CreateFile(string path, string name, long length)
        {
            return new TransferItem(true, path, name, length);
        }

        public static TransferItem CreateDirectory(string path, string name)
        {
            return new TransferItem(false, path, name, 0);
        }

        /// <summary>
        /// The only member that changes an item after creation; it does not reject negative values.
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
        /// No timestamps are kept, so all three time getters return null.
        /// </summary>
        protected override DateTime? GetLastWriteTime()
        {
            return null;
        }
        
        
        protected override DateTime? GetLastAccessTime()
        {
            return null;
        }

        
        protected override DateTime? GetCreationTime()
        {
            return null;
        }


		public override bool IsFile
		{
			get
			{
				return isFile;
			}
		}

        
		/// <summary>
		/// Always the opposite of IsFile, so an item is exactly one of file or directory and is
		/// never a link.
		/// </summary>
		public override bool IsDirectory
		{
			get
			{
				return !isFile;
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
