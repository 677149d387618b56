using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.ComponentModel;

using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Mime.TransferEncoding;
using AlsaVia.Security;
using AlsaVia.Security.Cryptography;
using Compression.Streams;


namespace AlsaVia.Net
{
	#region Class Imap
	public partial class Imap : NetConnection, IDisposable, IFtpSession
    {
		/// <summary>
		/// Processes IMAP capability string to determine server functionality and supported authentication
		/// mechanisms.
		/// </summary>
		/// <param name="capabilities">The capability string to process, or <b>null</b> to request it from the server.</param>
		/// <exception cref="ImapException">The server did not send the expected CAPABILITY response.</exception>
		private void ReadCapabilities(string capabilities)
		{
			if (capabilities == null)
			{
				// Use capability status as specified by the server.
				ImapResponse response = ExecuteCommand("CAPABILITY", new object[0]);
				ImapResponseLine line = response.FindLine("CAPABILITY", null);
				if (line != null && line.Parameters != null)
				{
					capabilities = line.Parameters;
				}
				else
				{
					throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", new object[] { "CAPABILITY" }), ImapExceptionStatus.ServerProtocolViolation);
				}
			}

			// Store remote capabilities.
			this.capabilityLine = capabilities;

			ImapExtensions extensions = 0;
			if (this.FindCapability("UIDPLUS") != null)
			{
				// RFC 4315 -- UIDPLUS extension.
				extensions |= ImapExtensions.UniqueIdPlus;
			}

			if (this.FindCapability("IDLE") != null)
			{
				// RFC 2177 -- IDLE extension.
				extensions |= ImapExtensions.Idle;
			}

			if (this.FindCapability("LITERAL\\+") != null)
			{
				// RFC 2088 -- LITERAL+ extension.
				extensions |= ImapExtensions.LiteralPlus;
			}

			if (this.FindCapability("XLIST") != null)
			{
			  // XLIST extension, as implemented by Google GMail.
			  extensions |= ImapExtensions.Xlist;
			}

            if (this.FindCapability("STARTTLS") != null)
            {
                // TLS/SSL STARTTLS.
                extensions |= ImapExtensions.ExplicitSecurity;
            }

			// RFC 1731 -- Authentication capabilities.
			ArrayList authentication = new ArrayList();
			if (this.FindCapability("LOGINDISABLED") != null)
			{
				loginDisabled = true;
			}
			else
			{
				authentication.Add(ImapAuthentication.ClearText);
				loginDisabled = false;
			}

			string authe = this.FindCapability("AUTH");
			if (authe != null)
			{
				// RFC 2595 -- SASL capabilities.
				authe = " " + authe.ToUpper(CultureInfo.InvariantCulture) + " ";
				if (authe.IndexOf(" CRAM-MD5 ") >= 0)
				{
					authentication.Add(ImapAuthentication.CramMD5);
				}

				if (authe.IndexOf(" DIGEST-MD5 ") >= 0)
				{
					authentication.Add(ImapAuthentication.DigestMD5);
				}

				if (authe.IndexOf(" PLAIN ") >= 0)
				{
					authentication.Add(ImapAuthentication.Plain);
				}

				if (authe.IndexOf(" LOGIN ") >= 0)
				{
					authentication.Add(ImapAuthentication.Login);
				}

				if (authe.IndexOf(" EXTERNAL ") >= 0)
				{
					authentication.Add(ImapAuthentication.External);
				}

				if (authe.IndexOf(" NTLM ") >= 0)
				{
					authentication.Add(ImapAuthentication.Ntlm);
				}

				if (authe.IndexOf(" GSSAPI ") >= 0)
				{
					authentication.Add(ImapAuthentication.GssApi);
				}

				if (authe.IndexOf(" XOAUTH2 ") >= 0)
				{
					authentication.Add(ImapAuthentication.OAuth20);
				}
			}

			string compress = this.FindCapability("COMPRESS");
			if (compress != null)
			{
				compress = " " + compress.ToUpper(CultureInfo.InvariantCulture) + " ";
				if (compress.IndexOf(" DEFLATE ") >= 0)
				{
					extensions |= ImapExtensions.Compression;
				}
			}

			serverExtensions = extensions;
			supportedAuthentications = (ImapAuthentication[])authentication.ToArray(typeof(ImapAuthentication));
			enabledAuthentications = (ImapAuthentication[])supportedAuthentications.Clone();
			if (this.FindCapability("PREAUTH") != null)
			{
				isAuthenticated = true;
			}
		}

