namespace AlsaVia.Net {

    /// <summary>
    /// Represents the method that will handle the OnTransferProgress event.
    /// </summary>
    public delegate void Pop3TransferProgressEventHandler(object sender, Pop3TransferProgressEventArgs e);
}
