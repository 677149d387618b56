namespace AlsaVia.Net {

    /// <summary>
    /// Specifies possible transfer states of a Pop3 object.
    /// </summary>
    public enum Pop3TransferState {

        /// <summary>
        /// There is no file transfer in progress.
        /// </summary>
        None,

        /// <summary>
        /// A file or list is being downloaded to the client.
        /// </summary>
        Downloading,
    }
}
