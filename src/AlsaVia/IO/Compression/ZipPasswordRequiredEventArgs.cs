namespace AlsaVia.IO.Compression
{
    using System;
    using System.Security.Permissions;

    /// <summary>
    /// Provides information required for the password processing event.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipPasswordRequiredEventArgs : EventArgs
    {
        private ArchivePasswordReason _reason;
        private string _archiveItemPath, _externalItemPath, _password;
        private ArchivePasswordActions _possibleActions, _action;




        /// <summary>
        /// The reason why the password is being requested.
        /// </summary>
        public ArchivePasswordReason Reason
        {
            get { return _reason; }
        }


        /// <summary>
        /// The path of the encrypted archive item the password has been requested for.
        /// </summary>
        public string ArchiveItemPath
        {
            get { return _archiveItemPath; }
        }


        /// <summary>
        /// The path of the external file (or directory) that is about to be encrypted and added to the archive.
        /// </summary>
        public string ExternalItemPath
        {
            get { return _externalItemPath; }
        }


        /// <summary>
        /// The password to use to decode or encode the entry.
        /// </summary>
        public string Password
        {
            get { return _password; }
            // Accepted as is, including null. The operation decides what a missing password means.
            set { _password = value; }
        }

        /// <summary>
        /// Indicates the set of possible actions that can be performed with the <see cref="Action"/> property.
        /// </summary>
        public ArchivePasswordActions PossibleActions
        {
            get { return _possibleActions; }
        }


        /// <summary>
        /// Gets or sets the action to be taken by the archive operation.
        /// </summary>
        public ArchivePasswordActions Action
        {
            get { return _action; }
            set
            {
                Check.ValidateEnum(value, "value");
                // Combined values pass only if every bit is in the offered set.
                if (!IsActionPossible(value))
                    throw new InvalidOperationException(string.Format(ZipArchive.InvariantCulture, Res.Global_InvalidActionForState, value));

                _action = value;
            }
        }


        internal ZipPasswordRequiredEventArgs(ArchivePasswordReason reason, string archiveItemPath, string externalItemPath, bool skippingNotPossible)
        {
            // UsePassword is the default and is always in the possible set, so a handler that does
            // nothing still leaves a valid action.
            _action = ArchivePasswordActions.UsePassword;
            _reason = reason;
            _archiveItemPath = archiveItemPath;
            _externalItemPath = externalItemPath;

            // SkipFile is left out when the caller reports that skipping is impossible. Setting
            // Action to SkipFile then throws InvalidOperationException.
            if (skippingNotPossible)
                _possibleActions = ArchivePasswordActions.UsePassword | ArchivePasswordActions.Cancel;
            else
                _possibleActions = ArchivePasswordActions.UsePassword | ArchivePasswordActions.SkipFile | ArchivePasswordActions.Cancel;
        }


        /// <summary>
        /// Determines whether the specified action is possible and thus can be selected with the <see cref="Action"/> property.
        /// </summary>
        /// <param name="action">One or more (bitwise or) values of the <see cref="ArchivePasswordActions"/> enumeration to test.</param>
        /// <returns>true if the specified action (or set of possible actions) is possible; otherwise false.</returns>
        public bool IsActionPossible(ArchivePasswordActions action)
        {
            // A subset test. An action of 0 always passes.
            return (action & _possibleActions) == action;
        }
    }
}
