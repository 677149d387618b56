/*
 * Runs the IMAP commands for one Imap session: listing a folder, fetching message attributes or
 * bodies, fetching the text parts of MIME messages, downloading one part in chunks, appending
 * messages, and logging in with a chosen SASL mechanism. Fetch requests are built as attribute
 * lists and sent through PerformCommand or LowPerformCommand. GetFetchResponse turns each untagged
 * FETCH line into a reader of alternating names and values, and ParseFetch, ParseMIMEFetch and
 * StoreMessage walk that reader two items at a time. Session state shared across these methods
 * includes the ___ddO7 text encoding, the selected folder ___ddQ5D and the ___ddA9C flag that
 * Authenticate sets and SmartLogin checks. Authenticate dispatches to one Login method per
 * mechanism, then refreshes capabilities and may switch on DEFLATE compression.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using AlsaVia.Security.Authentication;
using AlsaVia.Cryptography;
using AlsaVia.Net.Sockets;
using AlsaVia.Net.Encodings;
using AlsaVia.Net.Compression;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net
{
	/// <summary>
	/// Represents IMAP session.
	/// </summary>
	public partial class Imap : ClientConnector
	{
		#region Methods

		/// <summary>
		/// Sends LIST with an empty reference and the encoded name, and builds an ImapFolder from
		/// the LIST line that FindResponseLine returns. Returns null when there is no such line or
		/// the line has no parameters; delimiterOnly is passed unchanged as the first
		/// PerformCommand argument.
		/// </summary>
		private ImapFolder RetrieveFolder(string name, bool delimiterOnly)
		{
			ImapResponse response = PerformCommand(delimiterOnly, "LIST", "", ImapUtility.Encode(name));
			var part = response.FindResponseLine("LIST", null);
			if (part == null || part.Parameters == null)
				return null;

			var reader = ImapParameterReader.Create(part.Parameters, response, ___ddO7);
			var folder = ImapFolder.Create(reader, "LIST");
			return folder;
		}

		#region FETCH

		/// <summary>
		/// Builds the FETCH attribute list in one of three shapes and returns the checked response.
		/// ___ddJ5D asks only for headers, ___ddH5D asks for the whole body (optionally a partial
		/// range), and any other value is treated as a bitmask of ImapMessageAttributes.
		/// </summary>
		private ImapResponse PerformMessageSet(ImapMessageSet set, int wildcardAttributes,
			uint validity, bool ignoreErrors, string sectionString)
		{
			StringBuilder attributes;

			if (wildcardAttributes == ___ddJ5D)
			{
				// In UID mode the UID item is requested so that each reply carries the UID that
				// ParseFetch uses to build unique ids.
				if (set.MailboxAccess == Access.UID)
					attributes = new StringBuilder("(UID BODY.PEEK[HEADER])");
				else 
					attributes = new StringBuilder("(BODY.PEEK[HEADER])");
			}
			else if (wildcardAttributes == ___ddH5D)
			{
				attributes = new StringBuilder();
				attributes.Append('(');
				if (set.MailboxAccess == Access.UID)
					attributes.Append("UID ");
				attributes.Append("BODY");
				// Under the IMAP standard, fetching BODY[] without .PEEK makes the server set the
				// \Seen flag on the message.
				if (Settings.UsePeekForGetMessage)
					attributes.Append(".PEEK");
				attributes.Append("[]");
				// sectionString becomes a partial-fetch range: UID access, peek enabled and
				// "0.1024" give "(UID BODY.PEEK[]<0.1024>)".
				if (sectionString != null)
				{
					attributes.Append('<');
					attributes.Append(sectionString);
					attributes.Append('>');
				}
				attributes.Append(')');
			}
			else
			{
				attributes = new StringBuilder();
				attributes.Append('(');
				// Each item is appended with a trailing space, and the last character is
				// overwritten with ')' afterwards. For example, Size|Flags gives "(RFC822.SIZE
				// FLAGS " and then "(RFC822.SIZE FLAGS)".
				if ((wildcardAttributes & (int)ImapMessageAttributes.UID) == (int)ImapMessageAttributes.UID ||
					set.MailboxAccess == Access.UID)
					attributes.Append("UID ");
				if ((wildcardAttributes & (int)ImapMessageAttributes.Size) == (int)ImapMessageAttributes.Size)
					attributes.Append("RFC822.SIZE ");
				if ((wildcardAttributes & (int)ImapMessageAttributes.Flags) == (int)ImapMessageAttributes.Flags)
					attributes.Append("FLAGS ");
				if ((wildcardAttributes & (int)ImapMessageAttributes.InternalDate) == (int)ImapMessageAttributes.InternalDate)
					attributes.Append("INTERNALDATE ");
				// HeaderFull takes precedence, so ENVELOPE is requested only when HeaderFull is
				// not set.
				if ((wildcardAttributes & (int)ImapMessageAttributes.HeaderFull) == (int)ImapMessageAttributes.HeaderFull)
					attributes.Append("BODY.PEEK[HEADER] ");
				else if ((wildcardAttributes & (int)ImapMessageAttributes.Envelope) == (int)ImapMessageAttributes.Envelope)
					attributes.Append("ENVELOPE ");
				// Both BodyStructure and BodyStructureExtended map to the bare BODY item; the two
				// flags are told apart later only by ParseFetch's filtering.
				if ((wildcardAttributes & (int)ImapMessageAttributes.BodyStructure) == (int)ImapMessageAttributes.BodyStructure ||
					(wildcardAttributes & (int)ImapMessageAttributes.BodyStructureExtended) == (int)ImapMessageAttributes.BodyStructureExtended)
					attributes.Append("BODY ");
				// With no bit set only "(" exists. RFC822.SIZE is added so the list is not empty
				// and its trailing space can become the closing parenthesis.
				if (attributes.Length == 1)
					attributes.Append("RFC822.SIZE ");
				attributes[attributes.Length - 1] = ')';
			}

			StringBuilder sequence = set.GetImapSequence(validity);
			string cmd;
			if (set.MailboxAccess == Access.UID)
				cmd = "UID FETCH";
			else
				cmd = "FETCH";
			string args = PackCommand(cmd, sequence, attributes);
			ImapResponse response = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized, args, false);
			// Only a NO whose description exactly matches this text (case-sensitive) is passed to
			// CheckResponseCode as non-fatal, and only when ignoreErrors is set; any other failure
			// keeps fatalFailure true.
			bool fatalFailure = true;
			if (ignoreErrors && response.Code == ImapResponseCode.No &&
				response.Description == "Some messages in the mailbox had previously been expunged and could not be returned.")
			{
				fatalFailure = false;
			}
			CheckResponseCode(cmd, response, fatalFailure);
			return response;
		}


		/// <summary>
		/// Fetches the set and parses the reply into the collection. It then asks the collection
		/// for messages still lacking the requested attributes and re-fetches just those once, so
		/// there are at most two FETCH round trips. If messages are still incomplete after the
		/// retry, it throws a ParsingError unless ignoreErrors is set.
		/// </summary>
		private void DoFetch(ImapMessageCollection collection, ImapMessageSet workingset, int wildcardAttributes,
			uint validity, bool ignoreErrors, string sectionString, long wildcardBodyIndex)
		{
			ImapResponse response = PerformMessageSet(workingset, wildcardAttributes,
				validity, ignoreErrors, sectionString);
			ParseFetch(collection, response, wildcardAttributes, validity, ___ddO7, wildcardBodyIndex);
			workingset = collection.FindIncompleteMessage(wildcardAttributes);
			if (workingset != null)
			{
				response = PerformMessageSet(workingset, wildcardAttributes, validity,
					ignoreErrors, sectionString);
				ParseFetch(collection, response, wildcardAttributes, validity, ___ddO7, wildcardBodyIndex);
			}
			workingset = collection.FindIncompleteMessage(wildcardAttributes);
			if (workingset != null)
			{
				if (!ignoreErrors)
					throw new ImapException("One or more messages missing.", ImapExceptionStatus.ParsingError);
			}
		}
		#endregion

		#region MIME
		/// <summary>
		/// Runs only when the BodyStructure bit is set and the body structure has already been
		/// parsed into each message's parts. For each message it fetches the first text/plain part
		/// and the first text/html part by section number, using one sequence-number FETCH per
		/// part.
		/// </summary>
		private void GetMessageParts(ImapMessageCollection collection, int wildcardAttributes)
		{
			if ((wildcardAttributes & (int)ImapMessageAttributes.BodyStructure) !=
				(int)ImapMessageAttributes.BodyStructure)
				return;
			StringBuilder sec = new StringBuilder();
			for (int msgindex = 0; msgindex < collection.Count; msgindex++)
			{
				ImapMessageInfo info = collection[msgindex];
				int msgno = info.SequenceNumber;
				string partno_plain = null;
				string partno_html = null;
				bool partni = false;
				// Only parts of kind Text with subtype exactly "plain" or "html" (case-sensitive)
				// are fetched. A continue inside the switch moves on to the next part of the
				// foreach.
				foreach (ImapMessagePart part in info.GetParts())
				{
					if (part.Kind != MimeKind.Text)
						continue;
					switch (part.SubType)
					{
						case "plain":
							if (partno_plain != null)
								continue;
							partno_plain = part.SectionString;
							break;
						case "html":
							if (partno_html != null)
								continue;
							partno_html = part.SectionString;
							break;
						default:
							continue;
					}

					// The builder is reused for each part. Section "1.2" with peek enabled gives
					// "(BODY.PEEK[1.2])".
					sec.Length = 0;
					sec.Append("(BODY");
					if (Settings.UsePeekForGetMessage)
						sec.Append(".PEEK");
					sec.Append("[");
					sec.Append(part.SectionString);
					sec.Append("])");
					ImapResponse response = PerformCommand(false, "FETCH", msgno, sec);
					switch (response.Code)
					{
						// A NO with this exact description marks the message as unavailable rather
						// than failing the call. Any other NO, and every BAD, throws with the
						// server response.
						case ImapResponseCode.No:
							if (response.Description != "Some messages could not be FETCHed (Failure)")
								throw new ImapException(response);
							partni = true;
							break;
						case ImapResponseCode.Bad:
							throw new ImapException(response);
					}
					// After one part fails, the remaining parts of that message are skipped.
					if (partni)
						break;
					ParseMIMEFetch(info, part, response, ___ddO7);
				}
				if (partni)
				{
					// Decrementing the index after RemoveAt makes the loop revisit the slot that
					// the next message has shifted into.
					collection.RemoveAt(msgindex);
					msgindex--;
				}
			}
		}
		#endregion

		#region фигня
		/// <summary>
		/// Non-FETCH lines give null with msgno 0, so callers can skip them. A FETCH line must have
		/// exactly two parameters, a message number of at least 1 and a parenthesized list, or a
		/// ParsingError is thrown. For parameters such as 12 followed by (FLAGS (\Seen) UID 40),
		/// msgno is 12 and the returned reader holds four items.
		/// </summary>
		private static ImapParameterReader GetFetchResponse(ImapResponseLine responseline,
			ImapResponse completeresponse, Encoding encoding, out int msgno)
		{
			if (responseline.Code != "FETCH")
			{
				msgno = 0;
				return null;
			}
			ImapParameterReader reader = ImapParameterReader.Create(responseline.Parameters,
				completeresponse, encoding);
			if (reader.Count != 2)
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			// A default of -1 makes a non-numeric value fail the same check as 0 or a negative
			// number.
			msgno = ImapUtility.ToInt(reader.GetString(0), -1);
			if (msgno < 1)
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			reader = reader.GetReader(1) as ImapParameterReader;
			if (reader == null)
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			return reader;
		}

		/// <summary>
		/// Searches every FETCH line for an item named BODY[section], compared case-insensitively,
		/// whatever its message number. It turns the matching value into a stream through the part
		/// and stores it under "BODY." plus the upper-cased subtype, such as BODY.PLAIN or
		/// BODY.HTML. A null stream is not stored.
		/// </summary>
		private static void ParseMIMEFetch(ImapMessageInfo info, ImapMessagePart part,
			ImapResponse completeresponse, Encoding encoding)
		{
			string substituteKey = "BODY[" + part.SectionString + "]";
			foreach (ImapResponseLine responseline in completeresponse.GetResponseLines())
			{
				int msgno;
				ImapParameterReader reader = GetFetchResponse(responseline, completeresponse,
					encoding, out msgno);
				if (reader == null)
					continue;
			// Look for *DATA.
				for (int i = 0; i < reader.Count - 1; i += 2)
				{
					string atom = reader.GetString(i);
					if (atom == null)
						continue;
					if (string.Compare(atom, substituteKey, true, CultureInfo.InvariantCulture) != 0)
						continue;
					object value = reader.GetReader(i + 1);
					Stream factory = part.CreateValueStream(value);
					if (factory != null)
					{
						info.AddResult("BODY." + part.SubType.ToUpper(CultureInfo.InvariantCulture), factory, false);
					}
				}
			}
		}
		
		/// <summary>
		/// For each FETCH line, registers the message number with the collection first, so a
		/// message appears even when no item is kept. It then upper-cases each item name and keeps
		/// only items the wildcardAttributes mode requested. UID is the exception and is always
		/// stored, converted into a unique id built from validity and the UID.
		/// </summary>
		private static void ParseFetch(ImapMessageCollection collection, ImapResponse completeresponse,
			int wildcardAttributes, uint validity, Encoding encoding, long wildcardBodyIndex)
		{
			foreach (ImapResponseLine responseline in completeresponse.GetResponseLines())
			{
				int msgno;
				ImapParameterReader reader = GetFetchResponse(responseline, completeresponse,
					encoding, out msgno);
				if (reader == null)
					continue;
				collection.AddResult(msgno, null, null, wildcardAttributes);
				// Look for *DATA.
				for (int i = 0; i < reader.Count - 1; i += 2)
				{
					string atom = reader.GetString(i);
					if (atom == null)
						continue;
					atom = atom.ToUpper(CultureInfo.InvariantCulture);
					// When wildcardBodyIndex is 0 or more, a body item ending in that origin is
					// filed as the whole body. For example, with index 0 the name "BODY[]<0>"
					// becomes "BODY[]".
					if (wildcardBodyIndex >= 0)
					{
						if (atom.StartsWith("BODY[") || atom.StartsWith("BODY.PEEK[]<") || atom.StartsWith("RFC822"))
						{
							if (atom.EndsWith("<" + wildcardBodyIndex + ">"))
								atom = "BODY[]";
						}
					}
					object value = reader.GetReader(i + 1);
					uint msguid;
					switch (atom)
					{
						case "UID":
							// A UID that is missing, non-numeric or zero is a ParsingError,
							// because zero is ToUInt's fallback.
							msguid = ImapUtility.ToUInt(ImapParameterReader.ConvertToString(value, EncodingTools.Default), 0);
							if (msguid == 0)
								throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
							value = ImapMessageSet.CreateUniqueId(validity, msguid);
							break;
						case "RFC822.SIZE":
							if ((wildcardAttributes & (int)ImapMessageAttributes.Size) != (int)ImapMessageAttributes.Size)
								continue;
							break;
						case "FLAGS":
							if ((wildcardAttributes & (int)ImapMessageAttributes.Flags) != (int)ImapMessageAttributes.Flags)
								continue;
							break;
						case "INTERNALDATE":
							if ((wildcardAttributes & (int)ImapMessageAttributes.InternalDate) !=
								(int)ImapMessageAttributes.InternalDate)
								continue;
							break;
						// Header items are kept when HeaderFull is requested or when the call is
						// in the header-only ___ddJ5D mode that PerformMessageSet uses.
						case "BODY[HEADER]":
						case "BODY.PEEK[HEADER]":
						case "RFC822.HEADER":
							if ((wildcardAttributes & (int)ImapMessageAttributes.HeaderFull) !=
								(int)ImapMessageAttributes.HeaderFull &&
								wildcardAttributes != ___ddJ5D)
								continue;
							break;
						case "ENVELOPE":
							if ((wildcardAttributes & (int)ImapMessageAttributes.Envelope) !=
								(int)ImapMessageAttributes.Envelope)
								continue;
							break;
						// The bare BODY item is the body structure, which is kept for either
						// structure flag.
						case "BODY":
							if ((wildcardAttributes & (int)ImapMessageAttributes.BodyStructure) !=
								(int)ImapMessageAttributes.BodyStructure &&
								(wildcardAttributes & (int)ImapMessageAttributes.BodyStructureExtended) !=
								(int)ImapMessageAttributes.BodyStructureExtended)
								continue;
							break;
						case "BODY[]":
						case "BODY.PEEK[]":
						case "RFC822":
							// The whole body is kept only when wildcardAttributes equals ___ddH5D
							// exactly, not when used as a bit.
							if (wildcardAttributes != ___ddH5D)
								continue;
							break;
						default:
							continue;
					}
					collection.AddResult(msgno, atom, value, wildcardAttributes);
				}
			}
		}
		#endregion

		#region Utils
		/// <summary>
		/// Wraps input in a decoding stream for the part's transfer encoding and writes the part
		/// named by path into it. Without postDummyMessage, the first matching item is written and
		/// the method returns true. With it, the part is requested in 65536-byte ranges until a
		/// zero-length chunk arrives, which closes input and returns true. It returns false when
		/// the value is neither bytes nor an empty string, or when no matching item is found.
		/// Errors pass through EnsureErrorHandling and are rethrown, and ResetTimeout always runs.
		/// </summary>
		private bool StoreMessage(ImapMessageSet messageSet, string path, bool postDummyMessage, Stream input)
		{
			ImapMessagePart disposition = ImapMessagePart.CreateFromPath(path);
			input = disposition.Encoding.CreateDecodingStream(input);
			EnsureConnection();
			try
			{
				EnterAuthenticatedState();
				// A selected folder is required, because its ValidityId supplies the validity used
				// to build the message sequence.
				if (___ddQ5D == null)
					throw new InvalidOperationException("No folder is selected.");
				int currOffset = 0;
				int streamSize = 65536;
				do
				{
					StringBuilder data = new StringBuilder();
					data.Append("BODY");
					data.Append(".PEEK");
					data.Append("[");
					data.Append(disposition.SectionString);
					data.Append("]");
					if (postDummyMessage)
					{
						data.Append("<");
						data.Append(currOffset.ToString(CultureInfo.InvariantCulture));
						data.Append(".");
						data.Append(streamSize.ToString(CultureInfo.InvariantCulture));
						data.Append(">");
					}
					uint validity = (uint)___ddQ5D.ValidityId;
					StringBuilder set = messageSet.GetImapSequence(validity);
					string cmd;
					if (messageSet.MailboxAccess == Access.UID)
						cmd = "UID FETCH";
					else
						cmd = "FETCH";
					ImapResponse response = PerformCommand(cmd, set, data);
					// An IMAP server answers a partial fetch with only the origin, as in
					// BODY[1]<0>, so the expected name includes the offset but not the length.
					string key = "BODY[" + disposition.SectionString + "]";
					if (postDummyMessage)
						key += "<" + currOffset.ToString(CultureInfo.InvariantCulture) + ">";
					string ukey = key.ToUpper(CultureInfo.InvariantCulture);
					bool headerfields = ukey.IndexOf("[HEADER.FIELDS") >= 0;
					bool nextChunk = false;
					foreach (ImapResponseLine responseline in response.GetResponseLines())
					{
						int msgno;
						ImapParameterReader reader = GetFetchResponse(responseline, response,
							___ddO7, out msgno);
						if (reader == null)
							continue;
						// Look for *DATA.
						for (int i = 0; i < reader.Count - 1; i += 2)
						{
							string atom = reader.GetString(i);
							if (atom == null)
								continue;
							// For HEADER.FIELDS sections the name is not compared whole. When the
							// key starts with the current item, the scan moves forward to an item
							// equal to "]" and matches on that; if none is found, this line is
							// abandoned.
							if (headerfields && key.StartsWith(atom))
							{
								i++;
								key = null;
								for (; i < reader.Count - 1; i++)
								{
									atom = reader.GetString(i);
									if (atom == "]")
									{
										key = atom;
										break;
									}
								}
								if (key == null)
									break;
							}
							if (string.Compare(atom, key, true, CultureInfo.InvariantCulture) != 0)
								continue;
							object value = reader.GetReader(i + 1);
							byte[] chunk = value as byte[];
							if (chunk == null)
							{
								// An empty string counts as a zero-length chunk, which ends the
								// download. Any other non-byte value returns false.
								if (value as string != string.Empty)
									return false;
								chunk = new byte[0];
							}
							input.Write(chunk, 0, chunk.Length);
							if (postDummyMessage && chunk.Length > 0)
							{
								// The offset grows by at most 65536 per round. After chunks of
								// 65536 and 1000 bytes, the next request is <66536.65536>, and an
								// empty reply then finishes.
								currOffset += Math.Min(streamSize, chunk.Length);
								nextChunk = true;
								break;
							}
							input.Close();
							return true;
						}
						if (nextChunk)
							break;
					}
					if (nextChunk)
						continue;
					// If no line held a matching item, the loop ends and the method returns false.
					break;
				}
				while (true);
				return false;
			}
			catch (Exception ex)
			{
				EnsureErrorHandling(ex);
				throw;
			}
			finally
			{
				ResetTimeout();
			}
		}

		/// <summary>
		/// Validates the arguments, formats the internal date and the flag list, and sends APPEND
		/// with the stream. It returns null unless UIDPLUS is enabled. In that case it reads the
		/// two numbers of the APPENDUID response code, UID validity and the new UID, and returns a
		/// unique id built from them.
		/// </summary>
		private string AppendMessage(string folder, Stream stream, ImapMessageFlags flags,
			MailDateTime internalDate, params string[] keywords)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			if (folder.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "folder");
			if (stream == null)
				throw new ArgumentNullException("input");
			ImapUtility.CheckKeywords(keywords);
			string date = ImapUtility.FormatDateTimeTag(internalDate);
			StringBuilder flgs = ImapUtility.CreateFlags(flags, keywords);
			ImapResponse response = PerformCommand("APPEND",
				ImapUtility.Encode(folder), flgs, date, stream);
			// ANDing the three values is nonzero only when the UidPlus bit is set in both ___ddD9C
			// and ___ddJ8C.
			if (((int)___ddD9C & (int)___ddJ8C & (int)ImapExtensions.UidPlus) == 0)
				return null;
			ImapResponseLine line = response.FindResponseLine("OK", "APPENDUID");
			if (line == null || line.Parameters == null)
				throw new ImapException(string.Format(CultureInfo.InvariantCulture,
					"Missing expected '{0}' response.", "APPENDUID"), ImapExceptionStatus.ServerProtocolViolation);
			ImapParameterReader reader = ImapParameterReader.Create(line.Parameters, response, ___ddO7);
			if (reader.Count < 2)
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			uint uidval = ImapUtility.ToUInt(reader.GetString(0), 0);
			uint uidmsg = ImapUtility.ToUInt(reader.GetString(1), 0);
			// Zero is ToUInt's fallback, so a zero here means a missing or non-numeric field.
			if (uidval == 0 || uidmsg == 0)
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			return ImapMessageSet.CreateUniqueId(uidval, uidmsg);
		}

		/// <summary>
		/// Fills in a missing Date (local now) and MessageId on the caller's message before saving
		/// it, so the stored copy has both headers. The stream is rewound before upload, and
		/// message.Date is also sent as the internal date.
		/// </summary>
		private string AppendMessage(string folder, MimeMessage message, ImapMessageFlags flags, params string[] keywords)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			if (message.Date == null)
				message.Date = new MailDateTime(DateTime.Now);
			if (message.MessageId == null)
				message.MessageId = new MessageId();
			MemoryStream stream = new MemoryStream();
			message.Save(stream);
			stream.Position = 0;
			return AppendMessage(folder, stream, flags, message.Date, keywords);
		}

		#endregion

		#region LOGIN
		/// <summary>
		/// Dispatches to one Login method per mechanism; an unrecognised value throws
		/// ArgumentException. On success it records UserName and re-reads capabilities, from an
		/// untagged CAPABILITY line or else from an OK [CAPABILITY ...] code. The Compress check
		/// below therefore sees the capabilities reported after login.
		/// </summary>
		private void Authenticate(string username, string password, ImapAuthentication method, GssApiProvider provider)
		{
			ImapResponse response;
			switch (method)
			{
				case ImapAuthentication.Plain:
					response = LoginPlain(username, password);
					break;
				case ImapAuthentication.Login:
					response = LoginLogin(username, password);
					break;
				case ImapAuthentication.DigestMD5:
					response = LoginDigestMD5(username, password);
					break;
				case ImapAuthentication.CramMD5:
					response = LoginCramMD5(username, password);
					break;
				case ImapAuthentication.Ntlm:
				case ImapAuthentication.GssApi:
					response = LoginSspi(method, username, password, provider);
					break;
				case ImapAuthentication.ClearText:
					response = LoginClearText(username, password);
					break;
				case ImapAuthentication.External:
					response = LoginExternal(username);
					break;
				case ImapAuthentication.OAuth20:
					response = LoginOAuth20(password);
					break;
				default:
					throw new ArgumentException("Unknown authentication method.", "method");
			}

			UserName = username;
			ImapResponseLine line = response.FindResponseLine("CAPABILITY", null);
			if (line == null)
				line = response.FindResponseLine("OK", "CAPABILITY");
			if (line != null)
				ParseCAPABILITY(line.Parameters);
			___ddA9C = true;
			// COMPRESS DEFLATE failing is not fatal to login, because CheckResponseCode gets
			// false. Compression on ___ddZOD starts only after an OK.
			if ((___ddD9C & ___ddJ8C & ImapExtensions.Compress) == ImapExtensions.Compress)
			{
				const string cmd = "COMPRESS";
				string args = PackCommand(cmd, "DEFLATE");
				ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized,
					args, false);
				CheckResponseCode(cmd, cresponse, false);
				if (cresponse.Code == ImapResponseCode.OK)
				{
					LogDebug(LogLevel.Info, "Info", "Starting deflate compression.");
					___ddZOD.StartCompression();
				}
			}
		}


		/// <summary>
		/// Sends LOGIN with the username and password. Alongside the real arguments it passes a
		/// copy in which the password is replaced by asterisks of the same length.
		/// </summary>
		private ImapResponse LoginClearText(string username, string password)
		{
			const string cmd = "LOGIN";
			string args = PackMaskedCommand(cmd, "LOGIN " + username + " " + "".PadRight(password.Length, '*'),
				username, password);
			ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized,
				args, false);
			CheckResponseCode(cmd, cresponse);
			return cresponse;
		}

		private ImapResponse LoginExternal(string clientId)
		{
			const string cmd = "AUTHENTICATE";
			// A null client id is sent as an empty argument.
			if (clientId == null)
				return PerformCommand(cmd, "EXTERNAL", "");
			return PerformCommand(cmd, "EXTERNAL", clientId);
		}

		private ImapResponse LoginOAuth20(string bearer)
		{
			const string cmd = "AUTHENTICATE";
			// The caller's password argument is sent unchanged as the XOAUTH2 token.
			return PerformCommand(cmd, "XOAUTH2", bearer);
		}

		/// <summary>
		/// Starts AUTHENTICATE PLAIN, waits for the continuation, then sends base64 of authzid NUL
		/// authcid NUL password. For "bob" and "pw" the encoded string is "\0bob\0pw", which leaves
		/// the authzid empty. A username that already contains a NUL is taken to carry its own
		/// authzid.
		/// </summary>
		private ImapResponse LoginPlain(string username, string password)
		{
			const string cmd = "AUTHENTICATE";
			string args = PackCommand(cmd, "PLAIN");
			ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
				args, false);
			CheckResponseCode(null, cresponse);
			if (username.IndexOf('\0') < 0)
				username = "\0" + username;
			byte[] bytes = ___ddO7.GetBytes(username + "\0" + password);
			string authstring = Convert.ToBase64String(bytes, 0, bytes.Length);
			// The second argument is an asterisk copy of the same length as the real string.
			ApplyCommand(authstring, "".PadRight(authstring.Length, '*'));
			cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized,
				args, false);
			CheckResponseCode(cmd, cresponse);
			return cresponse;
		}


		/// <summary>
		/// Passes the server challenge from the continuation to DigestMD5Utility with service
		/// "imap" and sends the computed response. UseRsp2 checks the server's second message, and
		/// an empty line then completes the exchange. CryptographicException is rethrown as an
		/// OperationFailure ImapException.
		/// </summary>
		private ImapResponse LoginDigestMD5(string username, string password)
		{
			try
			{
				const string cmd = "AUTHENTICATE";
				string args = PackCommand(cmd, "DIGEST-MD5");
				ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
					args, false);
				CheckResponseCode(null, cresponse);
				DigestMD5Utility digest = new DigestMD5Utility(cresponse.Description, "imap");
				string rsp1 = digest.UseLogin(username, password);
				ApplyCommand(rsp1);
				cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
					args, false);
				CheckResponseCode(null, cresponse);
				if (!digest.UseRsp2(cresponse.Description))
					throw new ImapException("Bad DIGEST-MD5 response was received from the server.",
						ImapExceptionStatus.OperationFailure);
				ApplyCommand("");
				cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized,
					args, false);
				CheckResponseCode(cmd, cresponse);
				return cresponse;
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new ImapException(ex.Message, ex, ImapExceptionStatus.OperationFailure);
			}
		}

		private ImapResponse LoginCramMD5(string username, string password)
		{
			// MD5 is not a FIPS-approved algorithm, so CRAM-MD5 is refused when the process runs
			// in FIPS mode.
			if (AppContext.RunningInFipsMode)
				throw new ImapException("CramMD5 not supported in FIPS-compliant mode.", ImapExceptionStatus.OperationFailure);

			const string cmd = "AUTHENTICATE";
			string args = PackCommand(cmd, "CRAM-MD5");
			ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
				args, false);
			CheckResponseCode(null, cresponse);
			// Decodes the base64 challenge and computes HMAC-MD5 over it, keyed with the password
			// bytes. The digest is written as lowercase hex without dashes, so BitConverter's
			// "AB-CD" becomes "abcd". The reply is base64 of the username, a space and that hex.
			byte[] decoded = Convert.FromBase64String(cresponse.Description);
			string challenge = ___ddO7.GetString(decoded, 0, decoded.Length);
			HmacMd5 hmac = new HmacMd5(___ddO7.GetBytes(password));
			byte[] hmacdata = hmac.ComputeHash(___ddO7.GetBytes(challenge));
			string hmactext = BitConverter.ToString(hmacdata).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
			byte[] tmp = ___ddO7.GetBytes(username + " " + hmactext);
			string answer = Convert.ToBase64String(tmp, 0, tmp.Length);
			ApplyCommand(answer);
			cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized,
				args, false);
			CheckResponseCode(cmd, cresponse);
			return cresponse;
		}


		/// <summary>
		/// AUTHENTICATE LOGIN takes two continuation rounds: the base64 username, then the base64
		/// password, which is sent together with an asterisk copy.
		/// </summary>
		private ImapResponse LoginLogin(string username, string password)
		{
			const string cmd = "AUTHENTICATE";
			string args = PackCommand(cmd, "LOGIN");
			ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
				args, false);
			CheckResponseCode(null, cresponse);

			byte[] tmp = ___ddO7.GetBytes(username);
			username = Convert.ToBase64String(tmp, 0, tmp.Length);
			ApplyCommand(username);
			cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
				args, false);
			CheckResponseCode(null, cresponse);
			tmp = ___ddO7.GetBytes(password);
			password = Convert.ToBase64String(tmp, 0, tmp.Length);
			ApplyCommand(password, "".PadRight(password.Length, '*'));
			cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized,
				args, false);
			CheckResponseCode(cmd, cresponse);
			return cresponse;
		}

		/// <summary>
		/// Requires ___WinSock2 on Sys to be non-null, otherwise it throws. NTLM uses the SSPI NTLM
		/// package with ServerName as target and no protection. GSSAPI uses the given provider, or
		/// a Negotiate provider built from the credentials; provider parameters 0 to 4 supply the
		/// mechanism, SPN, username, password and realm, and mutual authentication is requested.
		/// </summary>
		private ImapResponse LoginSspi(ImapAuthentication authId, string username, string password, GssApiProvider provider)
		{
			if (Sys.WinSock2 == null)
				throw new ImapException("SSPI authenticatication is not supported on non-Windows systems.",
					ImapExceptionStatus.OperationFailure);
			LogDebug(LogLevel.Info, "Info", "Attempting {0} authentication.", authId.ToString().ToUpper(CultureInfo.InvariantCulture));

			SspiAuthentication authInfo = null;
			string mechanismName;
			try
			{
				if (authId == ImapAuthentication.Ntlm)
				{
					authInfo = new SspiAuthentication("NTLM", SecurityCredentialsUse.Outbound,
						ServerName, SspiProtectionRequirements.None, username, password);
					mechanismName = "NTLM";
				}
				else
				{
					if (provider == null)
						provider = GssApiProvider.GetSspiProvider("Negotiate", null, username, password);
					string mechanism = provider.GetParameter(0) as string;
					string spn = provider.GetParameter(1) as string;
					username = provider.GetParameter(2) as string;
					password = provider.GetParameter(3) as string;
					string realm = provider.GetParameter(4) as string;
					// Without an SPN for a non-NTLM mechanism, the default is "imap/" plus
					// ServerName. The prefix "smtp/" is used instead when ___ddT5D contains the
					// marker text.
					if (spn == null && mechanism != "NTLM")
					{
						bool munged = (___ddT5D.IndexOf("Microsoft Exchange") >= 0);
						if (munged)
							spn = "smtp/" + ServerName;
						else
							spn = "imap/" + ServerName;
					}
					authInfo = new SspiAuthentication(mechanism, SecurityCredentialsUse.Outbound,
						spn, SspiProtectionRequirements.InputIsLookedAt | SspiProtectionRequirements.MutualAuthentication,
						username, password, realm);
					mechanismName = "GSSAPI";
				}
				string cmd = null;
				string args = null;
				byte[] serverData = null;
				bool completed = false;

				// Each round takes the next SSPI token, computed from the last server data.
				// AUTHENTICATE is sent only in the first round, because mechanismName is then
				// cleared. The token is sent base64-encoded, or as an empty line when SSPI gives
				// none. The loop ends when SSPI reports completion; otherwise the next
				// continuation is base64-decoded as server data.
				while (true)
				{
					byte[] clientData = authInfo.GetNextMessage(serverData, ref completed);
					if (mechanismName != null)
					{
						cmd = "AUTHENTICATE";
						args = PackCommand(cmd, mechanismName);
						ImapResponse cresponse = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
							args, false);
						CheckResponseCode(null, cresponse);
						mechanismName = null;
					}
					if (clientData != null)
						ApplyCommand(Convert.ToBase64String(clientData, 0, clientData.Length));
					else
						ApplyCommand("");
					if (completed)
						break;
					ImapResponse cresponse2 = LowPerformCommand(cmd, ImapTaggedRequestStatus.Continue,
							args, false);
					CheckResponseCode(cmd, cresponse2);
					serverData = Convert.FromBase64String(cresponse2.Description);
				}
				ImapResponse response = LowPerformCommand(cmd, ImapTaggedRequestStatus.Success,
					args, false);
				CheckResponseCode(cmd, response);
				// Unless the final code is Ignore, its description holds the server's wrapped
				// GSSAPI security-layer message. The reply is a wrapped 4-byte block whose first
				// byte, 0x01, selects no security layer in the GSSAPI SASL mechanism, with a zero
				// maximum buffer size.
				if (response.Code != ImapResponseCode.Ignore)
				{
					serverData = Convert.FromBase64String(response.Description);
					int safetyness = 0;
					serverData = authInfo.Unwrap(serverData, ref safetyness);
					byte[] tosend = new byte[4];
					tosend[0] = 0x01;
					safetyness = unchecked((int)0x80000001);
					tosend = authInfo.Wrap(tosend, safetyness, ref completed);
					ApplyCommand(Convert.ToBase64String(tosend, 0, tosend.Length));
					response = LowPerformCommand(cmd, ImapTaggedRequestStatus.Parameterized, args, false);
					CheckResponseCode(cmd, response);
				}
				return response;
			}
			finally
			{
				// The SSPI context is disposed on every exit, and the null check covers failures
				// that happen before it is created.
				authInfo?.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// Wraps an I/O failure as an ImapException with OperationFailure status.
		/// </summary>
		private ImapException SetupIOException(string message, Exception innerException)
		{
			return new ImapException(message, innerException, ImapExceptionStatus.OperationFailure);
		}

		#endregion

		#region Login behavior
		/// <summary>
		/// Login to server.
		/// </summary>
		/// <param name="method">Authentication <see cref="AlsaVia.Net.ImapAuthentication"/> method.</param>
		/// <exception cref="ImapException">Method was unable to complete successfully and
		/// <see cref="ImapException.Status"/> property contains more information on cause.</exception>
		public void Login(ImapAuthentication method)
		{
			SmartLogin(method);
		}

		/// <summary>
		/// Handles login without credentials. Auto picks GssApi, then Ntlm, then External from
		/// ___ddN5D, the list checked against server support below, and throws if none is present.
		/// An explicit method must be one of those three, since no username or password is
		/// available. The session must not already be authenticated, and the method must appear in
		/// ___ddN5D. Errors pass through EnsureErrorHandling and are rethrown.
		/// </summary>
		private void SmartLogin(ImapAuthentication method)
		{
			if (method == ImapAuthentication.Auto)
			{
				// Prefer one-message, integrated authentication over multiple messages & clear-text

				if (Array.IndexOf(___ddN5D, ImapAuthentication.GssApi, 0, ___ddN5D.Length) >= 0)
					method = ImapAuthentication.GssApi;
				else if (Array.IndexOf(___ddN5D, ImapAuthentication.Ntlm, 0, ___ddN5D.Length) >= 0)
					method = ImapAuthentication.Ntlm;
				else if (Array.IndexOf(___ddN5D, ImapAuthentication.External, 0, ___ddN5D.Length) >= 0)
					method = ImapAuthentication.External;
				else
					throw new ImapException("None of the supported authentication methods is " +
						"accepted by the server. Try using TLS/SSL connection.",
						ImapExceptionStatus.OperationFailure);
			}
			else if (method != ImapAuthentication.Ntlm && method != ImapAuthentication.External &&
				method != ImapAuthentication.GssApi)
				throw new ImapException(string.Format(
					"You have to specify username and password for '{0}' authentication method.", method),
						ImapExceptionStatus.OperationFailure);

			EnsureConnection();
			try
			{
				EnterNonAuthenticatedState();
				if (___ddA9C)
					throw new InvalidOperationException("Already authenticated.");
				if (Array.IndexOf(___ddN5D, method, 0, ___ddN5D.Length) < 0)
					throw new ImapException(string.Format(CultureInfo.InvariantCulture,
						"Authentication method '{0}' is not supported by the server. " +
						"Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", method),
						ImapExceptionStatus.OperationFailure);

				// With null credentials, EXTERNAL sends an empty identity and GSSAPI builds a
				// Negotiate provider with null username and password.
				Authenticate(null, null, method, null);
			}
			catch (Exception ex)
			{
				EnsureErrorHandling(ex);
				throw;
			}
			finally
			{
				ResetTimeout();
			}
		}


		/// <summary>
		/// Login to server.
		/// </summary>
		/// <param name="provider">Session security provider.</param>
		/// <exception cref="ImapException">Method was unable to complete successfully and
		/// <see cref="ImapException.Status"/> property contains more information on cause.</exception>
		/// <exception cref="System.ArgumentNullException">provider is a null reference.</exception>
		public void Login(GssApiProvider provider)
		{
			SmartLogin(provider);
		}
		#endregion
	}
}
