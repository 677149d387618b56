/// <summary>
/// Direction of a data transfer, with None at 0.
/// </summary>
internal enum TransferDirection
{
    None = 0,
    Download = 1,
    Upload = 2
}
