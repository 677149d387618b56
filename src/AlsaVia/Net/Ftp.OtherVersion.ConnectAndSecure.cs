/*
 * Opens, secures and closes the FTP control connection, then probes what the server supports.
 * Connect_Network picks the proxy in ___ddG9C, can start TLS before any reply is read, reads the
 * welcome reply, logs in through FTP-style proxies and tags the server type in ___ddN9C from reply
 * text; it then can upgrade the channel with AUTH or the tunnel handshake. ___ddN9C is shared
 * state: later probes refine it, and DetectClientTypes, DetectPeculiarities, CrackPath and UseMlst
 * branch on it. Every failure closes the connection and passes through FatalError before it is
 * rethrown. Static helpers check path, offset and stream arguments.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;
using AlsaVia;
using AlsaVia.Net;
using AlsaVia.Core;

namespace AlsaVia.Net
{
	/// <summary>
	/// Represents a File Transfer Protocol client instance.
	/// </summary>
	public partial class Ftp : ClientConnector, IFileTransferClient, IHasOptions
	{
		/// <summary>
		/// Mask cleared from parameters.AllowedSuites by the tunnel handshake when the SITE VERS
		/// reply description starts with "4.7".
		/// </summary>
		private const TlsCipherSuite Tumbleweed47ExcludedSuites = (TlsCipherSuite)0xC0C600;

		/// <summary>
		/// Runs the whole connect sequence and returns the raw reply used for server detection: the
		/// welcome, or the proxy's reply to SITE, OPEN or USER when those steps run. SetLastState
		/// and LeaveTransaction only run on success; failures close the connection.
		/// </summary>
		string Connect_Network(string serverName, int serverPort, TlsParameters parameters, FtpSecurity security)
		{
			Initialize();

			try
			{
				try
				{
					// A bypassed host, or a set ___ddG8C, gets a fresh FtpProxy in ___ddG9C;
					// otherwise ___ddH8C is used as is.
					if (___ddH8C.IsBypassed(serverName, serverPort) || ___ddG8C != null)
					{
						___ddG9C = new FtpProxy();
					}
					else
					{
						___ddG9C = ___ddH8C;
					}

					// FTP-level proxies relay plain commands, so any TLS mode with them is refused
					// before a socket is opened.
					if (security != FtpSecurity.None)
					{
						switch (___ddG9C.ProxyType)
						{
							case FtpProxyType.FtpSite:
							case FtpProxyType.FtpUser:
							case FtpProxyType.FtpOpen:
								throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
						}
					}

					SetLastState(FtpState.Connecting);
					this.Log(LogLevel.Info, "Connecting to {0}:{1} using {2} {3}.", serverName, serverPort, ___ddSMA, Misc.NiceString(GetType()));

					if (___ddG8C != null)
					{
						this.Log(LogLevel.Info, "Using proxy {0}.", ___ddG8C);
					}
					else
					if (___ddH8C != null)
					{
						this.Log(LogLevel.Info, "Using proxy {0}.", ___ddH8C);
					}

					___ddB8C = new FtpConnection(this, ___ddG8C, serverName, serverPort);
					// ServerName must be set before PrepareForSecureChannel, which uses it as the
					// default CommonName.
					ServerName = serverName;
					ServerPort = serverPort;

					// Implicit mode negotiates TLS right after the connect, before the welcome
					// reply is read.
					if (security == FtpSecurity.Implicit)
					{
						___ddB8C.SetTumbleweedDebug(___ddC8C, ___ddA8C);
						parameters = PrepareForSecureChannel(parameters);

						try
						{
							___ddB8C.InitializeTls(parameters);

							if (___ddD8C.ReuseControlConnectionSession)
							{
								___ddX9C = ___ddB8C.TlsSocket.Session;
							}
						}
						catch (TlsException ex)
						{
							// TlsData holds what the server sent in place of a TLS handshake; its
							// text picks a clearer error.
							string data = ex.Data["TlsData"] as string;

							if (data != null)
							{
								if (data.StartsWith("SSH-", StringComparison.Ordinal))
								{
									throw new FtpException("AlsaVia FTP/SSL does not support SFTP/SSH protocol. Use AlsaVia SFTP or SSH component instead.", ex, FtpExceptionStatus.ServerProtocolViolation);
								}

								// Three digits then a space or dash looks like an FTP reply line,
								// for example "220 ready", so the server expects plain or explicit
								// mode.
								if (data.Length >= 4 && Char.IsNumber(data[0]) && Char.IsNumber(data[1]) && Char.IsNumber(data[2]))
								{
									if (data[3] == ' ' || data[3] == '-')
									{
										throw new FtpException("Unable to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Try using explicit security mode instead.", ex, FtpExceptionStatus.ServerProtocolViolation);
									}
								}
							}

							// Any other handshake failure is rewrapped, and the catch below closes
							// the connection with CloseReason.Failure.
							throw new TlsException(ex.Message, ex);
						}

						___ddW9C = true;
						___ddW8A = parameters;
						___ddY9C = security;
						___ddU9C = true;
					}

					SetLastState(FtpState.Reading);

					FtpResponse resp;

					try
					{
						resp = ReadResponse(2);
					}
					catch (FtpException ex)
					{
						if (ex.Status == FtpExceptionStatus.Timeout)
						{
							throw new FtpException("Timeout exceeded while waiting for welcome message. Make sure you are connecting to an ordinary FTP or explicitly secured FTP/SSL server.", ex, FtpExceptionStatus.Timeout);
						}

						throw new FtpException(ex);
					}

					// ___ddJ9C and ___ddK9C stay empty except for FtpUser proxies, which fill them
					// as suffixes for the later login.
					___ddJ9C = "";
					___ddK9C = "";

					FtpProxyType proxyType = ___ddG9C.ProxyType;

					// A non-default port is appended so proxy commands name it, for example SITE
					// srv:2121.
					if (serverPort != DefaultPort)
					{
						serverName += ":" + serverPort;
					}

					string welcomeHead = resp.Raw;

					switch (proxyType)
					{
						case FtpProxyType.FtpSite:
						case FtpProxyType.FtpOpen:
							// Logs in to the proxy first when it has a user name; PASS is only
							// sent when USER gets a 3xx reply.
							if (!String.IsNullOrEmpty(___ddG9C.UserName))
							{
								SendCommand("USER " + ___ddG9C.UserName);
								resp = ReadResponse(0);

								if (resp.Group == 3)
								{
									string cmd = "PASS " + ___ddG9C.Password;
									// The logged copy keeps the length but hides the password:
									// "PASS secret" (11 chars) is logged as "PASS ******".
									string logCmd = "PASS ".PadRight(cmd.Length, '*');
									SendCommand(cmd, logCmd);
									resp = ReadResponse(0);
								}

								if (resp.Group != 2)
								{
									throw new FtpException(resp);
								}
							}

							if (proxyType == FtpProxyType.FtpSite)
							{
								SendCommand("SITE " + serverName);
							}
							else
							{
								SendCommand("OPEN " + serverName);
							}

							resp = ReadResponse(2);
							// After the proxy step, ___ddG9C keeps only the proxy type, so the
							// credentials no longer sit on it while StartTls still sees the type
							// and refuses TLS.
							var newProxy = new FtpProxy();
							newProxy.ProxyType = proxyType;
							___ddG9C = newProxy;
							break;
						case FtpProxyType.FtpUser:
							// Builds suffixes without sending anything: proxy user pu and server
							// srv:2121 give ___ddJ9C "@pu@srv:2121", and a proxy password p gives
							// ___ddK9C "@p".
							___ddJ9C = "@" + serverName;

							if (___ddG9C.UserName != null && ___ddG9C.UserName.Length > 0)
							{
								___ddJ9C = "@" + ___ddG9C.UserName + ___ddJ9C;

								if (___ddG9C.Password != null && ___ddG9C.Password.Length > 0)
								{
									___ddK9C = "@" + ___ddG9C.Password;
								}
							}

							var newProxy2 = new FtpProxy();
							newProxy2.ProxyType = proxyType;
							___ddG9C = newProxy2;
							break;
						case FtpProxyType.FtpDoubleLogin:
							// Double login sends the proxy user and target host in one USER
							// command, for example "USER pu@srv".
							string cmdLine = "USER " + ___ddG9C.UserName + "@" + serverName;
							SendCommand(cmdLine);
							resp = ReadResponse(0);

							if (resp.Group == 3)
							{
								string cmd = "PASS " + ___ddG9C.Password;
								string logCmd = "PASS ".PadRight(cmd.Length, '*');
								SendCommand(cmd, logCmd);
								resp = ReadResponse(0);
							}

							if (resp.Group != 2)
							{
								throw new FtpException(resp);
							}

							var newProxy3 = new FtpProxy();
							newProxy3.ProxyType = proxyType;
							___ddG9C = newProxy3;
							break;
						default:
							if (welcomeHead != null)
							{
								if (welcomeHead.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
								{
									___ddN9C = ProxyServerType.Microsoft;
								}
							}

							___ddG9C = ___ddG9C.CreateNew();
							break;
					}

					// Detection uses the latest reply: the welcome for direct and FtpUser
					// connections, or the reply from the SITE, OPEN or USER step when one ran.
					welcomeHead = resp.Raw;

					// The first marker found in the reply text sets ___ddN9C; order matters when a
					// reply holds more than one.
					if (welcomeHead != null)
					{
						if (welcomeHead.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.Microsoft;
						}
						else
						if (welcomeHead.IndexOf("GlobalSCAPE", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.GlobalSCAPE;
						}
						else
						if (welcomeHead.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.WS_FTP;
						}
						else
						if (welcomeHead.IndexOf("XFB Gateway", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.ConnectSecureSsh;
						}
						else
						if (welcomeHead.IndexOf("zFTPServer", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.WindRiver;
						}
						else
						if (welcomeHead.IndexOf("Serv-U", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.SolarWinds;
						}
						else
						if (welcomeHead.IndexOf("SecureTransport", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.MicroFocus;
						}
						else
						if (welcomeHead.IndexOf("VShell", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.VShell;
						}
						else
						if (welcomeHead.IndexOf("ProFTPD", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.ProFTPD;
						}
						else
						if (welcomeHead.IndexOf("Gene6", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.Gene6FTP;

							// Version becomes major*100+minor, so "v3.2.0" gives 302, the
							// threshold UseMlst checks.
							var versionValue =
								Regex.Match(welcomeHead, @".*v(\d+)\.(\d+)\..*");

							if (versionValue != null && versionValue.Groups.Count == 3)
							{
								___ddO9C =
									Int32.Parse(versionValue.Groups[1].Value) * 100
									+
									Int32.Parse(versionValue.Groups[2].Value);
							}
						}
						else
						if (welcomeHead.IndexOf("vsFTPd", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.vsFTPd;

							// Coarse version levels: 1.x gives 10, 2.0 gives 20, anything else 21.
							if (welcomeHead.IndexOf("vsFTPd 1.", StringComparison.Ordinal) >= 0)
							{
								___ddO9C = 10;
							}
							else
							if (welcomeHead.IndexOf("vsFTPd 2.0", StringComparison.Ordinal) >= 0)
							{
								___ddO9C = 20;
							}
							else
							{
								___ddO9C = 21;
							}
						}
					}

					___ddZ8C = true;

					// The tunnel mode ignores the configured SslUpgradeType and always uses the
					// tunnel handshake.
					if (security == FtpSecurity.Explicit || security == FtpSecurity.TumbleweedTunnel)
					{
						FtpSecureUpgradeType upgradeType;

						if (security == FtpSecurity.TumbleweedTunnel)
						{
							upgradeType = FtpSecureUpgradeType.TumbleweedTunnel;
						}
						else
						{
							upgradeType = ___ddD8C.SslUpgradeType;
						}

						InitializeAuth(parameters, upgradeType);

						___ddY9C = security;
					}

					DetectPeculiarities();
					LeaveTransaction();
					return welcomeHead;
				}
				catch (SocketException ex)
				{
					CloseConnection(CloseReason.NetworkError);
					throw new FtpException(ex, FtpExceptionStatus.SocketError);
				}
				catch (ProxySocketException ex)
				{
					CloseConnection(CloseReason.NetworkError);

					FtpExceptionStatus status;

					// Proxy socket failures keep their cause in the FtpException status; unknown
					// causes become SocketError.
					switch (ex.Status)
					{
						case ProxySocketExceptionStatus.ConnectFailure:
							status = FtpExceptionStatus.ConnectFailure;
							break;
						case ProxySocketExceptionStatus.NameResolutionFailure:
							status = FtpExceptionStatus.NameResolutionFailure;
							break;
						case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
							status = FtpExceptionStatus.ProxyNameResolutionFailure;
							break;
						case ProxySocketExceptionStatus.ConnectionClosed:
							status = FtpExceptionStatus.ConnectionClosed;
							break;
						default:
							status = FtpExceptionStatus.SocketError;
							break;
					}

					throw new FtpException(ex.Message, ex, status);
				}
				catch (TlsException ex)
				{
					CloseConnection(CloseReason.Failure);
					throw new TlsException(ex.Message, ex);
				}
				catch
				{
					CloseConnection(CloseReason.Failure);
					throw;
				}
			}
			catch (Exception ex)
			{
				FatalError(ex);
				throw;
			}
		}

		/// <summary>
		/// Disconnects from the server with a QUIT command.
		/// </summary>
		/// <returns>Response of the server to the QUIT command, or an empty string.</returns>
		[ApiEntry]
		public string Disconnect()
		{
			return Disconnect_Network();
		}

		/// <summary>
		/// Sends QUIT only from Ready or Processing and returns its raw reply; other states return
		/// "" without sending.
		/// </summary>
		String Disconnect_Network()
		{
			Initialize();

			try
			{
				if (___ddP5 == FtpState.NotConnected)
				{
					LeaveTransaction();
					return "";
				}

				// QUIT failures of these three types are ignored and give "". The finally block
				// closes the connection on every path, including after a successful QUIT.
				try
				{
					switch (___ddP5)
					{
						case FtpState.Ready:
						case FtpState.Processing:
							SendCommand("QUIT");
							var r = ReadResponse(2);
							return r.Raw;
					}

					return "";
				}
				catch (InvalidOperationException)
				{
				}
				catch (FtpException)
				{
				}
				catch (TlsException)
				{
				}
				finally
				{
					CloseConnection(CloseReason.Disconnect);
				}

				return "";
			}
			catch (Exception ex)
			{
				FatalError(ex);
				throw;
			}
		}

		/// <summary>
		/// Finds a line in the stored FEAT text, case-insensitive, and returns its parameters.
		/// "MLST type*;size*;" gives "type*;size*;", a bare "UTF8" line gives "", and a missing
		/// feature or missing text gives null. The name is used as a regex pattern, so it must hold
		/// no regex metacharacters.
		/// </summary>
		string GetParsedServerFeature(string name)
		{
			if (___ddSAA == null)
			{
				return null;
			}

			string pattern = String.Format(CultureInfo.InvariantCulture, @"^{0}(?:\x20(.*))?$", name);
			Regex reMLstName = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			var match = reMLstName.Match(___ddSAA);

			if (!match.Success)
			{
				return null;
			}

			return match.Result("$1");
		}

		/// <summary>
		/// Fills ___ddSAA with the FEAT reply minus its first line and turns known features into
		/// flags in ___ddD9C. For the server type matched first in the reply checks, FEAT is never
		/// sent, and ___ddD9C is left as it was.
		/// </summary>
		void DetectFeatures()
		{
			if (___ddD8C.DoNotDetectFeatures)
			{
				return;
			}

			if (___ddN9C == ProxyServerType.Microsoft)
			{
				___ddSAA = "";
				return;
			}

			SendCommand("FEAT");

			FtpResponse r = ReadResponse(0);
			string data;
			int i;
			FtpExtensions e;
			string s;

			switch (r.Group)
			{
				case 2:
					data = ResponseHelper.GetMultiLineText(r);
					this.___ddSAA = "";

					// Text with no newline, or a newline at index 0, leaves ___ddSAA empty, so
					// every lookup returns null.
					if (data != null)
					{
						i = data.IndexOf('\n');

						if (i > 0)
						{
							this.___ddSAA = data.Substring(i + 1);
						}
					}

					break;
				default:
					this.___ddSAA = "";
					break;
			}

			e = FtpExtensions.None;

			s = GetParsedServerFeature("MLST");
			if (s != null)
			{
				// MLST facts are lowercased and split: "type*;size*;" becomes "type*", "size*" and
				// a trailing empty entry.
				this.___ddC9C = s.ToLower().Split(';');
				e |= FtpExtensions.MachineProcessingList;
			}

			s = GetParsedServerFeature("MFMT");
			if (s != null)
			{
				e |= FtpExtensions.ModifyFileModificationTime;
			}

			s = GetParsedServerFeature("SSCN");
			if (s != null)
			{
				e |= FtpExtensions.SetSecuredClientNegotiation;
			}

			s = GetParsedServerFeature("PRET");
			if (s != null)
			{
				e |= FtpExtensions.PreTransferCommand;
			}

			s = GetParsedServerFeature("XCRC");
			if (s != null)
			{
				e |= FtpExtensions.CrcChecksum;
			}

			s = GetParsedServerFeature("XMD5");
			if (s != null)
			{
				e |= FtpExtensions.MD5Hash;
			}

			s = GetParsedServerFeature("XSHA1");
			if (s != null)
			{
				e |= FtpExtensions.SHA1Hash;
			}

			s = GetParsedServerFeature("HOST");
			if (s != null)
			{
				e |= FtpExtensions.Host;
			}

			s = GetParsedServerFeature("MODE");
			if (s != null)
			{
				// MODE counts only when Z is the first parameter, such as "Z" or "Z ...".
				if (s == "Z" || s.StartsWith("Z ", StringComparison.Ordinal))
				{
					e |= FtpExtensions.ModeZlib;
				}
			}

			s = GetParsedServerFeature("UTF8");
			if (s != null)
			{
				e |= FtpExtensions.UTF8;
			}

			___ddD9C = e;
		}

		/// <summary>
		/// Refines ___ddN9C with extra probes; it returns at the first match, so later checks never
		/// overwrite it.
		/// </summary>
		void DetectSitePeculiarities()
		{
			if (___ddD8C.DoNotDetectFeatures)
			{
				return;
			}

			// Wrapping in semicolons makes token checks exact: "ABOUT;CHMOD" becomes
			// ";ABOUT;CHMOD;", and a missing SITE feature becomes ";;".
			string site = (";" + GetParsedServerFeature("SITE") + ";").ToUpper();

			FtpResponse resp;

			if (site.IndexOf(";ABOUT;", StringComparison.Ordinal) >= 0)
			{
				SendCommand("SITE ABOUT");
				resp = ReadResponse(0);

				if (resp.Group == 2 && resp.Raw.IndexOf("Nofeel FTP", StringComparison.Ordinal) >= 0)
				{
					___ddN9C = ProxyServerType.NofeelFTP;
					return;
				}
			}

			string clnt;

			clnt = GetParsedServerFeature("CLNT");
			// An empty string means CLNT is listed without parameters; null, meaning absent, skips
			// the SYST probe.
			if (clnt == "" && ___ddN9C != ProxyServerType.Gene6FTP)
			{
				SendCommand("SYST");
				resp = ReadResponse(0);

				if (resp.Group == 2 && resp.Raw.IndexOf("FileZilla", StringComparison.Ordinal) >= 0)
				{
					___ddN9C = ProxyServerType.FileZilla;
					return;
				}
			}

			string auth = GetParsedServerFeature("AUTH");
			// AUTH is matched as its exact parameter string, so a reordered list does not match.
			switch (auth)
			{
				case "TLS;TLS-C;SSL;TLS-P;":
					___ddN9C = ProxyServerType.StarPort;
					return;
				case "":
					if (site == ";;" && GetParsedServerFeature("SYST") == "" && GetParsedServerFeature("QUIT") == "")
					{
						SendCommand("SITE FEAT");
						resp = ReadResponse(0);

						if (resp.Group == 2 && resp.Raw.IndexOf("FEATURES", StringComparison.Ordinal) >= 0)
						{
							___ddN9C = ProxyServerType.MicroFocus;
							return;
						}
					}

					break;
			}

			if (___ddN9C == ProxyServerType.Unknown)
			{
				if (GetParsedServerFeature("COMB") == "target;source_list"
					&& GetParsedServerFeature("REST") == "STREAM"
					&& GetParsedServerFeature("XCRC") == "filename;start;end")
				{
					___ddN9C = ProxyServerType.GlobalSCAPE;
				}
				else
				if (clnt == "client_type")
				{
					___ddN9C = ProxyServerType.ErwinaE1;
				}
			}
		}

		/// <summary>
		/// Sets ___ddB9C, the UTF-8 state, true only when UTF8 is both advertised in ___ddD9C and
		/// allowed by ___ddJ8C, and OPTS UTF8 ON gets a 2xx reply.
		/// </summary>
		void DetectClientTypes()
		{
			if ((___ddD9C & ___ddJ8C & FtpExtensions.UTF8) == 0)
			{
				___ddB9C = false;
				return;
			}

			FtpResponse resp;

			switch (___ddN9C)
			{
				case ProxyServerType.WS_FTP:
					___ddB9C = false;
					return;
				case ProxyServerType.Gene6FTP:
				case ProxyServerType.ErwinaE1:
					// These server types get a CLNT name before OPTS UTF8 ON; the CLNT reply is
					// read but not checked.
					SendCommand("CLNT AlsaViaFTP");
					resp = ReadResponse(0);
					break;
			}

			SendCommand("OPTS UTF8 ON");
			resp = ReadResponse(0);

			if (resp.Group == 2)
			{
				___ddB9C = true;
				return;
			}

			___ddB9C = false;
		}

		/// <summary>
		/// This member supports the product infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[Browsable(false)]
		[ApiEntry(Deprecated = true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Secure(TlsParameters parameters, FtpSecureUpgradeType type)
		{
			StartTls(parameters, type);
		}

		/// <summary>
		/// Upgrades a live control connection. FTP-level proxies are rejected as in
		/// Connect_Network, and LeaveTransaction runs whether or not the upgrade succeeds.
		/// </summary>
		private void StartTls(TlsParameters explicitParams, FtpSecureUpgradeType type)
		{
			Initialize();

			try
			{
				EnterFraming();

				switch (___ddG9C.ProxyType)
				{
					case FtpProxyType.FtpSite:
					case FtpProxyType.FtpUser:
					case FtpProxyType.FtpOpen:
						throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible."); 
				}

				InitializeAuth(explicitParams, type);
				DetectPeculiarities();
			}
			catch (Exception ex)
			{
				FatalError(ex);
				throw;
			}
			finally
			{
				LeaveTransaction();
			}
		}

		/// <summary>
		/// This member supports the product infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void Secure(TlsParameters parameters)
		{
			StartTls(parameters, ___ddD8C.SslUpgradeType);
		}

		/// <summary>
		/// Upgrades an established non-secure control connection to a secure connection using explicit FTP protocol.
		/// </summary>
		[ApiEntry]
		public void Secure()
		{
			StartTls(null, ___ddD8C.SslUpgradeType);
		}

		/// <summary>
		/// Works on a Clone of the caller's parameters, or on new ones from ___ddD8C, fills in the
		/// CommonName and chains this client's verifier in front of any existing one.
		/// </summary>
		private TlsParameters PrepareForSecureChannel(TlsParameters parameters)
		{
			if (parameters == null)
			{
				parameters = ___ddD8C.CreateTlsParameters();
			}
			else
			{
				parameters = parameters.Clone();
			}

			if (parameters.CommonName == null || parameters.CommonName.Length == 0)
			{
				parameters.CommonName = ServerName;
			}

			parameters.CertificateVerifier = new VerifierChain(this, parameters.CertificateVerifier);
			return parameters;
		}

		/// <summary>
		/// Sends AUTH and then negotiates TLS. With the Any type, AUTH TLS is tried first and AUTH
		/// SSL once after a failure; since type is then SSL, a second failure throws. A 3xx reply
		/// also counts as accepted.
		/// </summary>
		private void InitializeAuth(TlsParameters parameters, FtpSecureUpgradeType type)
		{
			parameters = PrepareForSecureChannel(parameters);

			if (type == FtpSecureUpgradeType.TumbleweedTunnel)
			{
				TumbleweedServerInitializeAuth(parameters);
				return;
			}

			___ddB8C.SetTumbleweedDebug(___ddC8C, ___ddA8C);

			// Masking drops any other bits in the upgrade type, so only the AUTH choice matters
			// below.
			type = type & FtpSecureUpgradeType.Any;

			while (true)
			{
				if (type == FtpSecureUpgradeType.SSL)
				{
					SendCommand("AUTH SSL");
				}
				else
				{
					SendCommand("AUTH TLS");
				}

				FtpResponse resp = ReadResponse(0);

				if (resp.Group == 2)
				{
					break;
				}

				if (resp.Group == 3)
				{
					SetLastState(FtpState.Ready);
					break;
				}

				if (type != FtpSecureUpgradeType.Any)
				{
					throw new FtpException(resp);
				}

				type = FtpSecureUpgradeType.SSL;
			}

			// ___ddW9C records whether AUTH SSL, not AUTH TLS, was the accepted command.
			if (type == FtpSecureUpgradeType.SSL)
			{
				___ddW9C = true;
			}
			else
			{
				___ddW9C = false;
			}

			___ddB8C.InitializeTls(parameters);

			if (___ddD8C.ReuseControlConnectionSession)
			{
				___ddX9C = ___ddB8C.TlsSocket.Session;
			}

			___ddW8A = parameters;
			___ddV9C = ControlChannelSecurity.Tls;
			___ddU9C = true;
		}

		/// <summary>
		/// Sets up the tunnel mode. It checks the server with SITE VERS and a fixed login, then
		/// runs a TLS handshake over a second socket opened during STOR *SSL*. It keeps only the
		/// read and write cipher transforms in ___ddZ9C and ___ddAAD, and closes that socket.
		/// </summary>
		private void TumbleweedServerInitializeAuth(TlsParameters parameters)
		{
			SendCommand("SITE VERS");

			FtpResponse resp = ReadResponse(0);

			if (resp.Code != 200)
			{
				throw new FtpException("No Tumbleweed server detected.", FtpExceptionStatus.OperationFailure, resp);
			}

			if (resp.Description.StartsWith("4.7", StringComparison.Ordinal))
			{
				parameters.AllowedSuites &= ~Tumbleweed47ExcludedSuites;
			}

			// The fixed login must end in 230 with "Tunnel required"; any other reply means this
			// is not the expected server.
			SendCommand("USER sslftp");
			ReadResponse(3);

			SendCommand("PASS sslftp");
			resp = ReadResponse(0);

			if (resp.Code != 230 || !resp.Description.StartsWith("Tunnel required", StringComparison.Ordinal))
			{
				throw new FtpException("No Tumbleweed server detected.", FtpExceptionStatus.OperationFailure, resp);
			}

			ISocket rawSocket;

			if (___ddG8C != null)
			{
				rawSocket = ___ddG8C.CreateSocket();
			}
			else
			{
				rawSocket = ___ddG9C.CreateSocket(null, Logger);
			}

			var sock = new TlsSocket(rawSocket);
			sock.Logger = new MethodLogger(Logger, GetType(), this.InstanceId, null);

			parameters.Options |= TlsOptions.Tunnel;

			sock.Parameters = parameters;

			IPEndPoint ep = GetFinalIPEndPoint();

			// STOR is sent before the second socket connects, and its 1xx reply is read only after
			// the connect.
			SendCommand("STOR *SSL*");
			sock.Connect(ep);

			ReadResponse(1);

			// One byte is received after the handshake; only then are the cipher transforms read
			// off the socket.
			sock.Negotiate();
			byte[] b = new byte[1];
			sock.Receive(b);

			___ddZ9C = sock.GetObject("ReadStateCipher") as ICryptoTransform;
			___ddAAD = sock.GetObject("WriteStateCipher") as ICryptoTransform;

			sock.Unprotect();
			sock.Close();

			resp = ReadResponse(2);

			// The final 2xx reply with this exact truncated text stops the connect with an error.
			if (resp.Description == "Transfer complet")
			{
				this.Log(LogLevel.Warning, "A bug in Tumbleweed tunnel protocol was detected. Please contact AlsaVia for a solution.");
				throw new FtpException("Tumbleweed bug detected, cannot continue.", FtpExceptionStatus.OperationFailure, resp);
			}

			___ddW8A = parameters;
			___ddV9C = ControlChannelSecurity.TumbleweedTunnel;
		}

		/// <summary>
		/// Runs only for the MicroFocus server type when ___ddU9C is set and a client certificate
		/// was used; a 2xx reply to SITE AUTH sets ___ddA9C.
		/// </summary>
		private void DetectPeculiarities()
		{
			if (___ddN9C != ProxyServerType.MicroFocus)
			{
				return;
			}

			if (!___ddU9C)
			{
				return;
			}

			TlsSocket tls = ___ddB8C.TlsSocket;
			if (tls == null || tls.ClientCertificate == null)
			{
				return;
			}

			SendCommand("SITE AUTH");

			FtpResponse resp = ReadResponse(0);

			if (resp.Group == 2)
			{
				___ddA9C = true;
			}
		}

		/// <summary>
		/// Rejects null, empty, or any character in the given set; each message names the caller's
		/// argument.
		/// </summary>
		static void VerifyPath(string value, string argumentName, char[] invalidChars)
		{
			if (value == null)
			{
				throw new ArgumentNullException(argumentName, "Path cannot be null.");
			}

			if (value.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", argumentName);
			}

			if (value.IndexOfAny(invalidChars) >= 0)
			{
				throw new ArgumentException("Illegal characters in path.", argumentName);
			}
		}

		static void VerifyRemoteDirectoryPath(string remoteDirectoryPath)
		{
			VerifyPath(remoteDirectoryPath, "remoteDirectoryPath", ___ddCAD);
		}

		static void VerifyLocalDirectoryPath(string localDirectoryPath)
		{
			VerifyPath(localDirectoryPath, "localDirectoryPath", ___ddYED);
		}

		static void VerifyRemotePath(string remotePath)
		{
			VerifyPath(remotePath, "remotePath", ___ddCAD);
		}

		static void VerifyRemotePath(string remotePath, long remoteOffset)
		{
			VerifyRemotePath(remotePath);

			if (remoteOffset < 0)
			{
				throw Misc.CreateArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
		}

		static void VerifyLocalStream(Stream localStream, long length)
		{
			if (localStream == null)
			{
				throw new ArgumentNullException("sourceStream", "Stream cannot be null.");
			}

			// -1 passes the check, as does any length of zero or more.
			if (length < -1)
			{
				throw Misc.CreateArgumentOutOfRangeException("length", length, "Argument is out of range of valid values.");
			}
		}

		static void VerifyLocalPath(string localPath)
		{
			VerifyPath(localPath, "localPath", ___ddYED);
		}

		static void VerifyLocalPath(string localPath, long localOffset, long length)
		{
			VerifyLocalPath(localPath);

			if (localOffset < 0)
			{
				throw Misc.CreateArgumentOutOfRangeException("localOffset", localOffset, "Argument is out of range of valid values.");
			}

			if (length < -1)
			{
				throw Misc.CreateArgumentOutOfRangeException("length", length, "Argument is out of range of valid values.");
			}
		}

		static void VerifySeek(SeekOrigin origin, long offset)
		{
			// Begin and Current reject negative offsets; End accepts any offset.
			switch (origin)
			{
				case SeekOrigin.Begin:
				case SeekOrigin.Current:
					if (offset < 0)
					{
						throw Misc.CreateArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
					}
					break;
				case SeekOrigin.End:
					break;
			}
		}

		/// <summary>
		/// For the WS_FTP and ProFTPD server types, paths with a space or quote are quoted with
		/// inner quotes doubled: a"b becomes "a""b". Other types and null pass through unchanged.
		/// </summary>
		string CrackPath(string path)
		{
			if (path == null)
			{
				return path;
			}

			switch (___ddN9C)
			{
				case ProxyServerType.WS_FTP:
				case ProxyServerType.ProFTPD:
					if (path.IndexOf(' ') >= 0 || path.IndexOf('"') >= 0)
					{
						return "\"" + path.Replace("\"", "\"\"") + "\"";
					}

					break;
			}

			return path;
		}

		/// <summary>
		/// Sends MKD, reads the reply and returns what ParseMkDResponse extracts from the raw text.
		/// </summary>
		internal string CreateDirectory_Network(string path)
		{
			SendCommand("MKD " + path);
			string url = ReadResponse(2).Raw;
			return ResponseHelper.ParseMkDResponse(url);
		}

		/// <summary>
		/// MLST is used only when it is both advertised and allowed by ___ddJ8C, and for the
		/// Gene6FTP server type only from version level 302 on.
		/// </summary>
		bool UseMlst
		{
			get
			{
				return
					(
						___ddN9C != ProxyServerType.Gene6FTP
						||
						(___ddN9C == ProxyServerType.Gene6FTP && ___ddO9C >= 302)
					)
					&&
					(
						(___ddD9C & ___ddJ8C & FtpExtensions.MachineProcessingList) != 0
					);
			}
		}

		/// <summary>
		/// Validates the path with VerifyRemotePath before any network call.
		/// </summary>
		[ApiEntry]
		internal FtpItem GetItem(string path, bool fileLike)
		{
			VerifyRemotePath(path);
			return GetItem_Network(path, fileLike);
		}
	}
}
