namespace AlsaVia.IO.Compression
{
    using System;
    using AlsaVia.FileSystem;
    using System.Security.Permissions;

    /// <summary>
    /// Provides information for the event that is raised if an error, a data loss, or an external change is detected during an archive operation.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipProblemDetectedEventArgs : EventArgs
    {
        /// <summary>
        /// The problem is passed in as a ZipException, and the path and problem-type properties
        /// read through to it, so it must not be null.
        /// </summary>
        private ArchiveOperation  _operation;
        private ZipException      _exception;
        /// <summary>
        /// _possibleActions is a bit set that limits which values the Action setter accepts;
        /// _action starts as the default chosen by the caller.
        /// </summary>
        private ArchiveProblemActions _possibleActions, _action;
        /// <summary>
        /// These are runtime values captured when the args object is built. They can differ from
        /// what the archive's directory records if the item changed during the operation.
        /// </summary>
        private long _runtimeSourceLength, _runtimeDestinationLength;
        private DateTime _runtimeSourceLastWriteTime, _runtimeDestinationLastWriteTime;
        private string _nameSuggestion;
        /// <summary>
        /// The characters rejected by the NewName setter. The caller supplies them, so the rule can
        /// differ between operations.
        /// </summary>
        private char[] _invalidPathChars;



        /// <summary>
        /// Gets the archive operation during which the current problem was detected.
        /// </summary>
        public ArchiveOperation Operation
        {
            get { return _operation; }
        }


        /// <summary>
        /// Gets an exception object that describes the problem.
        /// </summary>
        public ZipException Exception
        {
            get { return _exception; }
        }


        /// <summary>
        /// The path of the archive item that is involved in the problem. The path is relative to the root of the archive.
        /// </summary>
        public string ArchiveItemPath
        {
            // This is null when the exception was not raised for an archive item.
            get { return _exception.ArchiveItemPath; }
        }


        /// <summary>
        /// The byte length of the archive item that is involved in the problem.
        /// </summary>
        public long ArchiveItemLength
        {
            get { return _runtimeSourceLength; }
        }


        /// <summary>
        /// The date and time when the archive item that is involved in the problem was last modified.
        /// </summary>
        public DateTime ArchiveItemLastWriteTime
        {
            get { return _runtimeSourceLastWriteTime; }
        }


        /// <summary>
        /// The path of the file system item outside the archive that is involved in the problem.
        /// </summary>
        public string ExternalItemPath
        {
            // This is null when the exception was not raised for an external file system item.
            get { return _exception.ExternalItemPath; }
        }


        /// <summary>
        /// The byte length of the external file system item that is involved in the problem.
        /// </summary>
        public long ExternalItemLength
        {
            get { return _runtimeDestinationLength; }
        }


        /// <summary>
        /// The date and time when the external file system item that is involved in the problem was last modified.
        /// </summary>
        public DateTime ExternalItemLastWriteTime
        {
            get { return _runtimeDestinationLastWriteTime; }
        }


        /// <summary>
        /// Gets the type of problem detected.
        /// </summary>
        public ArchiveProblemType ProblemType
        {
            get { return _exception.ProblemType; }
        }


        /// <summary>
        /// Gets the set of possible actions that can be performed with the <see cref="Action"/> property.
        /// </summary>
        public ArchiveProblemActions PossibleActions
        {
            get { return _possibleActions; }
        }


        /// <summary>
        /// Gets or sets the action to be taken by the archive operation.
        /// </summary>
        public ArchiveProblemActions Action
        {
            get { return _action; }
            set
            {
                // Undefined enum values are rejected first, so an out-of-range value fails as an
                // argument error rather than as an action that is not possible.
                Check.ValidateEnum(value, "value");
                // A combined value passes only if every bit in it is possible. For example, if the
                // possible set is Rename|Skip, then Rename passes and Rename|Cancel throws.
                if (!IsActionPossible(value))
                    throw new InvalidOperationException(string.Format(ZipArchive.InvariantCulture, Res.Global_InvalidActionForState, value));

                _action = value;
            }
        }


        /// <summary>
        /// Gets or sets the name that is to be used when an archive operation is <see cref="ArchiveProblemActions.Rename">resumed after a rename operation</see> to resolve the problem detected.
        /// </summary>
        public string NewName
        {
            get { return _nameSuggestion; }
            set
            {
                // A handler may only replace the suggestion with a usable path. Null, empty and
                // invalid names are rejected, so the operation never sees them.
                if (value == null)
                    throw new ArgumentNullException("value", Res.Global_PathNull);

                if (value.Length == 0)
                    throw new ArgumentException(Res.Global_PathEmpty, "value");

                // Only the characters supplied at construction are checked. Length and reserved
                // names are not checked here.
                if (value.IndexOfAny(_invalidPathChars) >= 0)
                    throw new ArgumentException(string.Format(ZipArchive.InvariantCulture, Res.Global_PathContainsInvalidChar, value), "value");

                _nameSuggestion = value;
            }
        }


        internal ZipProblemDetectedEventArgs(ZipException exception, FileProblemArgs defaultAction, ArchiveOperation operation, long sourceLength, DateTime sourceLastWriteTime, long destinationLength, DateTime destinationLastWriteTime, char[] invalidPathChars)
        {
            _operation      = operation;
            _exception      = exception;
            _action         = (ArchiveProblemActions)defaultAction.Reaction;
            // Bit 0x200 is always cleared from the offered set, so no handler can select it
            // through Action even if the default offered it.
            _possibleActions = (ArchiveProblemActions)((int)defaultAction.PossibleReactions & ~0x200);
            // The suggested name is taken as given. The NewName setter checks are not applied to
            // it.
            _nameSuggestion = defaultAction.NewName;
            _runtimeSourceLength = sourceLength;
            _runtimeSourceLastWriteTime = sourceLastWriteTime;
            _runtimeDestinationLength = destinationLength;
            _runtimeDestinationLastWriteTime = destinationLastWriteTime;
            _invalidPathChars = invalidPathChars;
        }


        /// <summary>
        /// Determines whether the specified action is possible and thus can be selected with the <see cref="Action"/> property.
        /// </summary>
        /// <param name="action">One or more (bitwise or) values of the <see cref="ArchiveProblemActions"/> enumeration to test.</param>
        /// <returns>true if the specified action (or set of possible actions) is possible; otherwise false.</returns>
        public bool IsActionPossible(ArchiveProblemActions action)
        {
            // A subset test. An action of 0 (no bits) is always reported as possible.
            return (action & _possibleActions) == action;
        }
    }
}
