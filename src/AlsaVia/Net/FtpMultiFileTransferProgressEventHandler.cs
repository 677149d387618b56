namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the AsyncProgress event raised during an async multiple file transfer.
    /// </summary>
    public delegate void FtpMultiFileTransferProgressEventHandler(object sender, FtpMultiFileTransferProgressEventArgs e);
}
