/*
 * Serves the remote side of an SCP transfer over the command's streams. With option "t" it
 * receives: it acknowledges with zero bytes, reads control lines (T times, C file, D enter
 * directory, E leave directory) and writes files into basePath_, which follows D and E using
 * stackCounter_ as the depth. With option "f" it sends: it resolves the path and any wildcard
 * pattern, walks the file or directory and emits the same kinds of lines and file data, then waits
 * for a zero-byte reply after each through ProcessAnswer. Failures go to the peer through
 * SendError as status byte 1 (warning) or 2 (fatal) followed by a message line.
 */
using System;
using global::FileSystem;

namespace AlsaVia.Commands
{

//////////////////////////////////////////////////////////////////////////////

class ScpSinkCommand : CommandSession
{

//////////////////////////////////////////////////////////////////////////////

readonly IFileSystem fileSystem;
readonly char[] delimiters_;
readonly char[] wrongChars_;
readonly char[] wildcards_;
/// <summary>
/// The current target or source directory; D moves it into a child directory and E moves it back to
/// the parent.
/// </summary>
string basePath_;
/// <summary>
/// Name to use for the first received item in place of the name the peer sends; it is cleared once
/// used.
/// </summary>
string targetName_;
/// <summary>
/// Last path component when it contains a wildcard; matching entries are sent directly from the
/// parent.
/// </summary>
string pattern_;
readonly byte[] buffer_;
/// <summary>
/// Directory nesting depth of the current transfer; 0 means the top level.
/// </summary>
int stackCounter_;
readonly CommandLineSplitter commandPacket_;
bool preserveAttributes_;
bool recursive_;
bool robust_;
bool setTimes_;
/// <summary>
/// Modification time (dateTimeA_) and access time (dateTimeB_) carried in T lines; when receiving,
/// they apply only to the next file.
/// </summary>
DateTime dateTimeA_;
DateTime dateTimeB_;
/// <summary>
/// Set when SSH_CLIENT starts with the prefix checked in the constructor; for that client, times
/// are shifted by one hour under local daylight saving.
/// </summary>
bool winScp_;

//////////////////////////////////////////////////////////////////////////////

public ScpSinkCommand(ICommandContext context, CommandLineSplitter commandPacket) : base(context)
{
	fileSystem = context.FileSystem;
	basePath_ = context.WorkingDirectory;
	buffer_ = new byte[8192];
	commandPacket_ = commandPacket;

	string sshClient;

	if (context.Variables.TryGetValue("SSH_CLIENT", out sshClient) &&
		(sshClient != null) && sshClient.StartsWith("WinSCP"))
	{
		winScp_ = true;
	}

	PathInfo p = fileSystem.GetVolumeInfo();

	delimiters_ =
		new char[] { p.DirectorySeparatorChar, p.AltDirectorySeparatorChar };

	wrongChars_ = p.GetInvalidPathChars();

	wildcards_ = new char[] { '?', '*' };
}

//////////////////////////////////////////////////////////////////////////////

bool IsFilenameOk(string filename, bool allowDot)
{
	// Accepts one path component only. For example, "a/b" and ".." fail, and "." passes only for
	// directory names (allowDot).
	if ((filename == null) || (filename.Length == 0))
		return false;

	if (filename == ".")
		return allowDot;

	if (filename == "..")
		return false;

	if (filename.IndexOfAny(wrongChars_) >= 0)
		return false;

	if (filename.IndexOfAny(delimiters_) >= 0)
		return false;

	return true;
}

//////////////////////////////////////////////////////////////////////////////

protected override void Execute()
{
	try
	{
		// Option "t" sets from (receive) and option "f" sets to (send); exactly one of them must
		// be present.
		bool from = (commandPacket_.GetOptionValue("t") != null);
		bool to = (commandPacket_.GetOptionValue("f") != null);

		preserveAttributes_ = (commandPacket_.GetOptionValue("p") != null);
		recursive_ = (commandPacket_.GetOptionValue("d") != null);
		robust_ = (commandPacket_.GetOptionValue("r") != null);

		if (from == to)
		{
			SetExitStatus(1);

			if (!from)
			{
				SendError(2 /* fatal */, null,
					"Client mode is not currently supported.");
			}
			else
			{
				SendError(2 /* fatal */, null,
					"Cannot act both as the source and the sink.");
			}
			return;
		}

		if (commandPacket_.Arguments.Count > 1)
		{
			SetExitStatus(1);

			SendError(2 /* fatal */, null,
				"More than one target or source specified.");
			return;
		}

		if (commandPacket_.Arguments.Count == 0)
		{
			SetExitStatus(1);

			SendError(2 /* fatal */, null,
				"No target or source specified.");
			return;
		}

		string filename = commandPacket_.Arguments[0];

		if (filename.IndexOfAny(wrongChars_) >= 0)
		{
			SetExitStatus(1);

			SendError(2 /* fatal */, null,
				"Invalid path.");
			return;
		}

		// The single argument is resolved against the working directory.
		basePath_ = fileSystem.GetRelativePath(basePath_, filename);

		if (from)
		{
			FileEntry entry;

			// When the target has no '/', a name that is not an existing directory is taken as the
			// name of the first item received, and its parent is used as the target directory.
			if (filename.IndexOf('/') < 0)
			{
				entry = fileSystem.GetItemInfo(basePath_);

				if ((entry == null) || (entry.Kind != ItemKind.Directory))
				{
					targetName_ = filename;
					basePath_ = fileSystem.GetRelativePath(basePath_, "..");
				}
			}

			// After that adjustment, a missing target directory is created, while an existing file
			// is a fatal error.
			entry = fileSystem.GetItemInfo(basePath_);

			if (entry == null)
			{
				try
				{
					fileSystem.CreateDirectory(basePath_);
				}
				catch (FileSystemException error)
				{
					SetExitStatus(1);

					SendError(2 /* fatal */, basePath_, error.Message);
					return;
				}
			}
			else if (entry.Kind != ItemKind.Directory)
			{
				SetExitStatus(1);

				SendError(2 /* fatal */, null, "Target is a file.");
				return;
			}

			ProcessResponses();
		}
		else
		{
			// Restores a trailing "/.", which ProcessFileSystemEntry checks so that it announces
			// the directory as ".".
			if (filename.EndsWith("/.") || filename.EndsWith("/./"))
			{
				basePath_ += "/.";
			}

			int i = basePath_.LastIndexOfAny(wildcards_);

			if (i >= 0)
			{
				i = basePath_.LastIndexOf('/');
				pattern_ = basePath_.Substring(i + 1);
				basePath_ = basePath_.Substring(0, i);
				recursive_ = true;
			}
			else
				pattern_ = null;

			ProcessGet();
		}
	}
	catch (Exception error)
	{
		// Any unexpected failure is logged and sent to the peer as a fatal error, with exit status
		// 1.
		ReportException(error);

		SetExitStatus(1);

		SendError(2 /* fatal */, null, "Internal server error.");
	}
}

//////////////////////////////////////////////////////////////////////////////

void ProcessResponses()
{
	// The first zero byte tells the source that the sink is ready to receive.
	SendError(0 /* none */, null, null);

	while (true)
	{
		string response = ReadLine();

		if (response == null)
			break;

		// False ends the loop after a fatal reply or after the final E at depth 0.
		if (!ProcessMessage(response))
			break;
	}
}

//////////////////////////////////////////////////////////////////////////////

string[] ParseCommand(string response)
{
	// Expects "Cmmmm size name": four mode characters, a space at index 5, the size, a space, then
	// the name. For example, "C0644 12 a.txt" gives ["0644","12","a.txt"]. An empty size gives i
	// == 6 and is rejected.
	if (response.Length < 6)
	{
		SendError(2 /* fatal */, null, "Invalid command.");
		return null;
	}

	if (response[5] != ' ')
	{
		SendError(2 /* fatal */, null, "Invalid command.");
		return null;
	}

	int i = response.IndexOf(' ', 6);

	if (i <= 6)
	{
		SendError(2 /* fatal */, null, "Invalid length.");
		return null;
	}

	return new string[]
	{
		response.Substring(1, 4),
		response.Substring(6, i - 6),
		response.Substring(i + 1),
	};
}

//////////////////////////////////////////////////////////////////////////////

bool ProcessMessage(string response)
{
	if (response.Length == 0)
	{
		SendError(2 /* fatal */, null, "Invalid line received.");
		return false;
	}

	char response0 = response[0];

	string path = basePath_;

	try
	{
		switch (response0)
		{
			case 'T':
			{
				string[] parts =
					response.Substring(1).Split(new char[] { ' ' });

				// A T line has the form "T<mtime> 0 <atime> 0", which is 4 fields after the
				// leading 'T'.
				if (parts.Length != 4)
				{
					SendError(2 /* fatal */, null,
						"Invalid number of arguments.");
					return false;
				}

				if (TimeConverter.TryParse(parts[0], out dateTimeA_) &&
					TimeConverter.TryParse(parts[2], out dateTimeB_))
				{
					if (winScp_)
					{
						if (dateTimeA_.ToLocalTime().IsDaylightSavingTime())
							dateTimeA_ = dateTimeA_.AddHours(1);

						if (dateTimeB_.ToLocalTime().IsDaylightSavingTime())
							dateTimeB_ = dateTimeB_.AddHours(1);
					}

					setTimes_ = true;

					SendError(0 /* none */, null, null);
					return true;
				}

				SendError(2 /* fatal */, null, "Invalid time.");
				return false;
			}

			case 'C':
			{
				string[] parts = ParseCommand(response);

				if (parts == null)
					return false;

				long fileLength;

				if (!long.TryParse(parts[1], out fileLength) || (fileLength < 0))
				{
					SendError(2 /* fatal */, null, "Invalid file length.");
					return false;
				}

				string filename = parts[2];

				if (!IsFilenameOk(filename, false))
				{
					// A bad name is a warning (status 1), and the session keeps reading lines.
					SendError(1 /* warning */, filename, "Invalid file name.");
					return true;
				}

				path = fileSystem.GetRelativePath(basePath_, targetName_ ?? filename);
				targetName_ = null;

				FileEntry entry = fileSystem.GetItemInfo(path);

				if ((entry != null) && (entry.Kind != ItemKind.File))
				{
					SendError(1 /* warning */, path,
						"Cannot create a file because a directory with an " +
						"identical name already exists.");
					return true;
				}

				return ReceiveFile(path, fileLength);
			}

			case 'D':
			{
				string[] parts = ParseCommand(response);

				if (parts == null)
					return false;

				string directoryName = parts[2];

				if (!IsFilenameOk(directoryName, true))
				{
					SendError(1 /* warning */, directoryName, "Invalid directory name.");
					return true;
				}

				path = fileSystem.GetRelativePath(basePath_, targetName_ ?? directoryName);
				targetName_ = null;

				FileEntry entry = fileSystem.GetItemInfo(path);

				if (entry == null)
					fileSystem.CreateDirectory(path);
				else if (entry.Kind != ItemKind.Directory)
				{
					SendError(1 /* warning */, path,
						"A file with an identical name already exists.");
					return true;
				}

				// Enter the directory; the matching E moves back up and decrements stackCounter_.
				basePath_ = path;

				stackCounter_++;

				SendError(0 /* none */, null, null);
				return true;
			}

			case 'E':
			{
				SendError(0 /* none */, null, null);

				// E is always acknowledged; at depth 0 it ends the receive loop.
				if (stackCounter_ == 0)
					return false;

				if (stackCounter_ > 0)
					basePath_ = fileSystem.GetRelativePath(basePath_, "..");

				stackCounter_--;
				return true;
			}

			default:
			{
				SendError(1 /* warning */, null, "Unsupported SCP command.");
				return true;
			}
		}
	}
	catch (FileSystemException error)
	{
		// File system errors during a message are warnings, so the transfer goes on.
		SendError(1 /* warning */, path, error.Message);
		return true;
	}
}

//////////////////////////////////////////////////////////////////////////////

bool ReceiveFile(string filename, long length)
{
	IEntryEnumerator handle = fileSystem.OpenFile(filename,
		FileOpenMode.Create, FileAccessMode.Write);

	try
	{
		SendError(0 /* none */, null, null);

		// Reads up to length bytes in buffer-sized chunks. For example, 20000 bytes takes reads of
		// at most 8192, 8192 and 3616 bytes; the loop stops early if the stream ends.
		while (length > 0)
		{
			int count = (int)Math.Min(length, buffer_.Length);

			count = Input.Read(buffer_, 0, count);

			if (count == 0)
				break;

			fileSystem.WriteBytes(handle, buffer_, 0, count);

			length -= count;
		}

		fileSystem.CloseFile(handle);
		// The handle is cleared so that the finally block does not close it a second time.
		handle = null;

		if (setTimes_)
		{
			fileSystem.SetPathItemInfo(filename, new FileEntry(
				null, null, null, null, null, dateTimeA_, dateTimeB_));

			setTimes_ = false;
		}

		// The source follows the file data with a single zero byte.
		int terminationMark = Input.ReadByte();

		if (terminationMark != 0)
		{
			SendError(2 /* fatal */, null, "Zero byte expected.");
			return false;
		}

		SendError(0 /* none */, null, null);
		return true;
	}
	catch (FileSystemException error)
	{
		SendError(2 /* fatal */, filename, error.Message);
		return false;
	}
	finally
	{
		if (handle != null)
			fileSystem.CloseFile(handle);
	}
}

//////////////////////////////////////////////////////////////////////////////

void ProcessGet()
{
	try
	{
		// The sink sends a zero byte before the source starts.
		ProcessAnswer();

		FileEntry entry;

		try
		{
			entry = fileSystem.GetItemInfo(basePath_);
		}
		catch (FileSystemException error)
		{
			SendError(2 /* fatal */, basePath_, error.Message);
			return;
		}

		if (entry == null)
		{
			SendError(2 /* fatal */, basePath_, "No such file or directory.");
			return;
		}

		// Recursive mode on a single file falls back to sending one file.
		if (recursive_)
		{
			if (entry.Kind != ItemKind.Directory)
			{
				recursive_ = false;
				robust_ = false;
			}
		}
		else if ((entry.Kind != ItemKind.File) && !robust_)
		{
			SendError(2 /* fatal */, basePath_, "Not a regular file.");
			return;
		}

		// With a pattern, the base directory itself is not announced with D/E; only matching
		// entries are sent.
		ProcessFileSystemEntry(entry, basePath_, pattern_, pattern_ != null);
	}
	catch (ScpSinkException ex)
	{
		// The peer answered with a non-zero status; the error is logged and the transfer stops.
		ReportException(ex);
	}
}

//////////////////////////////////////////////////////////////////////////////

bool ProcessFileSystemEntry(FileEntry entry, string filename,
	string pattern, bool patternApplied)
{
	try
	{
		// Entries named "", "." or ".." are skipped, as are kinds other than file and directory.
		if (entry.Name.Length == 0)
			return true;

		if (entry.Name[0] == '.')
		{
			if (entry.Name.Length == 1)
				return true;

			if (entry.Name == "..")
				return true;
		}

		switch (entry.Kind)
		{
			default:
			{
				return true;
			}

			case ItemKind.File:
			{
				return ProcessFileEntry(entry, filename);
			}

			case ItemKind.Directory:
			{
				// Sends "D0700 0 name" and waits for the reply; the matching "E" follows after the
				// contents.
				if (!patternApplied)
				{
					string adjustedFilename =
						filename.EndsWith("/.") ? "." : entry.Name;

					stackCounter_++;

					WriteDebug("D0700 0 {0}", adjustedFilename);
					ProcessAnswer();
				}

				if (pattern == null)
					pattern = "*";

				// Contents are listed only when robust_ is set or a pattern applies; otherwise an
				// empty D/E pair is sent.
				if (robust_ || patternApplied)
				{
					IEntryEnumerator handle =
						fileSystem.OpenDirectory(filename, pattern);

					try
					{
						while (true)
						{
							entry = fileSystem.ReadEntry(handle);

							if (entry == null)
								break;

							// Entries with the SystemFile or ReparsePoint attribute are skipped;
							// children get a null pattern, so their directories list "*".
							if (((entry.Attributes &
									(ItemAttributes.SystemFile | ItemAttributes.ReparsePoint)) != 0) ||
								ProcessFileSystemEntry(entry,
									fileSystem.GetRelativePath(filename, entry.Name),
									null, false))
							{
								continue;
							}

							// A failure in any child stops the enumeration and propagates up.
							return false;
						}
					}
					finally
					{
						fileSystem.CloseFile(handle);
					}
				}

				if (!patternApplied)
				{
					WriteDebug("E");
					ProcessAnswer();

					stackCounter_--;
				}

				return true;
			}
		}
	}
	catch (FileSystemException error)
	{
		SendError(2 /* fatal */, filename, error.Message);
		return false;
	}
}

//////////////////////////////////////////////////////////////////////////////

bool ProcessFileEntry(FileEntry entry, string filename)
{
	try
	{
		if (preserveAttributes_)
		{
			dateTimeA_ = entry.ModifiedTime;
			dateTimeB_ = entry.AccessedTime;

			// For that client, an hour is subtracted under daylight saving, the reverse of the
			// shift applied when receiving.
			if (winScp_)
			{
				if (dateTimeA_.ToLocalTime().IsDaylightSavingTime())
					dateTimeA_ = dateTimeA_.AddHours(-1);

				if (dateTimeB_.ToLocalTime().IsDaylightSavingTime())
					dateTimeB_ = dateTimeB_.AddHours(-1);
			}

			WriteDebug("T{0} 0 {1} 0",
				TimeConverter.Format(dateTimeA_), TimeConverter.Format(dateTimeB_));
			ProcessAnswer();
		}

		IEntryEnumerator handle = fileSystem.OpenFile(filename,
			FileOpenMode.Open, FileAccessMode.Read);

		long length;

		try
		{
			length = entry.Size;

			// The announced length is entry.Size, and exactly that many bytes follow.
			WriteDebug("C0700 {0} {1}", length, entry.Name);
			ProcessAnswer();

			while (length > 0)
			{
				ThrowIfShutDown();

				int readLength = (int)Math.Min(length, buffer_.Length);

				readLength = fileSystem.ReadBytes(handle, buffer_, 0, readLength);

				if (readLength == 0)
					break;

				Output.Write(buffer_, 0, readLength);

				length -= readLength;
			}
		}
		finally
		{
			fileSystem.CloseFile(handle);
		}

		// If the file yields fewer bytes than announced, the rest is padded with zeros. For
		// example, Size 10000 with 6000 bytes read sends 4000 zero bytes.
		Array.Clear(buffer_, 0, buffer_.Length);

		while (length > 0)
		{
			ThrowIfShutDown();

			int writeLength = (int)Math.Min(length, buffer_.Length);

			Output.Write(buffer_, 0, writeLength);

			length -= writeLength;
		}

		// The zero byte closes the file data, as the sink expects.
		Output.WriteByte(0);

		ProcessAnswer();
		return true;
	}
	catch (FileSystemException error)
	{
		SendError(2 /* fatal */, filename, error.Message);
		return false;
	}
}

//////////////////////////////////////////////////////////////////////////////

void ProcessAnswer()
{
	// A non-zero byte is followed by a message line; the thrown ScpSinkException is caught in
	// ProcessGet.
	int answer = Input.ReadByte();

	if (answer != 0)
	{
		string answerText = ReadLine();

		throw new ScpSinkException(string.Format(
			"Error {0} reported by the SCP sink ({1}).", answer, answerText));
	}
}

//////////////////////////////////////////////////////////////////////////////

void SendError(byte code, string filename, string text)
{
	// Status 0 is a bare acknowledgement; otherwise a message line follows with trailing dots
	// trimmed. For example, ("x", "Invalid path.") writes "scp: x: Invalid path" and a newline.
	Output.WriteByte(code);

	if (code == 0)
		return;

	if (text == null)
		text = "Internal error";
	else
		text = text.TrimEnd(new char[] { '.' });

	if (filename != null)
		WriteDebug("scp: {0}: {1}", filename, text);
	else
		WriteDebug("scp: {0}", text);
}

//////////////////////////////////////////////////////////////////////////////

class ScpSinkException : Exception
{
	public ScpSinkException(string text) : base(text) {}
}

//////////////////////////////////////////////////////////////////////////////

} // class ScpSinkCommand
}
