using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using AlsaVia;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// <b>Ftp</b> is a component that implements Secured Sockets Layer inside FTP control connection (aka FTP/SSL or File Transfer Protocol Secured Sockets Layer) as a client.<br />
	/// It can be easily used to upload, download file objects, or to perform common tasks such as listing, moving and copying file objects or creating directories.
	/// </summary>
	public partial class Ftp: NetConnection, IDisposable, IFtpSession, IFtpClient
	{
		private string ConnectCore(string serverHost, int serverPort, TlsParameters parameters,
			SslMode sslMode, FtpSecureUpgradeType upgradeType)
		{
			// Check for errors
			EnterOperation();

			string raw;
			FtpResponse response;
			FtpProxyType proxyType;

			try
			{
				try
				{
					// Assign proxy if necessary
					if(configuredProxy != null && socketFactory == null)
					{
						this.activeProxy = configuredProxy;
					}
					else
					{
						this.activeProxy = new FtpProxy();
					}

					// Is secure login possible?
					if(sslMode != SslMode.None)
					{
						// Check for misconfiguration in proxy settings
						switch(activeProxy.ProxyType)
						{
						case FtpProxyType.FtpSite:
						case FtpProxyType.FtpUser:
						case FtpProxyType.FtpOpen:
							throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
						}
					}

					// Set state to "connecting"
					SetState(FtpState.Connecting);

					// Log
					WriteLog(LogLevel.Info, "Info", "Connecting to {0}:{1} using {2} {3} (trial version).",
						serverHost, serverPort, ProtocolName, PathUtilities.GetTypeVersion(GetType()));

					if(socketFactory != null)
					{
						WriteLog(LogLevel.Info, "Info", "Using proxy {0}.", socketFactory);
					}
					else if(configuredProxy != null)
					{
						WriteLog(LogLevel.Info, "Info", "Using proxy {0}.", configuredProxy);
					}

					// Create the new socket
					controlChannel = new FtpControlConnection(this, socketFactory,
						serverHost, serverPort);

					// Set parameters
					ServerName = serverHost;
					ServerPort = serverPort;

					// Implicit securing required ?
					if(sslMode == SslMode.Implicit)
					{
						controlChannel.SetTlsDebug(tlsDebugLevel, tlsDebugHandler);

						// Set TLS parameters
						parameters = PrepareTlsParameters(parameters);

						// Do actual negotiation
						try
						{
							controlChannel.StartTls(parameters);

							// Remember shared session
							if(activeSettings.ReuseControlConnectionSession)
							{
								reusedTlsSession = controlChannel.SecureSocket.Session;
							}
						}
						catch(TlsException ex)
						{
							// Check for common errors
							string serverGreeting = ex.Data["TlsData"] as string;
							if(serverGreeting != null)
							{
								if(serverGreeting.StartsWith("SSH-", StringComparison.Ordinal))
								{
									throw new FtpException("AlsaVia FTP/SSL" +
										" does not support SFTP/SSH protocol." +
										" Use AlsaVia SFTP or SSH component" +
										" instead.", ex, FtpExceptionStatus.ServerProtocolViolation);
								}
								if(char.IsNumber(serverGreeting[0])
									&& char.IsNumber(serverGreeting[1])
									&& char.IsNumber(serverGreeting[2])
										&& (serverGreeting[3] == ' '
											|| serverGreeting[3] == '-'))
								{
									throw new FtpException("Unable to connect to an ordinary FTP" +
										" or explicitly secured FTP/SSL server using implicit FTP/SSL." +
										" Try using explicit security mode instead.",
										ex, FtpExceptionStatus.ServerProtocolViolation);
								}
							}
							throw new TlsException(ex.Message, ex);
						}

						// Remember the fact
						this.isImplicitTls = true;

						// Make the data connection controller remember the TLS context
						this.activeTlsParameters = parameters;
						this.sslMode = sslMode;
						this.isSecured = true;
					}

					// Set state to awaiting welcome message
					SetState(FtpState.Reading);

					try
					{
						response = ReadResponse(2);
					}
					catch(FtpException ex)
					{
						if(ex.Status == FtpExceptionStatus.Timeout)
						{
							throw new FtpException("Timeout exceeded while waiting for welcome message." +
								" Make sure you are connecting to an ordinary FTP or explicitly secured FTP/SSL server.",
								ex, FtpExceptionStatus.Timeout);
						}
						throw new FtpException(ex);
					}

					// Reset user and password
					accountName = "";
					passwordSuffix = "";

					proxyType = activeProxy.ProxyType;

					// Add port number to serverHost if necessary
					if(serverPort != DefaultPort)
					{
						serverHost += ":" + serverPort;
					}

					// Read the welcome message
					raw = response.Raw;

					// Identify server (some servers refuse to accept SITE commands prior to user authentication)
					switch(proxyType)
					{
					default:
						// Get the greeting message
						if(raw != null)
						{
							if(raw.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
							{
								namingFormat = FtpNamingFormat.MicrosoftIis5;
							}
						}
						// Make a copy of the proxy
						activeProxy = (FtpProxy)activeProxy.Clone();
						break;

					case FtpProxyType.FtpUser:
						accountName = "@" + serverHost;
						if(activeProxy.UserName != null && activeProxy.UserName.Length > 0)
						{
							accountName = "@" + activeProxy.UserName + accountName;
							if(activeProxy.Password != null && activeProxy.Password.Length > 0)
							{
								passwordSuffix = "@" + activeProxy.Password;
							}
						}
						activeProxy = new FtpProxy();
						activeProxy.ProxyType = proxyType;
						break;

					case FtpProxyType.FtpSite:
					case FtpProxyType.FtpOpen:
						if(!string.IsNullOrEmpty(activeProxy.UserName))
						{
							// Authenticate as proxy site user
							WriteCommand("USER " + activeProxy.UserName);
							response = ReadResponse(0);

							if(response.Group == 3)
							{
								// May need to send a password too
								string passwordLineLocal = "PASS " + activeProxy.Password;
								string passwordLinePrettyLocal = "PASS ".PadRight(passwordLineLocal.Length, '*');

								WriteCommand(passwordLineLocal, passwordLinePrettyLocal);
								response = ReadResponse(0);
							}

							if(response.Group != 2)
							{
								throw new FtpException(response);
							}
						}

						if(proxyType == FtpProxyType.FtpSite)
							WriteCommand("SITE " + serverHost);
						else
							WriteCommand("OPEN " + serverHost);

						response = ReadResponse(2);

						activeProxy = new FtpProxy();
						activeProxy.ProxyType = proxyType;
						break;

					case FtpProxyType.FtpDoubleLogin:
						// USER username@serverHost
						string userLineLocal = "USER " + activeProxy.UserName + "@" + serverHost;
						WriteCommand(userLineLocal);
						response = ReadResponse(0);

						if(response.Group == 3)
						{
							// May need to send a password too
							string passwordLineLocal = "PASS " + activeProxy.Password;
							string passwordLinePrettyLocal = "PASS ".PadRight(passwordLineLocal.Length, '*');

							WriteCommand(passwordLineLocal, passwordLinePrettyLocal);
							response = ReadResponse(0);
						}

						if(response.Group != 2)
							throw new FtpException(response);

						activeProxy = new FtpProxy();
						activeProxy.ProxyType = proxyType;
						break;
					}

					// Get the greeting message
					raw = response.Raw;

					// Identify server
					if(raw != null)
					{
						// Get version
						if(raw.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.MicrosoftIis5;
						}
						else if(raw.IndexOf("EFT Server", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.EftServer;
							if(raw.IndexOf(" 7.", StringComparison.Ordinal) > 0)
							{
								this.queueLength = 70;
							}
							else if(raw.IndexOf(" 6.", StringComparison.Ordinal) > 0)
							{
								this.queueLength = 60;
							}
						}
						else if(raw.IndexOf("GlobalSCAPE", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.EftServer;
						}
						else if(raw.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.WsFtp;
						}
						else if(raw.IndexOf("XFB Gateway", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.XfbGateway;
						}
						else if(raw.IndexOf("zFTPServer", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.ZFtpServer;
						}
						else if(raw.IndexOf("Serv-U", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.ServU;
						}
						else if(raw.IndexOf("SecureTransport", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.SecureTransport;
						}
						else if(raw.IndexOf("VShell", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.VShell;
						}
						else if(raw.IndexOf("ProFTPD", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.ProFtpd;
							this.queueLength = 133;
							if(raw.IndexOf("ProFTPD 1.3.2", StringComparison.Ordinal) >= 0)
							{
								if(raw.Length == 13 || (raw.Length >= 14 && !char.IsDigit(raw, 13)))
									this.queueLength = 132;
							}
						}
						else if(raw.IndexOf("Gene6", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.Gene6;
							Match match = Regex.Match(raw, @".*v(\d+)\.(\d+)\..*");
							if(match != null && match.Groups.Count == 3)
							{
								this.queueLength = int.Parse(match.Groups[1].Value) * 100
									+ int.Parse(match.Groups[2].Value);
							}
						}
						else if(raw.IndexOf("vsFTPd", StringComparison.Ordinal) >= 0)
						{
							namingFormat = FtpNamingFormat.VsFtpd;
							if(raw.IndexOf("vsFTPd 1.", StringComparison.Ordinal) >= 0)
							{
								this.queueLength = 10;
							}
							else if(raw.IndexOf("vsFTPd 2.0", StringComparison.Ordinal) >= 0)
							{
								this.queueLength = 20;
							}
							else
							{
								this.queueLength = DefaultPort;
							}
						}
					}

					// We're connected now
					isConnected = true;

					// Issue explicit SSL command if required
					if(sslMode == SslMode.Explicit)
					{
						UpgradeToTls(parameters, upgradeType);

						// Remember the fact
						this.sslMode = sslMode;
					}

					// Authenticate client on the server if possible
					AuthenticateSiteClient();

					// Exit gracefully
					LeaveOperation();
				}
				catch(System.Net.Sockets.SocketException ex)
				{
					// Close
					CloseConnection(CloseReason.ConnectionError);

					// Report
					throw new FtpException(ex, FtpExceptionStatus.SocketError);
				}
				catch(ProxySocketException ex)
				{
					// Close
					CloseConnection(CloseReason.ConnectionError);

					// Report
					FtpExceptionStatus status;
					switch(ex.Status)
					{
					case ProxySocketExceptionStatus.Timeout:
						status = FtpExceptionStatus.Timeout;
						break;

					case ProxySocketExceptionStatus.ConnectFailure:
						status = FtpExceptionStatus.ConnectFailure;
						break;

					case ProxySocketExceptionStatus.ConnectionClosed:
						status = FtpExceptionStatus.ConnectionClosed;
						break;

					case ProxySocketExceptionStatus.NameResolutionFailure:
						status = FtpExceptionStatus.NameResolutionFailure;
						break;

					case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
						status = FtpExceptionStatus.ProxyNameResolutionFailure;
						break;

					default:
						status = FtpExceptionStatus.SocketError;
						break;
					}
					throw new FtpException(ex.Message, ex, status);
				}
				catch(TlsException ex)
				{
					// Close
					CloseConnection(CloseReason.Failure);

					// Report
					throw new TlsException(ex.Message, ex);
				}
				catch
				{
					// Close
					CloseConnection(CloseReason.Failure);
					throw;
				}
			}
			catch(Exception ex)
			{
				// Cleanup
				ResetState(ex);
				throw;
			}
			return raw;
		}

		/// <summary>
		/// Closes FTP connection.
		/// </summary>
		/// <returns>FTP response.</returns>
		[MethodStyle]
		public string Disconnect()
		{
			return this.DisconnectCore();
		}

		/// <summary>
		/// Closes FTP connection.
		/// </summary>
		/// <returns>FTP response.</returns>
		private string DisconnectCore()
		{
			// Run in recursive state if inside a callback
			EnterOperation();
			try
			{
				if(state == 0)
				{
					LeaveOperation();
					return "";
				}
				try
				{
					// Disconnect
					if(state == FtpState.Ready || state == FtpState.Processing)
					{
						WriteCommand("QUIT");
						// Read "bye" answer
						FtpResponse response = ReadResponse(2);
						return response.Raw;
					}
				}
				catch(InvalidOperationException)
				{
				}
				catch(FtpException)
				{
				}
				catch(TlsException)
				{
				}
				finally
				{
					// Close the socket
					CloseConnection(CloseReason.Quit);
				}
				return "";
			}
			catch(Exception ex)
			{
				// Cleanup
				ResetState(ex);
				throw;
			}
		}

		private string GetFeatureArgument(string capability)
		{
			if(featureList == null)
				return null;

			Regex reCapa = new Regex("^" + string.Format(CultureInfo.InvariantCulture, @"{0}(?:\x20(.*))?$", capability),
				RegexOptions.IgnoreCase | RegexOptions.Multiline);
			Match match = reCapa.Match(featureList);
			if(!match.Success)
				return null;

			return match.Result("$1");
		}

		private void DetectFeatures()
		{
			if(activeSettings.DoNotDetectFeatures)
				return;
			if(namingFormat == FtpNamingFormat.MicrosoftIis5)
			{
				// Microsoft server is broken!
				// To treat it as default, we need to set featureList = ""
				featureList = "";
				return;
			}

			WriteCommand("FEAT");

			FtpResponse response = ReadResponse(0);

			if(response.Group == 2)
			{
				string str1 = FtpResponseParser.RemoveResponseCodes(response);
				featureList = "";
				if(str1 != null)
				{
					int num1 = str1.IndexOf('\n');
					if(num1 > 0)
					{
						featureList = str1.Substring(num1 + 1);
					}
				}
			}
			else
			{
				featureList = "";
			}
			FtpExtensions exts = 0;
			if(GetFeatureArgument("MFMT") != null)
			{
				exts |= FtpExtensions.ModifyFileModificationTime;
			}
			if(GetFeatureArgument("SSCN") != null)
			{
				exts |= FtpExtensions.SetSecuredClientNegotiation;
			}
			if(GetFeatureArgument("PRET") != null)
			{
				exts |= FtpExtensions.PreTransferCommand;
			}
			if(GetFeatureArgument("XCRC") != null)
			{
				exts |= FtpExtensions.CrcChecksum;
			}
			if(GetFeatureArgument("XMD5") != null)
			{
				exts |= FtpExtensions.MD5Hash;
			}
			if(GetFeatureArgument("XSHA1") != null)
			{
				exts |= FtpExtensions.SHA1Hash;
			}
			if(GetFeatureArgument("HOST") != null)
			{
				exts |= FtpExtensions.Host;
			}
			if(GetFeatureArgument("UTF8") != null)
			{
				exts |= FtpExtensions.UTF8;
			}
			if(GetFeatureArgument("MLST") != null)
			{
				exts |= FtpExtensions.MachineProcessingList;
			}
			string mode = GetFeatureArgument("MODE");
			if(mode != null)
			{
				if(mode == "Z" || mode.StartsWith("Z ", StringComparison.Ordinal))
				{
					exts |= FtpExtensions.ModeZlib;
				}
			}
			supportedExtensions = exts;
		}

		private void DetectServerType()
		{
			if(activeSettings.DoNotDetectFeatures)
				return;
			string siteExtensionBlock = ";" + GetFeatureArgument("SITE") + ";";
			string siteExtList = siteExtensionBlock.ToUpper();
			FtpResponse response;

			// Get server version
			string csidSupported = this.GetFeatureArgument("CSID");
			if(csidSupported != null)
			{
				string clientVersion = PathUtilities.GetTypeVersion(GetType()).ToString();
				WriteCommand("CSID Name=AlsaViaFTP; Version=" + clientVersion + ";");
				response = ReadResponse(0);
				if(response.Group == 2
					&& response.Raw.IndexOf("Name=wu-ftpd", StringComparison.Ordinal) >= 0
					&& response.Raw.IndexOf("Version=2.8.0-CC", StringComparison.Ordinal) >= 0)
				{
					namingFormat = FtpNamingFormat.WuFtpd;

					supportedExtensions &= ~FtpExtensions.MachineProcessingList;
					return;
				}
			}

			if(siteExtList.IndexOf(";ABOUT;", StringComparison.Ordinal) >= 0)
			{
				WriteCommand("SITE ABOUT");
				response = ReadResponse(0);
				if(response.Group == 2
					&& response.Raw.IndexOf("Nofeel FTP", StringComparison.Ordinal) >= 0)
				{
					namingFormat = FtpNamingFormat.Nofeel;
					return;
				}
			}

			string clnt = this.GetFeatureArgument("CLNT");
			if(clnt == "" && namingFormat != FtpNamingFormat.Gene6)
			{
				//Gene6 uses "Gene6 FTP Server vX.YY" in SYST response even in XFTP mode (not yet found a definite check)
				WriteCommand("SYST");
				response = ReadResponse(0);
				if(response.Group == 2
					&& response.Raw.IndexOf("FileZilla", StringComparison.Ordinal) >= 0)
				{
					namingFormat = FtpNamingFormat.FileZilla;
					return;
				}
			}
			string at = this.GetFeatureArgument("AUTH");
			switch(at)
			{
			case "TLS;TLS-C;SSL;TLS-P;":
				namingFormat = FtpNamingFormat.MultiAuth;
				return;
			case "":
				if(siteExtList == ";;" && GetFeatureArgument("SYST") == "" && GetFeatureArgument("QUIT") == "")
				{
					WriteCommand("SITE FEAT");
					response = ReadResponse(0);
					if(response.Group == 2
						&& response.Raw.IndexOf("FEATURES", StringComparison.Ordinal) >= 0)
					{
						namingFormat = FtpNamingFormat.SecureTransport;
						return;
					}
				}
				break;
			}

			if(namingFormat == 0)
			{
				if(GetFeatureArgument("COMB") == "target;source_list"
					&& GetFeatureArgument("REST") == "STREAM"
					&& GetFeatureArgument("XCRC") == "filename;start;end")
				{
					namingFormat = FtpNamingFormat.EftServer;
					return;
				}
				else if(clnt == "client_type")
				{
					namingFormat = FtpNamingFormat.ClientTypeServer;
				}
			}
		}

		private void NegotiateUtf8()
		{
			// Check for presence of UTF-8 extension
			if((supportedExtensions & (FtpExtensions.UTF8 & enabledExtensions)) == 0)
			{
				// We now know that the extension is not detected
				useUtf8 = false;
				return;
			}

			FtpResponse response;

			switch(namingFormat)
			{
			case FtpNamingFormat.Gene6:
			case FtpNamingFormat.ClientTypeServer:
				WriteCommand("CLNT AlsaViaFTP");
				response = ReadResponse(0);
				break;

			case FtpNamingFormat.WsFtp:
				useUtf8 = false;
				return;
			}

			WriteCommand("OPTS UTF8 ON");
			response = ReadResponse(0);

			if(response.Group == 2)
			{
				useUtf8 = true;
				return;
			}
			useUtf8 = false;
		}

		private void NegotiateFacts()
		{
			if(!(activeSettings.EnableFactsNegotiation ?? true))
				return;

			if((supportedExtensions & (FtpExtensions.MachineProcessingList
				& enabledExtensions)) == 0)
			{
				return;
			}

			string mlst = GetFeatureArgument("MLST");
			if(mlst == null)
			{
				return;
			}

			if(namingFormat == FtpNamingFormat.EftServer && queueLength >= 60 && queueLength <= 70)
			{
				mlst = mlst.ToLower(CultureInfo.InvariantCulture);
			}

			StringBuilder line = new StringBuilder();
			bool somethingRequired = false;

			string[] facts = mlst.Split(';');
			foreach(string factRaw in facts)
			{
				string fact = factRaw.Trim();
				bool required = false;
				if(fact.Length > 1 && fact[fact.Length - 1] == '*')
				{
					required = true;
					fact = fact.Substring(0, fact.Length - 1);
				}

				string commonalizedFact = fact.ToLower(CultureInfo.InvariantCulture);
				switch(commonalizedFact)
				{
				case "size":
				case "type":
				case "modify":
				case "create":
				case "perm":
				case "unix.owner":
				case "unix.group":
				case "unix.mode":
				case "win32.ea":
					line.Append(fact);
					line.Append(';');
					if(required)
						continue;
					break;

				default:
					if(required)
						somethingRequired = true;
					continue;
				}
				somethingRequired = true;
			}
			if(somethingRequired && line.Length > 0)
			{
				WriteCommand("OPTS MLST " + line);
				ReadResponse(0);
			}
		}

		/// <summary>
		/// Enhances current FTP connection with TLS protection by sending
		/// appropriate artifacts to the FTP server.
		/// </summary>
		/// <param name="parameters">
		/// Parameters for the new TLS/SSL security context to be established.
		/// <see langword="null"/> value means default parameters
		/// (though they can be unqiue for each thread).
		/// </param>
		/// <param name="type">
		/// If no value is supplied to this parameter, AlsaVia FTP/SSL
		/// will try to secure the connection using either AUTH TLS or
		/// AUTH SSL in that order. If you are accessing an FTP server
		/// with broken AUTH TLS command implementation supply SSL value and
		/// vice versa.<br />
		/// Some popular FTP server don't support AUTH TLS; many servers don't
		/// support AUTH SSL, in such cases FtpSecureUpgradeType.Any will
		/// be regarded as FtpSecureUpgradeType.TLS.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("This overload of the Secure method is deprecated." +
			" Please use another variant and specify parameters using" +
			" Settings object instead.", false)]
		[MethodStyle(OldStyleOnly = true)]
		public void Secure(TlsParameters parameters, FtpSecureUpgradeType type)
		{
			this.SecureInternal(parameters, type);
		}

		/// <summary>
		/// Starts TLS on existing connection.
		/// </summary>
		/// <param name="upgradeType">
		/// If no value is supplied to this parameter, AlsaVia FTP/SSL
		/// will try to secure the connection using either AUTH TLS or
		/// AUTH SSL in that order. If you are accessing an FTP server
		/// with broken AUTH TLS command implementation supply SSL value and
		/// vice versa.<br />
		/// Some popular FTP server don't support AUTH TLS; many servers don't
		/// support AUTH SSL, in such cases FtpSecureUpgradeType.Any will
		/// be regarded as FtpSecureUpgradeType.TLS.
		/// </param>
		/// <param name="parameters">
		/// Parameters for the new TLS/SSL security context to be established.
		/// <see langword="null"/> value means default parameters
		/// (though they can be unqiue for each thread).
		/// </param>
		private void SecureInternal(TlsParameters parameters, FtpSecureUpgradeType upgradeType)
		{
			// Internal checks
			EnterOperation();
			try
			{

				// Check for errors
				EnsureConnected();

				// Check for misconfiguration in proxy settings
				switch(activeProxy.ProxyType)
				{
				case FtpProxyType.FtpSite:
				case FtpProxyType.FtpUser:
				case FtpProxyType.FtpOpen:
					throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
				}

				UpgradeToTls(parameters, upgradeType);

				// Authenticate client on the server if possible
				AuthenticateSiteClient();

			}
			catch(Exception ex)
			{
				// Cleanup
				ResetState(ex);
				throw;
			}
			finally
			{
				// Necessary postprocessing
				LeaveOperation();
			}
		}

		/// <summary>
		/// Enhances current FTP connection with TLS protection by sending
		/// appropriate artifacts to the FTP server.
		/// </summary>
		/// <param name="parameters">
		/// Parameters for the new TLS/SSL security context to be established.
		/// <see langword="null"/> value means default parameters
		/// (though they can be unqiue for each thread).
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("This overload of the Secure method is deprecated." +
			" Please use another variant and specify parameters using" +
			" Settings object instead.", false)]
		public void Secure(TlsParameters parameters)
		{
			this.SecureInternal(parameters, activeSettings.SslUpgradeType);
		}

		/// <summary>
		/// Enhances current FTP connection with TLS protection by sending
		/// appropriate artifacts to the FTP server.
		/// </summary>
		[MethodStyle]
		public void Secure()
		{
			this.SecureInternal(null, activeSettings.SslUpgradeType);
		}

		private TlsParameters PrepareTlsParameters(TlsParameters parameters)
		{
			// Check for parameters instance
			if(parameters == null)
			{
				// Create parameters using the Settings object
				parameters = activeSettings.GetTlsParameters();
			}
			else
			{
				// Clone TLS/SSL context to avoid modification of
				// user's object
				parameters = parameters.Clone();
			}

			// Update parametres
			ParameterValidator.ValidateTlsParameters<FtpException>(parameters, FtpExceptionStatus.OperationFailure);

			if(parameters.CommonName == null || parameters.CommonName.Length == 0)
				parameters.CommonName = ServerName;

			// Install certificate verify filter
			parameters.CertificateVerifier = new CachingCertificateValidator(this,
				parameters.CertificateVerifier);

			return parameters;
		}

		private void UpgradeToTls(TlsParameters parameters,
			FtpSecureUpgradeType upgradeType)
		{
			// Update parameters
			parameters = PrepareTlsParameters(parameters);

			// Special case - Tumbleweed server
			if(upgradeType == FtpSecureUpgradeType.TumbleweedTunnel)
			{
				UpgradeTumbleweedTunnel(parameters);
				return;
			}

			// The ordinary case
			controlChannel.SetTlsDebug(tlsDebugLevel, tlsDebugHandler);

			// Remove all flags
			upgradeType &= FtpSecureUpgradeType.Any;

			// Loop until the connection is secure
			while(true)
			{
				if(upgradeType != FtpSecureUpgradeType.SSL)
				{
					WriteCommand("AUTH TLS");
				}
				else
				{
					WriteCommand("AUTH SSL");
				}

				// Check for errors
				FtpResponse response = ReadResponse(0);
				if(response.Group == 2)
				{
					// Secure connection was established, no futher action required
					break;
				}
				if(response.Group == 3)
				{
					// Success
					SetState(FtpState.Ready);
					break;
				}
				if(upgradeType != FtpSecureUpgradeType.Any)
				{
					throw new FtpException(response);
				}

				// Server may accept SSL only, fallback to SSL
				upgradeType = FtpSecureUpgradeType.SSL;
			}

			// We have just used legacy SSL security protocol, this is important
			// for setting protected data transfer mode properly
			if(upgradeType == FtpSecureUpgradeType.SSL)
			{
				isImplicitTls = true;
			}
			else
			{
				isImplicitTls = false;
			}

			// Initialize secure session
			controlChannel.StartTls(parameters);

			// Remember shared session
			if(activeSettings.ReuseControlConnectionSession)
			{
				reusedTlsSession = controlChannel.SecureSocket.Session;
			}

			// Make the data connection controller remember the TLS context
			this.activeTlsParameters = parameters;
			this.dataConnectionMode = ConnectionMode.Passive;

			// Remember the fact
			this.isSecured = true;
		}

		private void UpgradeTumbleweedTunnel(TlsParameters parameters)
		{
			WriteCommand("SITE VERS");
			FtpResponse response = ReadResponse(0);
			if(response.Code != 200)
			{
				throw new FtpException("No Tumbleweed server detected.",
					FtpExceptionStatus.OperationFailure, response);
			}

			if(response.Description.StartsWith("4.7", StringComparison.Ordinal))
			{
				// Server is buggy, removing unsupported ciphers
				parameters.AllowedSuites &= ~(TlsCipherSuite)0xC0C600L;
			}

			WriteCommand("");
			ReadResponse(3);
			WriteCommand("");
			response = ReadResponse(0);
			if(response.Code == 230
				&& response.Description.StartsWith("Tunnel required", StringComparison.Ordinal))
			{
				// The Tumbleweed tunnel negotiation protocol requires that we tunnel TCP
				// over secure connections
				ISocket sck;
				if(socketFactory != null)
				{
					sck = socketFactory.CreateSocket();
				}
				else
				{
					sck = activeProxy.CreateDataSocket(null, LogWriter);
				}

				// Create TLS socket
				TlsSocket localSocket = new TlsSocket(sck);
				localSocket.LogWriter = new PrefixedVerboseLogger(LogWriter,
					GetType(), base.InstanceId, null);

				// Configure TLS socket
				parameters.Options |= (TlsOptions)1024;
				localSocket.Parameters = parameters;

				// Connect the secure tunnel
				IPEndPoint endpoint = GetServerEndPoint();

				WriteCommand("STOR *SSL*");
				if(ReferenceEquals(endpoint.Address, IPAddress.None))
					localSocket.Connect(ServerName, endpoint.Port);
				else
					localSocket.Connect(endpoint);

				ReadResponse(1);

				localSocket.Negotiate();
				byte[] buffer = new byte[1];
				localSocket.Receive(buffer);
				tunnelReadCipher = localSocket.GetObject(
					"ReadStateCipher") as ICryptoTransform;
				tunnelWriteCipher = localSocket.GetObject(
					"WriteStateCipher") as ICryptoTransform;
				localSocket.Unprotect();
				localSocket.Close();

				// Complete the command sent over secure tunnel
				response = ReadResponse(2);
				if(response.Description == "Transfer complet")
				{
					WriteLog(LogLevel.Error, "Info",
						"A bug in Tumbleweed tunnel protocol was detected. " +
						"Please contact AlsaVia for a solution.");
					throw new FtpException("Tumbleweed bug detected, cannot continue.",
						FtpExceptionStatus.OperationFailure, response);
				}
			}
			else
			{
				// Not a Tumbleweed server
				throw new FtpException("No Tumbleweed server detected.",
					FtpExceptionStatus.OperationFailure, response);
			}

			// Make the data connection controller remember the TLS context
			this.activeTlsParameters = parameters;
			this.dataConnectionMode = ConnectionMode.Active;
		}

		private void AuthenticateSiteClient()
		{
			if(namingFormat != FtpNamingFormat.SecureTransport)
				return;
			if(!isSecured)
				return;
			TlsSocket tlsSocket = this.controlChannel.SecureSocket;
			if(tlsSocket == null)
				return;

			if(tlsSocket.ClientCertificate == null)
				return;

			WriteCommand("SITE AUTH");
			FtpResponse response = ReadResponse(0);
			if(response.Group == 2)
				clientAuthenticated = true;
		}

		/// <summary>
		/// Validates a file system path.
		/// </summary>
		/// <param name="path">Path to validate.</param>
		/// <param name="parameterName">Paramater name for an eventual exception.</param>
		/// <param name="invalidChars">Characters not allowed in the path.</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if <paramref name="path">path</paramref> is a <see langword="null"/> string.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if <paramref name="path">path</paramref> is invalid.
		/// </exception>
		private static void ValidatePath(string path, string parameterName, char[] invalidChars)
		{
			if(path == null)
				throw new ArgumentNullException(parameterName, "Path cannot be null.");
			if(path.Length == 0)
				throw new ArgumentException("Path cannot be empty.", parameterName);
			if(path.IndexOfAny(invalidChars) >= 0)
				throw new ArgumentException("Illegal characters in path.", parameterName);
		}

		private static void ValidateRemoteDirectoryPath(string remoteDirectoryPath)
		{
			ValidatePath(remoteDirectoryPath, "remoteDirectoryPath", InvalidPathChars);
		}

		private static void ValidateLocalDirectoryPath(string localDirectoryPath)
		{
			ValidatePath(localDirectoryPath, "localDirectoryPath", InvalidLocalChars);
		}

		private static void ValidateRemotePath(string remotePath)
		{
			ValidatePath(remotePath, "remotePath", InvalidPathChars);
		}

		private static void ValidateRemoteOffset(string remotePath, long remoteOffset)
		{
			ValidateRemotePath(remotePath);

			// remoteOffset
			if(remoteOffset < 0)
				throw ArgumentChecks.CreateArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
		}

		private static void ValidateUploadStream(Stream sourceStream, long length)
		{
			// Check arguments
			if(sourceStream == null)
			{
				throw new ArgumentNullException("sourceStream", "Stream cannot be null.");
			}

			// length
			if(length < -1)
				throw ArgumentChecks.CreateArgumentOutOfRange("length", length, "Argument is out of range of valid values.");
		}

		private static void ValidateLocalPath(string localPath)
		{
			ValidatePath(localPath, "localPath", InvalidLocalChars);
		}

		private static void ValidateLocalTransfer(string localPath, long localOffset, long length)
		{
			ValidateLocalPath(localPath);

			// localOffset
			if(localOffset < 0)
				throw ArgumentChecks.CreateArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");

			// length
			if(length < -1)
				throw ArgumentChecks.CreateArgumentOutOfRange("length", length, "Argument is out of range of valid values.");
		}

		private static void ValidateSeekArguments(SeekOrigin origin, long offset)
		{
			switch(origin)
			{
			default:
				return;
			case SeekOrigin.Begin:
			case SeekOrigin.Current:
				// offset
				if(offset < 0)
					throw ArgumentChecks.CreateArgumentOutOfRange("offset",
						offset, "Argument is out of range of valid values.");
				return;
			}
		}

		private string QuotePath(string path)
		{
			if(path == null)
				return path;
			switch(namingFormat)
			{
			case FtpNamingFormat.WsFtp:
				break;

			case FtpNamingFormat.ProFtpd:
				if(queueLength != 132)
				{
					return path;
				}
				break;

			default:
				return path;
			}
			if(path.IndexOf(' ') < 0
				&& path.IndexOf('"') < 0)
			{
				return path;
			}
			return "\"" + path.Replace("\"", "\"\"") + "\"";
		}

		internal string MakeDirectory(string remoteDirectoryPath)
		{
			WriteCommand("MKD " + remoteDirectoryPath);
			string raw = ReadResponse(2).Raw;
			return FtpResponseParser.ParseQuoted(raw);
		}

		/// <summary>
		/// Determines whether the MLST command can be used.
		/// </summary>
		private bool MlstSupported
		{
			get
			{
				if(namingFormat == FtpNamingFormat.Gene6)
				{
					if(namingFormat != FtpNamingFormat.Gene6
						|| queueLength < 302)
					{
						return false;
					}
				}
				return (supportedExtensions & (FtpExtensions.MachineProcessingList & enabledExtensions)) != 0;
			}
		}

		/// <summary>
		/// Returns a single list item by its name.
		/// </summary>
		/// <param name="remotePath">Path to an item to get.</param>
		/// <param name="idiomatic">Use "idiomatic" list format.</param>
		/// <exception cref="FtpException">
		/// Thrown in case of general error.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Error in input data.
		/// </exception>
		/// <returns>
		/// Returns parsed <see cref="FtpItem"/> object.
		/// </returns>
		[MethodStyle]
		internal FtpItem GetFtpItem(string remotePath, bool idiomatic)
		{
			ValidateRemotePath(remotePath);
			return GetItemInfo(remotePath, idiomatic);
		}
	}
}
