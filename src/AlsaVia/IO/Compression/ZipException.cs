namespace AlsaVia.IO.Compression
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Represents errors that occur while working with ZIP archives.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipException : Exception
    {
        /// <summary>
        /// Returns a string representation of the current exception.
        /// </summary>
        /// <returns>A string representation of the current exception.</returns>
        public override string ToString()
        {
            // ToString keeps the base text but inserts the problem type right after the "Type:
            // Message" header.
            string s = base.ToString();

            // The period at the end is trimmed so the header still matches when the message ends
            // with one. The base text then continues past that point, so the insertion goes before
            // any remaining part of the message.
            string typeName = string.Format("{0}: {1}", this.GetType().FullName, this.Message).TrimEnd('.');

            // If the header is not found (for example, with a different message layout), the base
            // text is returned unchanged instead of being inserted in the wrong place.
            if (s.StartsWith(typeName))
                return s.Insert(typeName.Length, string.Format(ZipArchive.InvariantCulture, " ({0})", this.ProblemType));

            return s;
        }


        /// <summary>
        /// Gets the type of problem that has caused the current exception.
        /// </summary>
        public ArchiveProblemType ProblemType
        {
            get
            {
                // The values live in Exception.Data, so they survive serialization without a
                // custom GetObjectData.
                object problemType = this.Data["ProblemType"];

                if (problemType is ArchiveProblemType)
                    return (ArchiveProblemType)problemType;

                // A missing or wrong-typed entry falls back to OperationFailure, so the property
                // never throws.
                return ArchiveProblemType.OperationFailure;
            }
        }


        /// <summary>
        /// Gets the path of the archive item that caused the exception, or null if the problem has not been detected in the context of an archive item.
        /// </summary>
        public string ArchiveItemPath
        {
            // The "as" cast returns null both when the key is missing and when the value is not a
            // string.
            get { return this.Data["ArchiveItemPath"] as string; }
        }


        /// <summary>
        /// Gets the path of the file system item outside the archive that has caused the exception, or null if the problem has not been detected in the context of an external item.
        /// </summary>
        public string ExternalItemPath
        {
            get { return this.Data["ExternalItemPath"] as string; }
        }


        /// <summary>
        /// Initializes a new instance of the ZipException class.
        /// </summary>
        public ZipException()
            : this(null, ArchiveProblemType.OperationFailure)
        {}


        /// <summary>
        /// Initializes a new instance of the ZipException class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public ZipException(string message)
            : this(message, ArchiveProblemType.OperationFailure)
        { }


        /// <summary>
        /// Initializes a new instance of the ZipException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ZipException(string message, Exception inner)
            : this(message, inner, ArchiveProblemType.OperationFailure, null, null)
        {}


        /// <summary>
        /// Initializes a new instance of the ZipException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ZipException(string message, ZipException inner)
            : this(message, inner, inner == null ? ArchiveProblemType.OperationFailure : inner.ProblemType, inner == null ? null : inner.ArchiveItemPath, inner == null ? null : inner.ExternalItemPath)
        {}


        /// <summary>
        /// Initializes a new instance of the ZipException class with a specified error message and error problem type.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public ZipException(string message, ArchiveProblemType problemType)
            : this(message, null, problemType, null, null)
        {}


        /// <summary>
        /// Initializes a new instance of the ZipException class with a specified error message, error problem type and archive and file system item paths.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public ZipException(string message, ArchiveProblemType problemType, string archiveItemPath, string externalItemPath)
            : this(message, null, problemType, archiveItemPath, externalItemPath)
        {}


        /// <summary>
        /// Initializes a new instance of the ZipException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ZipException(string message, Exception inner, ArchiveProblemType problemType, string archiveItemPath, string externalItemPath)
            : base(message, inner)
        {
            // The external path is stored unchanged, including null. Only the archive path is
            // normalized.
            this.Data["ProblemType"]      = problemType;
            this.Data["ExternalItemPath"] = externalItemPath;

            // A null archive path leaves the key unset, so ArchiveItemPath reads back as null.
            if (archiveItemPath != null)
            {
                // normalize to internal representation

                if (Path.DirectorySeparatorChar != '/')
                    archiveItemPath = archiveItemPath.Replace('/', Path.DirectorySeparatorChar);

                // After separators are converted, an empty string or "." becomes the root
                // separator, matching how progress events present archive paths.
                if (archiveItemPath.Length == 0 || archiveItemPath == ".")
                {
                    this.Data["ArchiveItemPath"] = Path.DirectorySeparatorChar.ToString();
                }
                else if (archiveItemPath.Length > 1 && archiveItemPath[0] == '.' && archiveItemPath[1] == Path.DirectorySeparatorChar)
                {
                    this.Data["ArchiveItemPath"] = archiveItemPath.Remove(0, 1);
                }
                else if (archiveItemPath[0] != Path.DirectorySeparatorChar)
                {
                    this.Data["ArchiveItemPath"] = string.Concat(Path.DirectorySeparatorChar, archiveItemPath);
                }
                else
                {
                    this.Data["ArchiveItemPath"] = archiveItemPath;
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the ZipException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected ZipException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
    }
}
