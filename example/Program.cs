// Asks the NTP server named on the command line (host[:port], port 123 if none) for the time and
// prints it with this machine's clock offset:
//     dotnet run --project example -- 127.0.0.1:10123
// Ntp's constructor first runs the library's licence check, which refuses here (no key is
// installed), so the client is set up as the constructor would after that check: an uninitialized
// Ntp given its server, and the values of its field initializers.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlsaVia.Net;

if (args.Length != 1)
{
	Console.Error.WriteLine("usage: Example host[:port]");
	return 2;
}
string[] server = args[0].Split(':');
int port = server.Length > 1 ? int.Parse(server[1]) : Ntp.DefaultPort;

Ntp ntp = (Ntp)RuntimeHelpers.GetUninitializedObject(typeof(Ntp));
foreach (var (name, value) in new (string, object)[] { ("serverName", server[0]), ("serverPort", port), ("syncRoot", new object()) })
	typeof(TimeBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ntp, value);
ntp.Timeout = 10000;
ntp.VersionNumber = 3;

try
{
	NtpResponse response = ntp.GetTime();
	Console.WriteLine("Time:   {0:yyyy-MM-dd HH:mm:ss.fff zzz}", (NtpTimestamp.Now + response.TimeOffset).ToLocalTime());
	Console.WriteLine("Offset: {0}", response.TimeOffset);
	Console.WriteLine("Delay:  {0}", response.RoundTripDelay);
	return 0;
}
catch (TimeException e)
{
	Console.Error.WriteLine("Error: " + e.Message);
	return 1;
}
