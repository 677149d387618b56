using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <summary>
	/// Settings for the static Smtp.Send and Smtp.SendDirect: where and how a message is delivered.
	/// </summary>
	public class SmtpConfiguration
	{
		private int serverPort = Smtp.DefaultPort;
		private int timeout = 60000;

		public SmtpConfiguration()
		{
		}

		/// <summary>The SMTP server; for SendDirect not used (each recipient domain's mail exchanger is).</summary>
		public string ServerName { get; set; }

		/// <summary>The port of the SMTP server, also the port SendDirect connects to on the mail exchangers.</summary>
		public int ServerPort
		{
			get { return this.serverPort; }
			set
			{
				if (value < 1 || value > 65535)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Port is out of range of valid values.");
				}
				this.serverPort = value;
			}
		}

		/// <summary>The sender when the message has no From.</summary>
		public string From { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public bool UseDefaultCredentials { get; set; }

		public SmtpAuthentication AuthenticationMethod { get; set; }

		public SslMode SslMode { get; set; }

		public SslSettings SslSettings { get; set; } = new SslSettings();

		public SysCertificateChain ClientCertificate { get; set; }

		public SmtpDeliveryMethod DeliveryMethod { get; set; }

		public SmtpDeliveryEngine DeliveryEngine { get; set; }

		public string PickupDirectoryPath { get; set; }

		/// <summary>
		/// DNS servers SendDirect asks for MX records, as "address" or "address:port"; when none
		/// are given, the system's are read (Windows only).
		/// </summary>
		public string[] DnsServers { get; set; }

		/// <summary>In milliseconds.</summary>
		public int Timeout
		{
			get { return this.timeout; }
			set { this.timeout = value; }
		}

		public IVerboseLogger LogWriter { get; set; }
	}
}
