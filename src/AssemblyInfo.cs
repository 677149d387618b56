using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyProduct("FtpSslSftpBridge")]
[assembly: AssemblyTitle("FtpSslSftpBridge")]
[assembly: AssemblyDescription("FtpSslSftpBridge")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: Guid("9BEE240A-B533-4064-8C73-A052C126B227")]
[assembly: AssemblyVersion("1.2.241.28")]
[assembly: AssemblyFileVersion("1.2.241.28")]
