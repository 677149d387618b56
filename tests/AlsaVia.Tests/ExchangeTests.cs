using AlsaVia.Net;
using AlsaVia.Stubs;
using Xunit;

namespace AlsaVia.Tests;

// Exchange Web Services jobs of MsExchange (005) against the stand-in EWS server (stubs/Exchange).
public class ExchangeTests : IDisposable
{
	readonly EwsServer server = new EwsServer("alice", "Secret1",
		new Dictionary<string, string> { { "Alice Smith", "alice@example.test" }, { "Bob Jones", "bob@example.test" } });

	public void Dispose() => server.Dispose();

	// Begins behind the licence check: ConnectCore is what Connect runs after it.
	MsExchange Open(string password = "Secret1")
	{
		MsExchange client = new MsExchange();
		client.ConnectCore("127.0.0.1", server.Port, SslMode.None);
		client.Login("alice", password, MsExchangeAuthentication.Basic);
		return client;
	}

	[Fact]
	public void ConnectAndLogin_ProbesServerVersion()
	{
		using MsExchange client = Open();
		Assert.True(client.IsAuthenticated);
		Assert.Equal(new Version(15, 1, 2507, 6), client.ServerInfo.Version);
		Assert.Equal(new[] { "GetFolder" }, server.Operations);
	}

	[Fact]
	public void Login_WrongPassword_Throws()
	{
		MsExchangeException e = Assert.Throws<MsExchangeException>(() => Open("wrong"));
		Assert.Equal(MsExchangeExceptionStatus.LoginRequired, e.Status);
	}

	[Fact]
	public void Connect_IsBehindTheLicenceCheck()
	{
		Assert.Throws<LicensingException>(() => new MsExchange().Connect("127.0.0.1", server.Port, SslMode.None));
	}
}
