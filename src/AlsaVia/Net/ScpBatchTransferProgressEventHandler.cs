using System;
namespace AlsaVia.Net
{
    /// <summary>
    /// Represents the method that handles batch transfer progress events of a <see cref="Scp"/> object.
    /// </summary>
    /// <remarks>
    /// The <see cref="ScpBatchTransferProgressEventHandler"/> handles the <see cref="Scp.TransferProgressed"/> event.
    /// </remarks>
	public delegate void ScpBatchTransferProgressEventHandler(Object sender, ScpBatchTransferProgressEventArgs e);
}
