using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlsaVia.Legacy;
using AlsaVia.Net;
using Xunit;

namespace AlsaVia.Tests
{
	// Part 013 against chronyd (NTP, 127.0.0.1:10123) and xinetd (Time 10037, Daytime 10013),
	// started by tests/hosts/ntp.start.sh. No test sets this machine's clock.
	public class NtpTests
	{
		// Every constructor runs the licence check first (TimeBase.ValidateServer), so a client is
		// taken uninitialized and given what its field initializers and constructor set after it.
		static T Client<T>(int port, string host = "127.0.0.1") where T : TimeBase
		{
			T client = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
			foreach (var (name, value) in new (string, object)[] { ("serverName", host), ("serverPort", port), ("syncRoot", new object()) })
				typeof(TimeBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, value);
			client.Timeout = 5000;
			if (client is Ntp ntp)
				ntp.VersionNumber = 3;
			return client;
		}

		static void Near(DateTime time) => Assert.InRange((time - DateTime.Now).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));

		[Fact]
		public void NtpGivesTimeAndClockOffset()
		{
			Ntp ntp = Client<Ntp>(10123);
			NtpResponse response = ntp.GetTime();
			// chronyd serves this machine's own clock, so the offset and delay are tiny.
			Assert.InRange(response.TimeOffset.TotalSeconds, -1, 1);
			Assert.InRange(response.RoundTripDelay.TotalSeconds, 0, 0.5);
			Near(((TimeBase)ntp).GetTime());
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TimeAndDaytimeGiveTime(bool tcp)
		{
			Time time = Client<Time>(10037);
			time.UseTcp = tcp;
			Near(time.GetTime());
			Daytime daytime = Client<Daytime>(10013);
			daytime.UseTcp = tcp;
			Near(daytime.GetTime());
		}

		[Fact]
		public async Task AsyncAndLegacyCallsGiveTime()
		{
			Assert.InRange((await Client<Ntp>(10123).GetTimeAsync()).TimeOffset.TotalSeconds, -1, 1);
			Time time = Client<Time>(10037);
			Near(time.EndGetTime(time.BeginGetTime(null, null)));
			// An IAsyncResult from another instance is refused.
			Assert.Throws<ArgumentException>(() => time.EndGetTime(Client<Time>(10037).BeginGetTime(null, null)));
		}

		[Fact]
		public void UnreachableServerAndBadHostNameEndInLibraryExceptions()
		{
			Ntp ntp = Client<Ntp>(10124);
			ntp.Timeout = 1000;
			Assert.Contains("timed out", Assert.Throws<NtpException>(() => ntp.GetTime()).Message);
			Time time = Client<Time>(10038);
			time.UseTcp = true;
			Assert.Contains("probably down", Assert.Throws<TimeException>(() => time.GetTime()).Message);
			Assert.Contains("Socket error", Assert.Throws<TimeException>(() => Client<Time>(37, "no-such-host.invalid").GetTime()).Message);
			Assert.Contains("Socket error", Assert.Throws<NtpException>(() => Client<Ntp>(123, "no-such-host.invalid").GetTime()).Message);
		}

		[Fact]
		public void LegacySynchronizeSystemClock_SilentServer_EndsInTimeout()
		{
			// Nothing answers on this port, so the clock is never set.
			using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			Ntp ntp = Client<Ntp>(((IPEndPoint)silent.Client.LocalEndPoint).Port);
			ntp.Timeout = 1000;
			IAsyncResult ar = TimeBaseExtensions.BeginSynchronizeSystemClock(ntp, null, null);
			Assert.Contains("timed out", Assert.Throws<TimeException>(() => TimeBaseExtensions.EndSynchronizeSystemClock(ntp, ar)).Message);
		}

		// A one-shot server that answers an NTP request with the given reply.
		static int Answer(Func<byte[], byte[]> reply)
		{
			UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			_ = Task.Run(async () =>
			{
				using (server)
				{
					UdpReceiveResult request = await server.ReceiveAsync();
					await server.SendAsync(reply(request.Buffer), request.RemoteEndPoint);
				}
			});
			return ((IPEndPoint)server.Client.LocalEndPoint).Port;
		}

		[Theory]
		[InlineData(0x24, 0, 48, "reason RATE")]      // kiss-o'-death: stratum 0, code in bytes 12-15
		[InlineData(0x1B, 2, 48, "Invalid NTP mode 3")] // the request echoed back
		[InlineData(0x24, 2, 47, "Invalid NTP packet size of 47")]
		public void BadRepliesAreRefused(byte first, byte stratum, int length, string message)
		{
			int port = Answer(request =>
			{
				byte[] reply = new byte[length];
				reply[0] = first;
				reply[1] = stratum;
				"RATE"u8.CopyTo(reply.AsSpan(12));
				return reply;
			});
			Assert.Contains(message, Assert.Throws<NtpException>(() => Client<Ntp>(port).GetTime()).Message);
		}

		[Theory]
		[InlineData("15 MAR 24 12:00:00 EST\r\n", "2024-03-15T17:00:00Z")]
		[InlineData("Friday, March 15, 2024 12:00:00 -0330", "2024-03-15T15:30:00Z")]
		[InlineData("Fri Mar 15 12:00:00 2024", "2024-03-15T12:00:00")] // no zone: the server's wall clock
		public void DaytimeFormatsParse(string daytime, string utc)
		{
			Assert.Equal(DateTime.Parse(utc).ToUniversalTime(), Daytime.Parse(daytime).ToUniversalTime());
		}

		[Fact]
		public void UnknownDaytimeFormatIsRefused()
		{
			Assert.Throws<TimeException>(() => Daytime.Parse("no time here"));
		}
	}
}
