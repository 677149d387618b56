/*
 * Runs the IMAP command and response exchange and the connection lifecycle for the Imap client.
 * DoCommand and SendCommand call WriteCommand, which reads and handles any unsolicited data
 * already waiting, assigns a tag, writes each parameter as raw text, a quoted string or a literal,
 * and sends the line. ReceiveResponse then gathers untagged lines until the tagged completion or a
 * "+" continuation, while ReceiveLine moves literal bodies into a side list. HandleResponse turns
 * each line into a notification queued on ___ddR5D or a data update on ___ddQ5D, and decides from
 * the completion code whether to throw. The ___ddP5 state cycles through Ready, Sending and
 * Reading, and WriteCommand sends only from Ready, so each command must be fully answered before
 * the next one starts.
 */
#region Usings
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using AlsaVia.Mail;
using ClientConnector = AlsaVia.Net.ClientConnector;
#endregion

namespace AlsaVia.Net
{
	#region Imap
	public partial class Imap
		: ClientConnector
		, IDisposable
	{
		#region Private Methods
		/// <summary>
		/// Handles every line of the response in order, then checks the completion code. A tagged
		/// OK passes only for a response read as Terminated, and a "+" only for one read as
		/// Continuation. NO and BAD throw only when throwError is true, and unsolicited responses
		/// return quietly.
		/// </summary>
		private void HandleResponse(string command, ImapResponse response, bool throwError)
		{
			if (response == null) throw new ArgumentNullException("response");
			ImapResponseLine[] lines = response.GetLines();
			for (var i = 0; i < lines.Length; i++)
			{
				ImapResponseLine line = lines[i];
				var id = line.Code;
				// A line such as "OK [UIDNEXT 42]" is re-keyed by its bracketed code, so it falls
				// into the folder-update cases below rather than the plain OK case.
				if (id == "OK")
				{
					switch (line.OptionalCode)
					{
						case "PERMANENTFLAGS":
						case "UNSEEN":
						case "UIDVALIDITY":
						case "UIDNEXT":
							id = line.OptionalCode;
							break;
					}
				}
				Boolean updateFolder = false;
				switch (id)
				{
					case "EXPUNGE":
						// A null command is how WriteCommand and ConnectCore pass data that was
						// read outside a command, so an EXPUNGE there, or during FETCH, STORE or
						// SEARCH, is treated as a protocol violation.
						if (command == "FETCH" || command == "STORE" || command == "SEARCH" || command == null)
						{
							throw new ImapException("Unexpected IMAP EXPUNGE response.", ImapExceptionStatus.ServerProtocolViolation);
						}
						// The final flag is true only when this EXPUNGE belongs to an EXPUNGE
						// command.
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.MessageRemoved, response, i, command == "EXPUNGE"));
						updateFolder = true;
						break;
					case "FLAGS":
					case "PERMANENTFLAGS":
						if (___ddQ5D != null)
						{
							line.Prepare(___ddT5D);
							String propertyData = line.Parameters;
							// Parsed with the ___ddO7 encoding and the response's literals. Only a
							// parameter that parses to a single item which is itself an Atom is
							// used; anything else leaves the stored flags unchanged.
							Atom propertyValue = Atom.Parse(propertyData, response, ___ddO7);
							if (propertyValue.Count == 1)
							{
								propertyValue = propertyValue.GetItem(0) as Atom;
								if (propertyValue != null)
								{
									// The Recent flag is masked out before the value is stored.
									ImapMessageFlags fetchedFlags = ImapUtils.ParseFlags(propertyValue) & ~ImapMessageFlags.Recent;
									___ddQ5D.SetDataItem(id, fetchedFlags);
								}
							}
						}
						break;
					case "EXISTS":
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.MessageCount, response, i, command == "SELECT" || command == "EXAMINE"));
						updateFolder = true;
						break;
					case "RECENT":
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.RecentCount, response, i, command == "SELECT" || command == "EXAMINE"));
						updateFolder = true;
						break;
					case "UNSEEN":
					case "UIDVALIDITY":
					case "UIDNEXT":
						updateFolder = true;
						break;
					case "FETCH":
						if (command != "FETCH" && command != "UID FETCH")
						{
							___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.MessageInfo, response, i, false));
						}
						break;
					case "BYE":
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.ClosingConnection, response, i, command == "LOGOUT"));
						break;
					case "ALERT":
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.Alert, response, i, false));
						break;
					case "NO":
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.Failure, response, i, false));
						break;
					case "BAD":
						___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.ProtocolError, response, i, false));
						break;
					case "OK":
						// An OK on the last line of a Terminated or Continuation response is the
						// command's own completion, which is left to the caller. Earlier OK lines,
						// and any OK in an Available or Any response, become Success
						// notifications.
						if (i < lines.Length - 1 || response.ResponseType == ResponseType.Available || response.ResponseType == ResponseType.Any)
						{
							___ddR5D.Enqueue(new ImapNotificationEventArgs(ImapNotification.Success, response, i, false));
						}
						break;
				}
				// Folder data is updated only while ___ddQ5D is set; DisconnectCore clears it
				// after LOGOUT.
				if (updateFolder && ___ddQ5D != null)
				{
					___ddQ5D.SetDataItem(id, line.Parameters, command);
				}
			}
			switch (response.Code)
			{
				case ImapResponseCode.Ok:
					if (response.ResponseType == ResponseType.Terminated) return;
					throw new ImapException("Server response ended prematurely.", ImapExceptionStatus.ServerProtocolViolation);
				case ImapResponseCode.ContinuationRequest:
					if (response.ResponseType == ResponseType.Continuation) return;
					throw new ImapException("Unexpected continuation request received from the server.", ImapExceptionStatus.ServerProtocolViolation);
				case ImapResponseCode.No:
				case ImapResponseCode.Bad:
					if (!throwError) return;
					throw new ImapException(response);
				default:
					throw new ImapException(String.Format(CultureInfo.InvariantCulture, "IMAP response code '{0}' is unknown.", response.Raw), ImapExceptionStatus.ProtocolError);
				case ImapResponseCode.Unsolicited:
					return;
			}
		}
		/// <summary>
		/// Holds the sync lock for the whole exchange and calls FlushPending before sending. Any
		/// failure is passed to OnEventContinue and then rethrown unchanged.
		/// </summary>
		private ImapResponse DoCommand(string command, object[] parameters)
		{
			EnterSync();
			try
			{
				FlushPending();
				return SendCommand(command, parameters);
			}
			catch (Exception ex)
			{
				OnEventContinue(ex);
				throw;
			}
			finally
			{
				ExitSync();
			}
		}
		/// <summary>
		/// Sends one command and waits for its tagged completion. The overload below also lets a NO
		/// or BAD completion return without throwing.
		/// </summary>
		private ImapResponse SendCommand(string command, params object[] parameters)
		{
			String tag = SendCommandLine(command, parameters);
			ImapResponse response = ReceiveResponse(command, ResponseType.Terminated, tag, false);
			HandleResponse(command, response);
			return response;
		}
		private ImapResponse SendCommand(bool throwError, string command, params object[] parameters)
		{
			String tag = SendCommandLine(command, parameters);
			ImapResponse response = ReceiveResponse(command, ResponseType.Terminated, tag, false);
			HandleResponse(command, response, throwError);
			return response;
		}
		private String SendCommandLine(string command, params object[] parameters)
		{
			return WriteCommand(command, null, parameters);
		}
		/// <summary>
		/// Builds and sends one tagged command line and returns the tag. ListMarker.Start and
		/// ListMarker.End become parentheses. Strings go as quoted strings when possible, and
		/// otherwise as literals. Streams and byte arrays always go as literals, and any other
		/// value is written raw through ToString.
		/// </summary>
		private String WriteCommand(string command, String logMessage, params object[] parameters)
		{
			switch (___ddP5)
			{
				case ImapState.Ready:
					break;
				case ImapState.Disposed:
					throw new ObjectDisposedException(___ddSMA);
				default:
					throw new InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
			}
			// Unsolicited data already waiting is read and handled before writing, so it is not
			// mistaken for part of this command's response.
			ImapResponse pendingResponse = ReceiveResponse(command, ResponseType.Available, null, false);
			if (pendingResponse != null)
			{
				HandleResponse(null, pendingResponse);
			}
			StringBuilder commandline = new StringBuilder();
			String tag = GetNextTag();
			commandline.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", tag, command);
			// last suppresses the separator right after "(" so that lists read "(A B)" rather than
			// "( A B)".
			Boolean last = false;
			for (var i = 0; i < parameters.Length; i++)
			{
				if (!last)
				{
					commandline.Append(' ');
				}
				else
				{
					last = false;
				}
				Object parameter = parameters[i];
				ListMarker listMarker = parameter as ListMarker;
				if (listMarker != null)
				{
					if (listMarker == ListMarker.Start)
					{
						commandline.Append('(');
						last = true;
						continue;
					}
					if (listMarker == ListMarker.End)
					{
						// Removes the space appended after the last list item so "(A B )" becomes
						// "(A B)"; after an empty list nothing is removed, giving "()".
						if (commandline.Length > 0 && commandline[commandline.Length - 1] == ' ')
							commandline.Remove(commandline.Length - 1, 1);
						commandline.Append(')');
						continue;
					}
				}
				String text = parameter as String;
				Stream stream = null;
				Boolean userSupplied;
				if (text != null)
				{
					// Strings are not user-supplied, so sending them sets no Uploading state and
					// fires no progress events.
					userSupplied = false;
					// Strings longer than 1024 characters skip quoting and are always sent as
					// literals.
					if (text.Length > 1024)
					{
						stream = new MemoryStream(___ddO7.GetBytes(text), false);
						text = null;
					}
					else
					{
						String quotedText = ImapUtils.MakeQuotedString(text);
						// A null result from MakeQuotedString means the text cannot be sent
						// quoted, so it falls back to a literal.
						if (quotedText == null)
						{
							stream = new MemoryStream(___ddO7.GetBytes(text), false);
							text = null;
						}
						else
						{
							text = quotedText;
						}
					}
				}
				else
				{
					userSupplied = true;
					stream = parameter as Stream;
					if (stream == null)
					{
						Byte[] array = parameter as Byte[];
						if (array != null)
						{
							stream = new MemoryStream(array, false);
						}
					}
					if (stream == null)
					{
						// Other values, such as a number, are written unquoted; an empty ToString
						// result becomes "" so the argument still takes a place in the line.
						text = parameter.ToString();
						if (text.Length == 0)
						{
							text = "\"\"";
						}
					}
				}
				if (stream == null)
				{
					commandline.Append(text);
				}
				else
				{
					Int64 length = stream.Length;
					// SendStream takes an Int32 length, so longer streams are rejected before
					// anything is sent.
					if (length > Int32.MaxValue)
					{
						throw new ImapException("Stream is too long.", ImapExceptionStatus.OperationFailure);
					}
					commandline.Append('{');
					commandline.Append(length);
					// The non-synchronising "{n+}" form is used only when LITERAL+ is set in both
					// ___ddD9C, which ParseCapabilities fills from the server's list, and
					// ___ddJ8C.
					if ((___ddD9C & ___ddJ8C & ImapExtensions.LiteralPlus) == 0)
					{
						commandline.Append("}");
						// The text so far, ending in "{n}", is sent first, and the server's "+"
						// reply must be read before the literal bytes may follow.
						SendString(commandline.ToString());
						commandline.Length = 0;
						pendingResponse = ReceiveResponse(command, ResponseType.Continuation, tag, false);
						HandleResponse(null, pendingResponse);
						SetState(ImapState.Sending);
					}
					else
					{
						commandline.Append("+}");
						SendString(commandline.ToString());
						commandline.Length = 0;
					}
					// After a literal, logMessage is cleared, so the rest of the line is logged as
					// it is sent.
					logMessage = null;
					SendStream(stream, (Int32)length, userSupplied);
				}
			}
			// Ends the command with the remaining text. This is the whole line when no literal was
			// used, or just the part after the last literal.
			SendString(commandline.ToString(), logMessage);
			return tag;
		}
		/// <summary>
		/// Sends exactly length bytes in chunks of up to 4096; for example, 10000 bytes go as 4096,
		/// 4096 and 1808. A stream that ends early throws, and bytes beyond length are never read.
		/// The transfer state is reset in finally, even when sending fails.
		/// </summary>
		private void SendStream(Stream stream, Int32 length, Boolean userSupplied)
		{
			if (userSupplied)
			{
				SetTransferState(ImapTransferState.Uploading, length);
			}
			try
			{
				var count = 0;
				var buffer = new byte[4096];
				while (count < length)
				{
					CheckSecurity();
					Int32 n = stream.Read(buffer, 0, Math.Min(4096, length - count));
					if (n == 0)
					{
						throw new InvalidOperationException("Not enough data in a stream.");
					}
					___ddZOD.Send(buffer, 0, n);
					count += n;
					if (userSupplied)
					{
						FireTransferProgress(count, n, length);
					}
				}
			}
			finally
			{
				if (userSupplied)
				{
					SetTransferState(ImapTransferState.None, 0);
				}
			}
			FireWriteStreamEvent(length);
		}
		/// <summary>
		/// In Available mode, returns null when no byte is waiting, and otherwise keeps reading
		/// only while more data arrives. Every other mode requires the Reading state that
		/// SendString leaves behind. Untagged "* " lines build up in parts until a tagged line or a
		/// "+" ends the response.
		/// </summary>
		private ImapResponse ReceiveResponse(string command, ResponseType responseType, String tag, Boolean forceContinuation)
		{
			if (responseType == ResponseType.Available)
			{
				if (!___ddZOD.IsDataAvailable(1)) return null;
				SetState(ImapState.Reading);
			}
			else
			{
				switch (___ddP5)
				{
					case ImapState.Reading:
						break;
					case ImapState.Disposed:
						throw new ObjectDisposedException(___ddSMA);
					default:
						throw new InvalidOperationException("Cannot read response from the server because the no command was sent previously.");
				}
			}
			var parts = new ArrayList();
			var literals = new ArrayList();
			do
			{
				String response = ReceiveLine(command, literals);
				if (tag != null && response.StartsWith(tag))
				{
					// An Any read resolves to Terminated when the tagged line arrives.
					if (responseType == ResponseType.Any)
					{
						responseType = ResponseType.Terminated;
					}
					SetState(ImapState.Ready);
					// The tag must be followed by a space. For example, "R0001A OK done" keeps "OK
					// done" as the completion text.
					if (response.Length <= tag.Length || response[tag.Length] != ' ')
					{
						throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
					}
					response = response.Substring(tag.Length + 1);
					ImapResponse imapresponse = new ImapResponse(parts, response, responseType, literals);
					return imapresponse;
				}
				if (response.StartsWith("+ ") || response == "+")
				{
					if (responseType == ResponseType.Any)
					{
						responseType = ResponseType.Continuation;
					}
					// With forceContinuation set the state is left unchanged; otherwise it moves
					// to Sending so the caller can write the literal data.
					if (!forceContinuation)
					{
						SetState(ImapState.Sending);
					}
					var imapresponse = new ImapResponse(parts, response, responseType, literals);
					return imapresponse;
				}
				if (response.StartsWith("* "))
				{
					// A bare "* " carries no data and is rejected.
					if (response.Length < 3)
					{
						throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
					}
					parts.Add(response);
				}
				else
				{
					throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
				}
			} while (responseType != ResponseType.Available || ___ddZOD.IsDataAvailable(1));
			return new ImapResponse(parts, null, responseType, literals);
		}
		/// <summary>
		/// Joins a server line that carries literals into one string, replacing each "{n}" with
		/// "{index}" and adding the literal's bytes to data at that index. For example, "* 1 FETCH
		/// (BODY[] {5}", then five bytes, then ")" gives "* 1 FETCH (BODY[] {0})" with data[0]
		/// holding the five bytes.
		/// </summary>
		private String ReceiveLine(string command, ArrayList data)
		{
			String line = ReceiveLine();
			if (line.Length < 1)
			{
				throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
			}
			if (!line.EndsWith("}"))
			{
				return line;
			}
			StringBuilder parts = new StringBuilder();
			do
			{
				// The search starts before the closing brace, so x is the "{" that opens the
				// trailing count.
				var x = line.LastIndexOf('{', line.Length - 2);
				if (x < 0)
				{
					throw new ImapException("Server response contains invalid literal.", ImapExceptionStatus.ServerProtocolViolation);
				}
				var y = line.IndexOf('}', x + 1);
				if (y != line.Length - 1)
				{
					throw new ImapException("Server response contains invalid literal.", ImapExceptionStatus.ServerProtocolViolation);
				}
				Int32 length;
				try
				{
					// A count that overflows or does not parse is read as an empty literal rather
					// than an error. A parsed negative value, such as "-1", is rejected below.
					length = Int32.Parse(line.Substring(x + 1, line.Length - x - 2), CultureInfo.InvariantCulture);
				}
				catch (OverflowException)
				{
					length = 0;
				}
				catch (FormatException)
				{
					length = 0;
				}
				if (length < 0)
				{
					throw new ImapException("Server response contains invalid literal.", ImapExceptionStatus.ServerProtocolViolation);
				}
				Byte[] contents;
				if (length > 0)
				{
					// Only literals over 128 bytes in a FETCH or UID FETCH response report
					// download progress.
					Boolean userSelected = false;
					switch (command)
					{
						case "FETCH":
						case "UID FETCH":
							if (length > 128)
							{
								userSelected = true;
							}
							break;
					}
					Int32 count = 0;
					if (userSelected)
					{
						SetTransferState(ImapTransferState.Downloading, length);
					}
					try
					{
						// Receive may return fewer bytes than asked for, so the loop keeps reading
						// in chunks of up to 65536 until the full count has been gathered.
						var chunk = new Byte[Math.Min(65536, length)];
						using (var received = new MemoryStream(chunk.Length))
						{
							while (count < length)
							{
								CheckSecurity();
								var n = ___ddZOD.Receive(chunk, 0, Math.Min(chunk.Length, length - count));
								received.Write(chunk, 0, n);
								count += n;
								if (userSelected)
								{
									FireTransferProgress(count, n, length);
								}
							}
							contents = received.ToArray();
						}
					}
					finally
					{
						if (userSelected)
						{
							SetTransferState(ImapTransferState.None, 0);
						}
					}
					FireWriteReceivedDataEvent(length);
				}
				else
				{
					contents = new Byte[0];
				}
				// The literal's size is replaced by its index in data, so later parsing can find
				// its bytes.
				line = line.Substring(0, x) + "{" + data.Count + "}";
				parts.Append(line);
				data.Add(contents);
				line = ReceiveLine();
			} while (line.EndsWith("}"));
			parts.Append(line);
			return parts.ToString();
		}
		private void SendString(String line)
		{
			SendString(line, null);
		}
		/// <summary>
		/// Appends CRLF and encodes the line with ___ddO7. A null logMessage logs the line itself,
		/// an empty one logs nothing, and any other value is logged in its place. The state moves
		/// to Reading afterwards, ready for ReceiveResponse, and socket errors mark the client
		/// disconnected before being wrapped.
		/// </summary>
		private void SendString(String line, String logMessage)
		{
			try
			{
				SetState(ImapState.Sending);
				CheckSecurity();
				Byte[] data = ___ddO7.GetBytes(line + "\r\n");
				___ddZOD.Send(data, 0, data.Length);
				if (logMessage != null)
				{
					if (logMessage.Length > 0)
					{
						FireWriteStringEvent(logMessage);
					}
				}
				else
				{
					FireWriteStringEvent(line);
				}
				SetState(ImapState.Reading);
			}
			catch (ImapException ex)
			{
				if (ex.Status == ImapExceptionStatus.ConnectionClosed)
				{
					SetDisconnected();
				}
				throw;
			}
			catch (SocketException ex)
			{
				SetDisconnected();
				throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
			}
		}
		/// <summary>
		/// Sets the Reading state and maps errors the same way as SendString: a closed connection
		/// or a socket error marks the client disconnected.
		/// </summary>
		private String ReceiveLine()
		{
			try
			{
				SetState(ImapState.Reading);
				CheckSecurity();
				int length;
				var line = ___ddZOD.ReceiveLine(out length);
				FireWriteReceivedDataEvent(line);
				return line;
			}
			catch (ImapException ex)
			{
				if (ex.Status == ImapExceptionStatus.ConnectionClosed)
				{
					SetDisconnected();
				}
				throw;
			}
			catch (SocketException ex)
			{
				SetDisconnected();
				throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
			}
		}
		/// <summary>
		/// The tag is "R" plus the counter in at least five uppercase hex digits; for example, a
		/// counter of 26 gives "R0001A". The counter is post-incremented, so each call gets a new
		/// tag.
		/// </summary>
		private String GetNextTag()
		{
			return String.Format(CultureInfo.InvariantCulture, "{0}{1:X5}", "R", ___ddS5D++);
		}
		#endregion
		#region Public Methods
		public String Connect(String serverName)
		{
			return ConnectInternal(serverName, DefaultPort, null, ImapSecurity.Unsecure);
		}
		public String Connect(String serverName, Int32 serverPort)
		{
			return ConnectInternal(serverName, serverPort, null, ImapSecurity.Unsecure);
		}
		public String Connect(String serverName, Int32 serverPort, TlsParameters parameters, ImapSecurity security)
		{
			return ConnectInternal(serverName, serverPort, parameters, security);
		}
		public String Connect(String serverName, SslMode security)
		{
			// A port of 0 lets ConnectInternal choose the default port.
			return ConnectInternal(serverName, 0, null, security);
		}
		public String Connect(String serverName, Int32 serverPort, SslMode security)
		{
			return ConnectInternal(serverName, serverPort, null, security);
		}
		/// <summary>
		/// Trims and checks the host name. A port of 0 becomes DefaultImplicitSslPort for implicit
		/// security and DefaultPort otherwise, before the range check runs.
		/// </summary>
		internal String ConnectInternal(String serverName, Int32 serverPort, TlsParameters parameters, ImapSecurity security)
		{
			if (serverName == null) throw new ArgumentNullException("serverName");
			serverName = serverName.Trim();
			if (serverName.Length == 0) throw new ArgumentException("Hostname cannot be empty.", "serverName");
			if (serverPort == 0) serverPort = (security != ImapSecurity.Implicit ? DefaultPort : DefaultImplicitSslPort);
			if (!ProxySocket.IsValidHost(serverName)) throw new ArgumentException("Hostname is invalid.", "serverName");
			if (serverPort < 1 || serverPort > 65535) throw ExceptionUtils.GetArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			return ConnectCore(serverName, serverPort, parameters, security);
		}
		/// <summary>
		/// Opens the socket and, for implicit security, runs TLS before any IMAP data arrives. It
		/// then reads the greeting, which must be OK or PREAUTH, loads capabilities, and runs
		/// STARTTLS for explicit security. Returns the greeting text.
		/// </summary>
		private String ConnectCore(String serverName, Int32 serverPort, TlsParameters parameters, ImapSecurity security)
		{
			EnterSync();
			try
			{
				try
				{
					SetState(ImapState.Connecting);
					CheckSecurity();
					OnEventLogWrite(LogLevel.Info, "Info", "Connecting to {0}:{1} using {2} {3}.", serverName, serverPort, ___ddSMA, GetType().GetFriendlyName());
					if (___ddG8C != null)
					{
						OnEventLogWrite(LogLevel.Info, "Info", "Using proxy {0}.", ___ddG8C);
					}
					___ddZOD = new ClientSocket(this, ___ddG8C, serverName, serverPort);
					ServerName = serverName;
					ServerPort = serverPort;
					if (security == ImapSecurity.Implicit)
					{
						___ddZOD.SetTlsSettings(___ddC8C, ___ddA8C);
						parameters = GetSecureTlsParameters(parameters);
						try
						{
							___ddZOD.PerformTlsHandshake(parameters);
						}
						catch (TlsException ex)
						{
							// When the failed handshake carries the server's text under TlsData,
							// the start of that text is checked to give a clearer error.
							var data = ex.Data["TlsData"] as String;
							if (data != null)
							{
								if (data.StartsWith("* BY", StringComparison.Ordinal))
								{
									// perhaps the server has sent BYE greeting
									throw new ImapException("Server refused the connection when SSL negotiation was just about to start.", ex, ImapExceptionStatus.ServerProtocolViolation);
								}
								if (data.StartsWith("* ", StringComparison.Ordinal))
								{
									// probably the server has sent greeting
									throw new ImapException("Unable to connect to an ordinary IMAP or explicitly secured IMAP/SSL server using implicit IMAP/SSL. Try using explicit security mode instead.", ex, ImapExceptionStatus.ServerProtocolViolation);
								}
							}
							throw new TlsException(ex.Message, ex);
						}
						___ddU9C = true;
					}
					// Polls until greeting data arrives, with CheckConnectTimeout called between
					// polls.
					while (!___ddZOD.IsDataAvailable(1000000))
					{
						CheckConnectTimeout();
					}
					// The greeting is read as Available data with a null command, since no tag is
					// involved.
					ImapResponse response = ReceiveResponse(null, ResponseType.Available, null, false);
					HandleResponse(null, response);
					if (response.GetTerminatedResponse("BYE") != null)
					{
						___ddZOD.Disconnect();
						___ddZOD = null;
						throw new ImapException("The server has closed the connection.", ImapExceptionStatus.ConnectionClosed);
					}
					ImapResponseLine lines = response.GetTerminatedResponse("OK") ?? response.GetTerminatedResponse("PREAUTH");
					if (lines == null)
					{
						___ddZOD.Disconnect();
						___ddZOD = null;
						throw new ImapException("Unexpected IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
					}
					// A PREAUTH greeting sets ___ddA9C.
					if (response.GetTerminatedResponse("PREAUTH") != null)
					{
						___ddA9C = true;
					}
					// The state must be Ready before ParseCapabilities, which may send a
					// CAPABILITY command when the greeting does not list capabilities.
					SetState(ImapState.Ready);
					var capabilityLine = response.GetTerminatedResponse("OK", "CAPABILITY");
					if (capabilityLine != null)
					{
						ParseCapabilities(capabilityLine.Parameters);
					}
					else
					{
						ParseCapabilities(null);
					}
					___ddZ8C = true;
					// STARTTLS runs only after the greeting and capabilities are known;
					// ExplicitSecure then reads the capabilities again.
					if (security == ImapSecurity.Explicit)
					{
						ExplicitSecure(parameters);
					}
					// ___ddT5D keeps the greeting's description, or its parameters when the
					// description is empty; the same text is returned.
					___ddT5D = lines.Description;
					if (String.IsNullOrEmpty(___ddT5D))
						___ddT5D = lines.Parameters;
					// On success the sync lock is released here.
					ExitSync();
					return (lines.Description != null && lines.Description.Length > 0 ? lines.Description : lines.Parameters);
				}
				catch (SocketException ex)
				{
					SetDisconnected();
					throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
				}
				catch (ProxySocketException ex)
				{
					SetDisconnected();
					ImapExceptionStatus status;
					switch (ex.Status)
					{
						case ProxySocketExceptionStatus.ConnectFailure:
							status = ImapExceptionStatus.ConnectFailure;
							break;
						case ProxySocketExceptionStatus.NameResolutionFailure:
							status = ImapExceptionStatus.NameResolutionFailure;
							break;
						case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
							status = ImapExceptionStatus.ProxyNameResolutionFailure;
							break;
						case ProxySocketExceptionStatus.ConnectionClosed:
							status = ImapExceptionStatus.ConnectionClosed;
							break;
						default:
							status = ImapExceptionStatus.SocketError;
							break;
					}
					throw new ImapException(ex.Message, ex, status);
				}
				catch
				{
					SetDisconnected();
					throw;
				}
			}
			catch (Exception ex)
			{
				OnEventContinue(ex);
				throw;
			}
		}
		public String Disconnect()
		{
			return DisconnectCore();
		}
		/// <summary>
		/// Returns "" when already disconnected. In the Ready state it sends LOGOUT and returns its
		/// completion description, while other states skip LOGOUT. InvalidOperationException and
		/// ImapException are swallowed, and SetDisconnected runs in every case.
		/// </summary>
		private String DisconnectCore()
		{
			EnterSync();
			try
			{
				if (___ddP5 == ImapState.Disconnected)
				{
					ExitSync();
					return "";
				}
				try
				{
					if (___ddP5 == ImapState.Ready)
					{
						ImapResponse response = SendCommand("LOGOUT");
						SecureImplicitDisconnect();
						___ddQ5D = null;
						return response.Description;
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (ImapException)
				{
				}
				finally
				{
					SetDisconnected();
				}
				return "";
			}
			catch (Exception ex)
			{
				OnEventContinue(ex);
				throw;
			}
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// capability is used as a regex pattern, which is why "LITERAL\\+" is escaped. The pattern
		/// matches whole space-separated tokens without regard to case and joins the text after "="
		/// from every match. For example, "IMAP4rev1 AUTH=PLAIN AUTH=LOGIN" with "AUTH" gives
		/// "PLAIN LOGIN"; a bare token gives "", and an absent one gives null.
		/// </summary>
		private String FindCapability(String capability)
		{
			Regex regex = new Regex(String.Format(CultureInfo.InvariantCulture, @"(?:^|\x20){0}(?:$|\x20|=([^\x20]*))", capability), RegexOptions.Multiline | RegexOptions.IgnoreCase);
			Match match = regex.Match(___ddSAA);
			if (!match.Success) return null;
			StringBuilder retval = new StringBuilder();
			do
			{
				if (retval.Length > 0)
				{
					retval.Append(' ');
				}
				retval.Append(match.Groups[1].Value);
				match = match.NextMatch();
			} while (match.Success);
			return retval.ToString();
		}
		/// <summary>
		/// With a null string, this sends CAPABILITY and requires the untagged CAPABILITY reply.
		/// The raw list is stored in ___ddSAA, and ___ddD9C and the authentication arrays are
		/// rebuilt from it, replacing earlier values.
		/// </summary>
		private void ParseCapabilities(String capabilityString)
		{
			if (capabilityString == null)
			{
				var response = SendCommand("CAPABILITY");
				var capabilityLine = response.GetTerminatedResponse("CAPABILITY", null);
				if (capabilityLine == null || capabilityLine.Parameters == null)
				{
					throw new ImapException(String.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "CAPABILITY"), ImapExceptionStatus.ServerProtocolViolation);
				}
				capabilityString = capabilityLine.Parameters;
			}
			___ddSAA = capabilityString;
			ImapExtensions extensions = 0;
			if (FindCapability("UIDPLUS") != null)
			{
				extensions |= ImapExtensions.UniqueIdPlus;
			}
			if (FindCapability("IDLE") != null)
			{
				extensions |= ImapExtensions.Idle;
			}
			if (FindCapability("LITERAL\\+") != null)
			{
				extensions |= ImapExtensions.LiteralPlus;
			}
			if (FindCapability("XLIST") != null)
			{
				extensions |= ImapExtensions.Xlist;
			}
			ArrayList authentications = new ArrayList();
			// ClearText is offered only when LOGINDISABLED is absent.
			if (FindCapability("LOGINDISABLED") != null)
			{
				___ddP5D = true;
			}
			else
			{
				authentications.Add(ImapAuthentication.ClearText);
				___ddP5D = false;
			}
			String auth = FindCapability("AUTH");
			if (auth != null)
			{
				// Padding with spaces makes IndexOf match whole mechanism names only, so " PLAIN "
				// does not match inside a longer name. The resulting list follows the order of
				// these checks, not the server's order.
				auth = " " + auth.ToUpper(CultureInfo.InvariantCulture) + " ";
				if (auth.IndexOf(" CRAM-MD5 ") >= 0)
				{
					authentications.Add(ImapAuthentication.CramMD5);
				}
				if (auth.IndexOf(" DIGEST-MD5 ") >= 0)
				{
					authentications.Add(ImapAuthentication.DigestMD5);
				}
				if (auth.IndexOf(" PLAIN ") >= 0)
				{
					authentications.Add(ImapAuthentication.Plain);
				}
				if (auth.IndexOf(" LOGIN ") >= 0)
				{
					authentications.Add(ImapAuthentication.Login);
				}
				if (auth.IndexOf(" EXTERNAL ") >= 0)
				{
					authentications.Add(ImapAuthentication.External);
				}
				if (auth.IndexOf(" NTLM ") >= 0)
				{
					authentications.Add(ImapAuthentication.Ntlm);
				}
				if (auth.IndexOf(" GSSAPI ") >= 0)
				{
					authentications.Add(ImapAuthentication.GssApi);
				}
				if (auth.IndexOf(" XOAUTH2 ") >= 0)
				{
					authentications.Add(ImapAuthentication.OAuth20);
				}
			}
			String compression = FindCapability("COMPRESS");
			if (compression != null)
			{
				compression = " " + compression.ToUpper(CultureInfo.InvariantCulture) + " ";
				if (compression.IndexOf(" DEFLATE ") >= 0)
				{
					extensions |= ImapExtensions.Compression;
				}
			}
			___ddD9C = extensions;
			___ddN5D = (ImapAuthentication[])authentications.ToArray(typeof(ImapAuthentication));
			// ___ddO5D starts as a separate copy of the supported list.
			___ddO5D = (ImapAuthentication[])___ddN5D.Clone();
			if (FindCapability("PREAUTH") != null)
			{
				___ddA9C = true;
			}
		}
		#endregion
		#region Secure Methods
		/// <summary>
		/// Hidden from designers and IntelliSense; it does the same work as Secure().
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Secure(TlsParameters parameters)
		{
			SecureExplicit(parameters);
		}
		/// <summary>
		/// Under the sync lock, calls ImplicitSecure and then ExplicitSecure; any failure goes to
		/// OnEventContinue before being rethrown.
		/// </summary>
		private void SecureExplicit(TlsParameters parameters)
		{
			EnterSync();
			try
			{
				ImplicitSecure();
				ExplicitSecure(parameters);
			}
			catch (Exception ex)
			{
				OnEventContinue(ex);
				throw;
			}
			finally
			{
				ExitSync();
			}
		}
		public void Secure()
		{
			SecureExplicit(null);
		}
		/// <summary>
		/// A null argument takes parameters from ___ddD8C. Otherwise the changes below go to the
		/// clone, not the caller's instance. CommonName defaults to ServerName, and the existing
		/// certificate verifier is wrapped in a TlsCertificateVerifier tied to this client.
		/// </summary>
		private TlsParameters GetSecureTlsParameters(TlsParameters parameters)
		{
			if (parameters == null)
			{
				parameters = ___ddD8C.GetTlsParameters();
			}
			else
			{
				parameters = parameters.Clone();
			}
			if (parameters.CommonName == null || parameters.CommonName.Length == 0)
			{
				parameters.CommonName = ServerName;
			}
			parameters.CertificateVerifier = new TlsCertificateVerifier(this, parameters.CertificateVerifier);
			return parameters;
		}
		/// <summary>
		/// STARTTLS must succeed before the handshake starts. Capabilities are then read again with
		/// a fresh CAPABILITY command, replacing the list obtained before TLS. ___ddU9C is set only
		/// after all these steps succeed.
		/// </summary>
		private void ExplicitSecure(TlsParameters parameters)
		{
			parameters = GetSecureTlsParameters(parameters);
			SendCommand("STARTTLS");
			___ddZOD.PerformTlsHandshake(parameters);
			ParseCapabilities(null);
			___ddU9C = true;
		}
		#endregion
	}
	#endregion
}
