/// <summary>
/// Names directory listing formats, with None and Unknown as bounds.
/// </summary>
internal enum FtpListingFormat
{
    None = 0,
    Unix = 1,
    Windows = 2,
    Vms = 3,
    Netware = 4,
    Os2 = 5,
    Tandem = 6,
    MacOs = 7,
    Mlsd = 8,
    Eplf = 9,
    As400 = 10,
    Mvs = 11,
    Unknown = 12
}
