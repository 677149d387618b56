/// <summary>
/// Chooses between active and passive FTP data connections.
/// </summary>
internal enum DataConnectionMode
{
    Active = 0,
    Passive = 1
}
