/*
 * Describes a file or directory only by a path, a name, a length and a file/directory flag, with
 * no timestamps and never as a link. Instances come only from the two factory methods, and the
 * length stays mutable afterwards.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    /// <summary>
    /// Represents a file or directory item described only by its path, name and length.
    /// </summary>
    class FileEntry : FileItem
    {
        private string path;
        private string name;
        private long length;
        private bool isFile;

        /// <summary>
        /// Private, so every instance is built through CreateFile or CreateDirectory.
        /// </summary>
        FileEntry(bool isFile, string path, string name, long length)
        {
            this.path = path;
            this.name = name;
            this.length = length;
            this.isFile = isFile;
        }

        // Creates a new FileItem instance representing a file.
        public static FileEntry CreateFile(string path, string name, long length)
        {
            return new FileEntry(true, path, name, length);
        }

        // Creates a new FileItem instance representing a directory.
        public static FileEntry CreateDirectory(string path, string name)
        {
            // A directory always starts with length 0.
            return new FileEntry(false, path, name, 0);
        }

        /// <summary>
        /// The only mutator, so a caller can replace a placeholder length once the real size is
        /// known.
        /// </summary>
        public void SetLength(long length)
        {
            this.length = length;
        }

        public override string Name
        {
            get { return name; }
        }

        public override string Path
        {
            get { return path; }
        }

        public override long Length
        {
            get { return length; }
        }

        /// <summary>
        /// No times are stored, so all three time getters return null.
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
            get { return isFile; }
        }

        /// <summary>
        /// Both properties come from one flag, so each entry is exactly one of file or directory.
        /// </summary>
        public override bool IsDirectory
        {
            get { return !isFile; }
        }

        /// <summary>
        /// Constant false, whatever the path names.
        /// </summary>
        public override bool IsLink
        {
            get { return false; }
        }
    }
}
