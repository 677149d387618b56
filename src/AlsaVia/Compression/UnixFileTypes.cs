namespace AlsaVia.Compression {

    internal static class UnixFileTypes {
        /// <summary>
        /// The mask keeps the file-type bits of the Unix mode. A type is matched by equality after
        /// masking, not by testing a single bit, because the type values share bits.
        /// </summary>
        private const int UnixFileTypeMask = 61440;
        private const int UnixRegularFile = 32768;
        private const int UnixDirectory = 16384;
        /// <summary>
        /// A symbolic link shares bits with a regular file, so a bitwise test against the
        /// regular-file value would also be true for links.
        /// </summary>
        private const int UnixSymbolicLink = 40960;
        private const int UnixCharacterDevice = 8192;
        private const int UnixBlockDevice = 24576;

        /// <summary>Checks whether the specified file attributes values indicate a regular file.</summary>
        /// <param name="attributes">The file attributes as specified in external file attributes.</param>
        /// <returns><b>true</b> if the file attributes indicate a regular file; otherwise <b>false</b>.</returns>
        public static bool IsRegularFile(int? attributes) {
            // A missing attribute value counts as "not this type", so each check returns false and
            // never guesses.
            if (!attributes.HasValue) return false; // No information about what is specified.
            return (attributes.Value & UnixFileTypeMask) == UnixRegularFile;
        }

        /// <summary>Checks whether the specified file attributes values indicate a directory.</summary>
        /// <param name="attributes">The file attributes as specified in external file attributes.</param>
        /// <returns><b>true</b> if the file attributes indicate a directory; otherwise <b>false</b>.</returns>
        public static bool IsDirectory(int? attributes) {
            if (!attributes.HasValue) return false; // No information about what is specified.
            return (attributes.Value & UnixFileTypeMask) == UnixDirectory;
        }

        /// <summary>Checks whether the specified file attributes values indicate a symbolic link.</summary>
        /// <param name="attributes">The file attributes as specified in external file attributes.</param>
        /// <returns><b>true</b> if the file attributes indicate a symbolic link; otherwise <b>false</b>.</returns>
        public static bool IsSymbolicLink(int? attributes) {
            if (!attributes.HasValue) return false; // No information about what is specified.
            return (attributes.Value & UnixFileTypeMask) == UnixSymbolicLink;
        }

        /// <summary>Checks whether the specified file attributes values indicate a character or block device.</summary>
        /// <param name="attributes">The file attributes as specified in external file attributes.</param>
        /// <returns><b>true</b> if the file attributes indicate a character or block device; otherwise <b>false</b>.</returns>
        public static bool IsDevice(int? attributes) {
            // Character and block devices share the device bit pattern, but each is matched on its
            // own masked value.
            return IsCharacterDevice(attributes) || IsBlockDevice(attributes);
        }
        private static bool IsCharacterDevice(int? attributes) {
            if (!attributes.HasValue) return false; // No information about what is specified.
            return (attributes.Value & UnixFileTypeMask) == UnixCharacterDevice;
        }
        private static bool IsBlockDevice(int? attributes) {
            if (!attributes.HasValue) return false; // No information about what is specified.
            return (attributes.Value & UnixFileTypeMask) == UnixBlockDevice;
        }
    }
}