		/// <summary>
		/// Upgrades IMAP connection to a secure SSL/TLS connection. Once the connection is upgraded to SSL/TLS, both client and server should
		/// verify that each of them is who they claim to be, and communicate over an encrypted connection.
		/// </summary>
		/// <param name="parameters">Parameters to use for this connection instead of global settings. Pass a <b>null</b> value to use global connection settings.</param>
		/// <exception cref="ObjectDisposedException">The session was closed with Dispose method.</exception>
		/// <exception cref="InvalidOperationException">The operation submitted is invalid in the state of the operation's descendant.
		/// This error means that calling this method is not valid at this point of a connection.</exception>
		/// <exception cref="CryptographicException">Error establishing TLS connection.</exception>
		/// <exception cref="ImapException">A general IMAP exception occurred. Refer to error status of the exception
		/// for detailed information.</exception>
		/// <exception cref="NetException">A general network exception occurred. Refer to error status of the exception
		/// for detailed information.</exception>
		[MethodStyle(OldStyleOnly = true)]
		[Obsolete("This overload of the Secure method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public void Secure(TlsParameters parameters)
		{
			this.SecureConnection(parameters);
		}

		/// <summary>
		/// Upgrades IMAP connection to a secure SSL/TLS connection. Once the connection is upgraded to SSL/TLS, both client and server should
		/// verify that each of them is who they claim to be, and communicate over an encrypted connection.
		/// </summary>
		/// <param name="parameters">Parameters to use for this connection instead of global settings. Pass a <b>null</b> value to use global connection settings.</param>
		/// <exception cref="ObjectDisposedException">The session was closed with Dispose method.</exception>
		/// <exception cref="InvalidOperationException">The operation submitted is invalid in the state of the operation's descendant.
		/// This error means that calling this method is not valid at this point of a connection.</exception>
		/// <exception cref="CryptographicException">Error establishing TLS connection.</exception>
		/// <exception cref="ImapException">A general IMAP exception occurred. Refer to error status of the exception
		/// for detailed information.</exception>
		/// <exception cref="NetException">A general network exception occurred. Refer to error status of the exception
		/// for detailed information.</exception>
		private void SecureConnection(TlsParameters parameters)
		{
			this.LockOperation();
			try
			{
				this.EnsureConnected();
				this.StartTls(parameters);
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				throw;
			}
			finally
			{
				this.UnlockOperation();
			}
		}

		/// <summary>
		/// Upgrades IMAP connection to a secure SSL/TLS connection. Once the connection is upgraded to SSL/TLS, both client and server should
		/// verify that each of them is who they claim to be, and communicate over an encrypted connection. This
		/// overload uses global Imap TLS parameters.
		/// </summary>
		/// <exception cref="ObjectDisposedException">The session was closed with Dispose method.</exception>
		/// <exception cref="InvalidOperationException">The operation submitted is invalid in the state of the operation's descendant.
		/// This error means that calling this method is not valid at this point of a connection.</exception>
		/// <exception cref="CryptographicException">Error establishing TLS connection.</exception>
		/// <exception cref="ImapException">A general IMAP exception occurred. Refer to error status of the exception
		/// for detailed information.</exception>
		/// <exception cref="NetException">A general network exception occurred. Refer to error status of the exception
		/// for detailed information.</exception>
		[MethodStyle]
		public void Secure()
		{
			this.SecureConnection(null);
		}

		/// <summary>
		/// Returns the TLSparameters that will be used to create TLSstream.
		/// </summary>
		/// <param name="parameters">The TLSparameters to process.</param>
		/// <returns>The TLSparameters to use.</returns>
		private TlsParameters PrepareTlsParameters(TlsParameters parameters)
		{
			if (parameters == null)
			{
				parameters = this.settings.GetTlsParameters();
			}
			else
			{
				parameters = parameters.Clone();
			}
			SocketFactoryHelper.ValidateTlsParameters<ImapException>(parameters, ImapExceptionStatus.OperationFailure);
			if (parameters.CommonName == null || parameters.CommonName.Length == 0)
			{
				parameters.CommonName = this.ServerName;
			}
			parameters.CertificateVerifier = new CachingCertificateValidator(this, parameters.CertificateVerifier);
			return parameters;
		}


		/// <summary>
		/// Upgrades IMAP connection to a secure SSL/TLS connection. Once the connection is upgraded to SSL/TLS, both client and server should
		/// verify that each of them is who they claim to be, and communicate over an encrypted connection.
		/// </summary>
		/// <param name="parameters">Parameters to use for this connection instead of global settings. Pass a <b>null</b> value to use global connection settings.</param>
		private void StartTls(TlsParameters parameters)
		{
			// Check parameters.
			parameters = this.PrepareTlsParameters(parameters);
			// Send STARTTLS command.
			this.ExecuteCommand("STARTTLS", new object[0]);
			this.connection.StartTls(parameters);
			this.ReadCapabilities(null);
			this.isTlsActive = true;
		}

        /// <summary>
        /// Gets information about a specified folder.
        /// </summary>
        /// <param name="name">The name of the folder.</param>
        /// <param name="listControl">Flag passed on to the checked command execution.</param>
        /// <returns>The returned information, or <b>null</b> if the folder could not be found.</returns>
        private ImapFolder ListFolder(string name, bool listControl)
		{
			// Send LIST command.
			string action = "LIST";
			ImapResponse response = this.SendCommandChecked(listControl, action, new object[] { "", ImapHelpers.EncodeMailboxName(name) });

			// Parse parameters.
			ImapResponseLine line = response.FindLine(action, null);
			if (line != null && line.Parameters != null)
			{
				ResponseList result = ResponseList.Parse(line.Parameters, response, this.Encoding);
				ImapFolder info = ImapFolder.FromListResponse(result, action);
				return info;
			}

			// Folder not found.
			return null;
		}

        /// <summary>
        /// Sends a FETCH command for the specified messages and returns the server response.
        /// </summary>
        /// <param name="set">Message set of interest.</param>
        /// <param name="control">Message property identifier flag combination.</param>
        /// <param name="validityId">Expected folder validity ID.</param>
        /// <param name="peek">Value indicating whether a reply about previously expunged messages is tolerated.</param>
        /// <param name="section">Section of MIME message being requested, or null.</param>
        /// <returns>The server response.</returns>
        private ImapResponse ExecuteFetch(ImapMessageSet set, int control, uint validityId, bool peek, string section)
        {
            StringBuilder msgAttr;
            if (control == HeaderOnlyFlag)
            {
                if (set.Kind == CommandPriority.High)
                {
                    msgAttr = new StringBuilder("(UID BODY.PEEK[HEADER])");
                }
                else
                {
                    msgAttr = new StringBuilder("(BODY.PEEK[HEADER])");
                }
            }
            else if (control == FullMessageFlag)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append('(');
                if (set.Kind == CommandPriority.High)
                {
                    builder.Append("UID ");
                }
                builder.Append("BODY");
                if (Settings.UsePeekForGetMessage)
                {
                    builder.Append(".PEEK");
                }
                builder.Append("[]");
                if (section != null)
                {
                    builder.Append('<');
                    builder.Append(section);
                    builder.Append('>');
                }
                builder.Append(')');
                msgAttr = builder;
            }
            else
            {
                StringBuilder msgAttrBuilder = new StringBuilder();
                msgAttrBuilder.Append('(');
                if ((control & 2) == 2 || set.Kind == CommandPriority.High)
                {
                    msgAttrBuilder.Append("UID ");
                }
                if ((control & 4) == 4)
                {
                    msgAttrBuilder.Append("RFC822.SIZE ");
                }
                if ((control & 8) == 8)
                {
                    msgAttrBuilder.Append("FLAGS ");
                }
                if ((control & 16) == 16)
                {
                    msgAttrBuilder.Append("INTERNALDATE ");
                }
                if ((control & 799) == 799)
                {
                    msgAttrBuilder.Append("BODY.PEEK[HEADER] ");
                }
                else if ((control & 287) == 287)
                {
                    msgAttrBuilder.Append("ENVELOPE ");
                }
                if ((control & 1024) == 1024 || (control & 2048) == 2048)
                {
                    msgAttrBuilder.Append("BODY ");
                }
                if (msgAttrBuilder.Length == 1)
                {
                    msgAttrBuilder.Append("RFC822.SIZE ");
                }
                msgAttrBuilder[msgAttrBuilder.Length - 1] = ')';
                msgAttr = msgAttrBuilder;
            }
            StringBuilder dataItems = set.BuildString(validityId);

            string action;
            if (set.Kind == CommandPriority.High)
            {
                action = "UID FETCH";
            }
            else
            {
                action = "FETCH";
            }
            string request = this.BuildCommand(action, new object[] { dataItems, msgAttr });
            ImapResponse response = this.ReadResponse(action, ExpungeMode.Never, request, false);
            bool throwException = true;
            if (peek && response.Code == ImapResponseCode.No && response.Description == "Some messages in the mailbox had previously been expunged and could not be returned.")
            {
                throwException = false;
            }
            this.HandleResponse(action, response, throwException);
            return response;
        }

        /// <summary>
        /// Fetches the requested messages into a collection, retrying once for messages that are missing.
        /// </summary>
        /// <param name="messages">The collection to fill.</param>
        /// <param name="set">Message set of interest.</param>
        /// <param name="control">Message property identifier flag combination.</param>
        /// <param name="validityId">Expected folder validity ID.</param>
        /// <param name="peek">Value indicating whether missing messages are tolerated.</param>
        /// <param name="section">Section of MIME message being requested, or null.</param>
        /// <param name="port">Partial fetch offset, or a negative value.</param>
        private void FetchIntoCollection(ImapMessageCollection messages, ImapMessageSet set, int control, uint validityId, bool peek, string section, long port)
        {
            // Attempt to get message(s) in one step.
            ImapResponse response = this.ExecuteFetch(set, control, validityId, peek, section);
            ParseFetchResponse(messages, response, control, validityId, this.Encoding, port);
            set = messages.__GetNonSynchronizedMessages(control);

            // Try to get missing message(s) once more.
            if (set != null)
            {
                response = this.ExecuteFetch(set, control, validityId, peek, section);
                ParseFetchResponse(messages, response, control, validityId, this.Encoding,  port);
            }
            set = messages.__GetNonSynchronizedMessages(control);

            if (set != null && !peek)
            {
                throw new ImapException("One or more messages missing.", ImapExceptionStatus.ParsingError);
            }
        }

        /// <summary>
        /// Fetches the text bodies of the messages in a collection.
        /// </summary>
        /// <param name="messages">The collection of the messages to process.</param>
        /// <param name="control">Message property identifier flag combination.</param>
        private void FetchBodyParts(ImapMessageCollection messages, int control)
        {
            if ((control & 1024) != 1024)
            {
                return;
            }
            StringBuilder request = new StringBuilder();
            for (int i = 0; i < messages.Count; i++)
            {
                ImapMessageInfo message = messages[i];
                int seq = message.SequenceNumber;
                string htmlSection = null, plainSection = null;
                bool discardRequested = false;
                foreach (ImapMessagePart part in message.GetParts())
                {
                    if (part.Kind != 0)
                    {
                        continue;
                    }

                    switch (part.Subtype)
                    {
                        case "plain":
                            if (plainSection != null)
                            {
                                continue;
                            }
                            plainSection = part.SectionId;
                            break;
                        case "html":
                            if (htmlSection != null)
                            {
                                continue;
                            }
                            htmlSection = part.SectionId;
                            break;
                        default:
                            continue;
                    }
                    request.Length = 0;
                    request.Append("(BODY");
                    if (Settings.UsePeekForGetMessage)
                    {
                        request.Append(".PEEK");
                    }
                    request.Append("[");
                    request.Append(part.SectionId);
                    request.Append("])");

                    // Execute request.
                    ImapResponse response = this.SendCommandChecked(false, "FETCH", new object[] { seq, request });
                    switch (response.Code)
                    {
                        case ImapResponseCode.Bad:
                            throw new ImapException(response);
                        case ImapResponseCode.No:
                            if (response.Description == "Some messages could not be FETCHed (Failure)")
                            {
                                discardRequested = true;
                            }
                            else
                            {
                                throw new ImapException(response);
                            }
                            break;
                    }
                    if (discardRequested)
                    {
                        break;
                    }
                    // Store the fetched content in the message.
                    ExtractPartBody(message, part, response, this.Encoding);
                }
                if (discardRequested)
                {
                    messages.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }

		/// <summary>
		/// Parses a portion of IMAP server response to FETCH command.
		/// </summary>
		/// <param name="line">Response line to process.</param>
		/// <param name="response">Current server response.</param>
		/// <param name="encoding">Encoding to use with 8-bit response lines.</param>
		/// <param name="number">IMAP message identifier parsed from the response.</param>
		/// <returns>Set of parameters that constitute the contents of the response submitted, or null.</returns>
		private static ResponseList ParseFetchLine(ImapResponseLine line, ImapResponse response, Encoding encoding, out int number)
		{
			if (line.Code != "FETCH")
			{
				number = 0;
				return null;
			}

			// N FETCH (Response)
			ResponseList parameters = ResponseList.Parse(line.Parameters, response, encoding);
			if (parameters.Count != 2)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}

			number = ImapHelpers.ParseInt(parameters.GetText(0), -1);
			if (number < 1)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}

			parameters = parameters.GetRaw(1) as ResponseList;
			if (parameters == null)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}

			return parameters;
		}

