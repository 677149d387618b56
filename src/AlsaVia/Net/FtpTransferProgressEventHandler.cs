namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the AsyncProgress event raised during an async transfer.
    /// </summary>
    public delegate void FtpTransferProgressEventHandler(object sender, FtpTransferProgressEventArgs e);
}
