/// <summary>
/// Numbers high-level FTP operations, from Connect (1) to GetFileSize (12).
/// </summary>
internal enum FtpOperation
{
    Connect = 1,
    Login = 2,
    Disconnect = 3,
    List = 4,
    Download = 5,
    Upload = 6,
    Delete = 7,
    Rename = 8,
    CreateDirectory = 9,
    RemoveDirectory = 10,
    ChangeDirectory = 11,
    GetFileSize = 12
}