		/// <summary>
		/// Extracts a part of the message and stores it within IMAP message information instance.
		/// </summary>
		/// <param name="output">IMAP message that has requested content.</param>
		/// <param name="part">MIME part identification.</param>
		/// <param name="response">Server response to the content request.</param>
		/// <param name="encoding">Encoding used to parse server's response.</param>
		private static void ExtractPartBody(ImapMessageInfo output, ImapMessagePart part, ImapResponse response, Encoding encoding)
		{
			string name = "BODY[" + part.SectionId + "]";
			foreach (ImapResponseLine line in response.GetLines())
			{
				int number;
				ResponseList parameters = ParseFetchLine(line, response, encoding, out number);
				if (parameters != null)
				{
					for (int i = 0; i < parameters.Count - 1; i += 2)
					{
						string key = parameters.GetText(i);
						if (key != null && string.Compare(key, name, true, CultureInfo.InvariantCulture) == 0)
						{
							object value = parameters.GetRaw(i + 1);
							Stream content = part.CreateContentStream(value);
							if (content != null)
							{
								output.SetField("BODY." + part.Subtype.ToUpper(CultureInfo.InvariantCulture), content, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Parses a server response to FETCH command and stores the values in a message collection.
		/// </summary>
		/// <param name="messages">The collection to fill.</param>
		/// <param name="response">Server response to process.</param>
		/// <param name="control">Message property identifier flag combination.</param>
		/// <param name="validityId">Folder validity ID.</param>
		/// <param name="encoding">Encoding used to parse server's response.</param>
		/// <param name="offset">Partial fetch offset, or a negative value.</param>
		private static void ParseFetchResponse(ImapMessageCollection messages, ImapResponse response, int control, uint validityId, Encoding encoding, long offset)
		{
			foreach (ImapResponseLine line in response.GetLines())
			{
				int number;
				ResponseList parameters = ParseFetchLine(line, response, encoding, out number);
				if (parameters == null)
				{
					continue;
				}

				messages.__UpdateMessageInfo(number, null, null, control);
				for (int i = 0; i < parameters.Count - 1; i += 2)
				{
					string key = parameters.GetText(i);
					if (key == null)
					{
						continue;
					}

					key = key.ToUpper(CultureInfo.InvariantCulture);
					if (offset >= 0)
					{
						if (key.StartsWith("BODY[") || key.StartsWith("BODY.PEEK[]<") || key.StartsWith("RFC822"))
						{
							if (key.EndsWith("<" + offset + ">"))
							{
								key = "BODY[]";
							}
						}
					}

					object value = parameters.GetRaw(i + 1);
					bool store;
					switch (key)
					{
						case "UID":
							uint uid = ImapHelpers.ParseUInt(ResponseList.ToText(value, System.Text.Encoding.ASCII), 0);
							if (uid == 0)
							{
								throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
							}
							value = ImapMessageSet.ComposeUniqueId(validityId, uid);
							store = true;
							break;
						case "RFC822.SIZE":
							store = (control & 4) == 4;
							break;
						case "FLAGS":
							store = (control & 8) == 8;
							break;
						case "INTERNALDATE":
							store = (control & 16) == 16;
							break;
						case "BODY[HEADER]":
						case "BODY.PEEK[HEADER]":
						case "RFC822.HEADER":
							store = (control & 799) == 799 || control == HeaderOnlyFlag;
							break;
						case "ENVELOPE":
							store = (control & 287) == 287;
							break;
						case "BODY":
							store = (control & 1024) == 1024 || (control & 2048) == 2048;
							break;
						case "BODY[]":
						case "BODY.PEEK[]":
						case "RFC822":
							store = control == FullMessageFlag;
							break;
						default:
							store = false;
							break;
					}

					if (store)
					{
						messages.__UpdateMessageInfo(number, key, value, control);
					}
				}
			}
		}

		/// <summary>
		/// Downloads a part of a message into a stream, optionally in chunks.
		/// </summary>
		/// <param name="set">Message set of interest.</param>
		/// <param name="section">Section of MIME message being requested.</param>
		/// <param name="partial">Value indicating whether the part is downloaded in chunks.</param>
		/// <param name="output">The stream to write the decoded content to.</param>
		/// <returns><b>true</b> if the content was received; otherwise <b>false</b>.</returns>
		private bool FetchPartToStream(ImapMessageSet set, string section, bool partial, Stream output)
		{
			ImapMessagePart part = ImapMessagePart.FromSectionId(section);
			output = part.ContentTransferEncoding.CreateDecodingStream(output);
			this.LockOperation();
			try
			{
				this.EnsureAuthenticated();
				if (currentFolder == null)
				{
					throw new InvalidOperationException("No folder is selected.");
				}

				int offset = 0;
				int chunkSize = 65536;
				while (true)
				{
					StringBuilder request = new StringBuilder();
					request.Append("BODY");
					request.Append(".PEEK");
					request.Append("[");
					request.Append(part.SectionId);
					request.Append("]");
					if (partial)
					{
						request.Append("<");
						request.Append(offset.ToString(CultureInfo.InvariantCulture));
						request.Append(".");
						request.Append(chunkSize.ToString(CultureInfo.InvariantCulture));
						request.Append(">");
					}

					uint validityId = (uint)currentFolder.ValidityId;
					StringBuilder dataItems = set.BuildString(validityId);
					string action;
					if (set.Kind == CommandPriority.High)
					{
						action = "UID FETCH";
					}
					else
					{
						action = "FETCH";
					}
					ImapResponse response = this.ExecuteCommand(action, new object[] { dataItems, request });

					string name = "BODY[" + part.SectionId + "]";
					if (partial)
					{
						name = name + "<" + offset.ToString(CultureInfo.InvariantCulture) + ">";
					}
					bool headerFields = name.ToUpper(CultureInfo.InvariantCulture).IndexOf("[HEADER.FIELDS") >= 0;

					object value = null;
					bool found = false;
					foreach (ImapResponseLine line in response.GetLines())
					{
						int number;
						ResponseList parameters = ParseFetchLine(line, response, this.Encoding, out number);
						if (parameters == null)
						{
							continue;
						}

						for (int i = 0; i < parameters.Count - 1; i += 2)
						{
							string key = parameters.GetText(i);
							if (key == null)
							{
								continue;
							}

							if (headerFields && name.StartsWith(key))
							{
								i++;
								name = null;
								for (; i < parameters.Count - 1; i++)
								{
									key = parameters.GetText(i);
									if (key == "]")
									{
										name = key;
										break;
									}
								}
								if (name == null)
								{
									break;
								}
							}

							if (string.Compare(key, name, true, CultureInfo.InvariantCulture) == 0)
							{
								value = parameters.GetRaw(i + 1);
								found = true;
								break;
							}
						}

						if (found)
						{
							break;
						}
					}

					if (!found)
					{
						return false;
					}

					byte[] data = value as byte[];
					if (data == null)
					{
						if (value as string != string.Empty)
						{
							return false;
						}
						data = new byte[0];
					}

					output.Write(data, 0, data.Length);
					if (!partial || data.Length <= 0)
					{
						output.Close();
						return true;
					}
					offset += Math.Min(chunkSize, data.Length);
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				throw;
			}
			finally
			{
				this.UnlockOperation();
			}
		}

		/// <summary>
		/// Uploads message data to a folder.
		/// </summary>
		/// <param name="folder">The target folder.</param>
		/// <param name="input">The message data.</param>
		/// <param name="flags">Flags to assign to the message.</param>
		/// <param name="arrived">Date to assign to the message.</param>
		/// <param name="keywords">Keywords to assign to the message.</param>
		/// <returns>The unique ID of the new message, or <b>null</b> if the server does not report it.</returns>
		private string AppendMessageData(string folder, Stream input, ImapMessageFlags flags, MailDateTime arrived, string[] keywords)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}
			if (folder.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "folder");
			}
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			ImapHelpers.ValidateKeywords(keywords);
			string date = ImapHelpers.FormatMailDate(arrived);
			StringBuilder flagList = ImapHelpers.FormatFlagsWithKeywords(flags, keywords);

			string action = "APPEND";
			ImapResponse response = this.ExecuteCommand(action, new object[] { ImapHelpers.EncodeMailboxName(folder), flagList, date, input });
			if ((serverExtensions & enabledExtensions & ImapExtensions.UniqueIdPlus) == 0)
			{
				return null;
			}

			uint validityId, uid;
			ImapResponseLine line = response.FindLine("OK", "APPENDUID");
			if (line != null && line.Parameters != null)
			{
				ResponseList parameters = ResponseList.Parse(line.Parameters, response, this.Encoding);
				if (parameters.Count < 2)
				{
					throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
				}
				validityId = ImapHelpers.ParseUInt(parameters.GetText(0), uint.MaxValue);
				uid = ImapHelpers.ParseUInt(parameters.GetText(1), uint.MaxValue);
				if (validityId == uint.MaxValue || uid == uint.MaxValue)
				{
					throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
				}
			}
			else
			{
				throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", new object[] { "APPENDUID" }), ImapExceptionStatus.ServerProtocolViolation);
			}

			return ImapMessageSet.ComposeUniqueId(validityId, uid);
		}

		/// <summary>
		/// Uploads a MIME message to a folder.
		/// </summary>
		/// <param name="folder">The target folder.</param>
		/// <param name="message">The message to upload.</param>
		/// <param name="flags">Flags to assign to the message.</param>
		/// <param name="keywords">Keywords to assign to the message.</param>
		/// <returns>The unique ID of the new message, or <b>null</b> if the server does not report it.</returns>
		private string AppendMimeMessage(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			if (message.Date == null)
			{
				message.Date = new MailDateTime(DateTime.Now);
			}
			if (message.MessageId == null)
			{
				message.MessageId = new MessageId();
			}

			MessageBufferStream buffer = new MessageBufferStream();
			message.Save(buffer);
			return this.AppendMessageData(folder, buffer, flags, message.Date, keywords);
		}

		/// <summary>
		/// Authenticates the user using the specified method.
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <param name="password">The password or token.</param>
		/// <param name="method">The authentication method.</param>
		/// <param name="credentials">Credentials for NTLM and GSSAPI methods.</param>
		private void Authenticate(string userName, string password, ImapAuthentication method, GssApiProvider credentials)
		{
			ImapResponse response;
			switch (method)
			{
				case ImapAuthentication.Plain:
					response = this.AuthenticatePlain(userName, password);
					break;
				case ImapAuthentication.DigestMD5:
					response = this.AuthenticateDigestMd5(userName, password);
					break;
				case ImapAuthentication.CramMD5:
					response = this.AuthenticateCramMd5(userName, password);
					break;
				case ImapAuthentication.Login:
					response = this.AuthenticateLoginSasl(userName, password);
					break;
				case ImapAuthentication.ClearText:
					response = this.LoginWithPassword(userName, password);
					break;
				case ImapAuthentication.External:
					response = this.AuthenticateExternal(userName);
					break;
				case ImapAuthentication.Ntlm:
				case ImapAuthentication.GssApi:
					response = this.AuthenticateWithSspi(method, userName, password, credentials);
					break;
				case ImapAuthentication.OAuth20:
					response = this.AuthenticateOAuth2(password);
					break;
				default:
					throw new ArgumentException("Unknown authentication method.", "method");
			}

			UserName = userName;
			ImapResponseLine line = response.FindLine("CAPABILITY", null);
			if (line == null)
			{
				line = response.FindLine("OK", "CAPABILITY");
			}
			if (line != null)
			{
				this.ReadCapabilities(line.Parameters);
			}
			isAuthenticated = true;

			if ((serverExtensions & enabledExtensions & ImapExtensions.Compression) != 0)
			{
				string action = "COMPRESS";
				string request = this.BuildCommand(action, new object[] { "DEFLATE" });
				ImapResponse compressResponse = this.ReadResponse(action, ExpungeMode.Never, request, false);
				this.HandleResponse(action, compressResponse, false);
				if (compressResponse.Code == 0)
				{
					this.LogMessage(LogLevel.Info, "Info", "Starting deflate compression.", new object[0]);
					this.connection.InitializeCompression();
				}
			}
		}

		/// <summary>
		/// Logs in using the LOGIN command.
		/// </summary>
		private ImapResponse LoginWithPassword(string userName, string password)
		{
			string action = "LOGIN";
			string request = this.WriteCommand(action, "LOGIN " + userName + " " + "".PadRight(password.Length, '*'), new object[] { userName, password });
			ImapResponse response = this.ReadResponse(action, ExpungeMode.Never, request, false);
			this.ProcessResponse(action, response);
			return response;
		}

		/// <summary>
		/// Authenticates using the EXTERNAL mechanism.
		/// </summary>
		private ImapResponse AuthenticateExternal(string userName)
		{
			string action = "AUTHENTICATE";
			if (userName == null)
			{
				return this.ExecuteCommand(action, new object[] { "EXTERNAL", "" });
			}
			return this.ExecuteCommand(action, new object[] { "EXTERNAL", userName });
		}

		/// <summary>
		/// Authenticates using the XOAUTH2 mechanism.
		/// </summary>
		private ImapResponse AuthenticateOAuth2(string token)
		{
			string action = "AUTHENTICATE";
			object argument = token;
			if (connectionPhase == ConnectionPhase.Logout)
			{
				argument = new StringBuilder(token);
			}

			string maskedToken = token == null ? "" : "".PadRight(token.Length, '*');
			string request = this.WriteCommand(action, "AUTHENTICATE XOAUTH2 " + maskedToken, new object[] { "XOAUTH2", argument });
			ImapResponse response = this.ReadResponse(action, ExpungeMode.Manual, request, false);
			this.ProcessResponse(action, response);
			if (response.Data != 0)
			{
				string message;
				string error = SocketFactoryHelper.ParseOAuthError(response.Description, out message);
				if (error == null)
				{
					throw new ImapException(message, ImapExceptionStatus.OperationFailure);
				}
				ImapException exception = new ImapException(message, ImapExceptionStatus.ProtocolError);
				exception.Data["OAuth"] = error;
				throw exception;
			}
			return response;
		}

		/// <summary>
		/// Authenticates using the PLAIN mechanism.
		/// </summary>
		private ImapResponse AuthenticatePlain(string userName, string password)
		{
			string action = "AUTHENTICATE";
			string request = this.BuildCommand(action, new object[] { "PLAIN" });
			ImapResponse response = this.ReadResponse(action, ExpungeMode.Always, request, false);
			this.ProcessResponse(action, response);

			if (userName.IndexOf('\0') < 0)
			{
				bool converted = false;
				if (connectionPhase == ConnectionPhase.Login)
				{
					int first = userName.IndexOfAny(new char[] { '/', '@' });
					int last = userName.LastIndexOf('/');
					if (first >= 0 && first < last)
					{
						userName = userName.Substring(last + 1) + '\0' + userName.Substring(0, last);
						converted = true;
					}
				}
				if (!converted)
				{
					userName = "\0" + userName;
				}
			}

			byte[] data = System.Text.Encoding.UTF8.GetBytes(userName + "\0" + password);
			string encoded = Convert.ToBase64String(data, 0, data.Length);
			this.SendCommandLine(encoded, "".PadRight(encoded.Length, '*'));
			response = this.ReadResponse(action, ExpungeMode.Never, request, false);
			this.ProcessResponse(action, response);
			return response;
		}

		/// <summary>
		/// Authenticates using the DIGEST-MD5 mechanism.
		/// </summary>
		private ImapResponse AuthenticateDigestMd5(string userName, string password)
		{
			try
			{
				string action = "AUTHENTICATE";
				string request = this.BuildCommand(action, new object[] { "DIGEST-MD5" });
				ImapResponse response = this.ReadResponse(action, ExpungeMode.Always, request, false);
				this.ProcessResponse(action, response);

				DigestMd5Client digest = new DigestMd5Client(response.Description, "imap");
				string reply = digest.CreateResponse(userName, password);
				this.SendLine(reply);
				response = this.ReadResponse(action, ExpungeMode.Always, request, false);
				this.ProcessResponse(action, response);
				if (!digest.VerifyServerResponse(response.Description))
				{
					throw new ImapException("Bad DIGEST-MD5 response was received from the server.", ImapExceptionStatus.OperationFailure);
				}

				this.SendLine("");
				response = this.ReadResponse(action, ExpungeMode.Never, request, false);
				this.ProcessResponse(action, response);
				return response;
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new ImapException(ex.Message, ex, ImapExceptionStatus.OperationFailure);
			}
		}

		/// <summary>
		/// Authenticates using the CRAM-MD5 mechanism.
		/// </summary>
		private ImapResponse AuthenticateCramMd5(string userName, string password)
		{
			if (CryptoHelper.UseFipsAlgorithmsOnly)
			{
				throw new ImapException("CramMD5 not supported in FIPS-compliant mode.", ImapExceptionStatus.OperationFailure);
			}

			string action = "AUTHENTICATE";
			string request = this.BuildCommand(action, new object[] { "CRAM-MD5" });
			ImapResponse response = this.ReadResponse(action, ExpungeMode.Always, request, false);
			this.ProcessResponse(action, response);

			byte[] challengeData = Convert.FromBase64String(response.Description);
			string challenge = Encoding.GetString(challengeData, 0, challengeData.Length);
			HmacMd5 hmac = new HmacMd5(Encoding.GetBytes(password));
			byte[] hash = hmac.ComputeHash(Encoding.GetBytes(challenge));
			string digest = BitConverter.ToString(hash).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
			byte[] replyData = Encoding.GetBytes(userName + " " + digest);
			string reply = Convert.ToBase64String(replyData, 0, replyData.Length);
			this.SendLine(reply);

			response = this.ReadResponse(action, ExpungeMode.Never, request, false);
			this.ProcessResponse(action, response);
			return response;
		}

		/// <summary>
		/// Authenticates using the LOGIN SASL mechanism.
		/// </summary>
		private ImapResponse AuthenticateLoginSasl(string userName, string password)
		{
			string action = "AUTHENTICATE";
			string request = this.BuildCommand(action, new object[] { "LOGIN" });
			ImapResponse response = this.ReadResponse(action, ExpungeMode.Always, request, false);
			this.ProcessResponse(action, response);

			byte[] userData = Encoding.GetBytes(userName);
			userName = Convert.ToBase64String(userData, 0, userData.Length);
			this.SendLine(userName);
			response = this.ReadResponse(action, ExpungeMode.Always, request, false);
			this.ProcessResponse(action, response);

			byte[] passwordData = Encoding.GetBytes(password);
			password = Convert.ToBase64String(passwordData, 0, passwordData.Length);
			this.SendCommandLine(password, "".PadRight(password.Length, '*'));
			response = this.ReadResponse(action, ExpungeMode.Never, request, false);
			this.ProcessResponse(action, response);
			return response;
		}
	}
	#endregion
}
