/// <summary>
/// Numbers the standard FTP command verbs from 1 to 27, one member per command, such as USER, RETR
/// and NLST.
/// </summary>
internal enum FtpCommandCode
{
    User = 1,
    Pass = 2,
    Acct = 3,
    Cwd = 4,
    Cdup = 5,
    Quit = 6,
    Rein = 7,
    Port = 8,
    Pasv = 9,
    Type = 10,
    Stru = 11,
    Mode = 12,
    Retr = 13,
    Stor = 14,
    Stou = 15,
    Appe = 16,
    Allo = 17,
    Rest = 18,
    Rnfr = 19,
    Rnto = 20,
    Abor = 21,
    Dele = 22,
    Rmd = 23,
    Mkd = 24,
    Pwd = 25,
    List = 26,
    Nlst = 27
}
