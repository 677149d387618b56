namespace AlsaVia.Net
{
	/// <summary>
	/// The kind of server (or its quirk, or its security mechanism) that Ftp has recognized from
	/// its greeting, features and replies; Ftp adapts its commands to it.
	/// </summary>
	internal enum FtpNamingFormat
	{
		Unknown,
		Legacy,
		Mainframe,
		Vms,
		MicrosoftIis5,
		EftServer,
		Nofeel,
		MultiAuth,
		BrokenPassive,
		BrokenGetAccount,
		ClientTypeServer,
		CountBasedRange,
		FileZilla,
		Gene6,
		ProFtpd,
		SecureTransport,
		ServU,
		VShell,
		As400,
		VsFtpd,
		WsFtp,
		WuFtpd,
		XfbGateway,
		ZFtpServer,
		GssApi,
		Adat
	}
}
