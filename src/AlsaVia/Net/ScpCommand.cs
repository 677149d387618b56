/*
 * Represents one SCP control message and renders it in wire form. Each constructor accepts only
 * the command types whose fields it sets and throws ArgumentException for any other: the
 * status-only types, warning or fatal error with a message, file or directory creation with mode,
 * length and name, and a time setting in Unix seconds. ToString builds the text line, GetBytes
 * encodes it with a trailing newline, and DescribeStatus gives a short label for trace output.
 */
using AlsaVia.FileSystem;
using System;
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class ScpCommand
	{
		private readonly ScpCommandType fCommandType;
		private readonly string fMode;
		private readonly long fLength;
		private readonly string fFileName;
		private readonly long fModificationTime;
		private readonly long fAccessTime;
		private readonly string fMessage;

		public string Message
		{
			get { return this.fMessage; }
		}

		public DateTime AccessTime
		{
			// Times are kept as Unix seconds and converted to UTC on each read.
			get { return ScpCommand.FromUnixTime(this.fAccessTime); }
		}

		public DateTime ModificationTime
		{
			get { return ScpCommand.FromUnixTime(this.fModificationTime); }
		}

		public ScpCommandType Command
		{
			get { return this.fCommandType; }
		}

		public string Mode
		{
			get { return this.fMode; }
		}

		public long Length
		{
			get { return this.fLength; }
		}

		public string Filename
		{
			get { return this.fFileName; }
		}

		public ScpCommand(ScpCommandType c)
		{
			switch (c) {
				case ScpCommandType.SetSuccess:
				case ScpCommandType.FinishDirectory:
					this.fCommandType = c;
					break;
				default:
					throw new ArgumentException("Expected value is ScpCommand.SetSucces or ScpCommand.FinishDirectory", "command");
			}
		}

		public ScpCommand(ScpCommandType c, string message) {
			if (c != ScpCommandType.SetWarning && c != ScpCommandType.SetFatalError)
				throw new ArgumentException("Expected value is ScpCommand.SetWarning or ScpCommand.SetFatalError", "command");
			if (message == null)
				throw new ArgumentNullException("message");
			this.fCommandType = c;
			this.fMessage = message;
		}

		public ScpCommand(ScpCommandType c, string mode, long length, string filename)
		{
			if (c != ScpCommandType.CreateFile && c != ScpCommandType.CreateDirectory)
				throw new ArgumentException("Expected value is ScpCommand.CreateFile or ScpCommand.CreateDirectory", "command");
			if (mode == null)
				throw new ArgumentNullException("mode");
			if (filename == null)
				throw new ArgumentNullException("filename");
			this.fCommandType = c;
			this.fMode = mode;
			this.fLength = length;
			this.fFileName = filename;
		}

		public ScpCommand(ScpCommandType c, long mtime, long atime)
		{
			if (c != ScpCommandType.SetTime)
				throw new ArgumentException("Expected value is ScpCommand.SetTime", "command");
			this.fCommandType = c;
			this.fModificationTime = mtime;
			this.fAccessTime = atime;
		}

		private static DateTime FromUnixTime(long s)
		{
			DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return baseTime.AddSeconds(s);
		}

		public byte[] GetBytes(Encoding encoding)
		{
			// The newline ends the line; the reader splits fields on spaces and on this newline.
			string cmdStr = this.ToString() + "\n";
			return encoding.GetBytes(cmdStr);
		}

		public static string DescribeStatus(ScpCommandType cmd)
		{
			if (cmd == ScpCommandType.SetSuccess)
				return "OK";

			// Only the low byte is kept, as on the wire. Printable ASCII other than space is shown
			// as its character and any other value as two hex digits, so 1 becomes "(01)".
			int iCmd = (byte) cmd;

			if (iCmd > 32 && iCmd < 127)
				return ((char) cmd).ToString();

			return String.Format(CultureInfo.InvariantCulture, "({0:X2})", iCmd);
		}

		public override string ToString() {
			switch (this.fCommandType) {
				case ScpCommandType.CreateDirectory:
					// Directory lines always carry a length of 0.
					return "D" + this.fMode + " 0 " + this.fFileName;
				case ScpCommandType.CreateFile:
					// The string part begins with 'C' (0x43) to distinguish 'C' from 'D' (0x44, as in "create directory").
					return "C" + this.fMode + " " + this.fLength + " " + this.fFileName;
				case ScpCommandType.SetTime:
					// The sub-second fields are always written as 0.
					return "T" + this.fModificationTime + " 0 " + this.fAccessTime + " 0";
				case ScpCommandType.FinishDirectory:
					return "E";
				case ScpCommandType.SetWarning:
				case ScpCommandType.SetFatalError:
					// The type's own character value comes first, the same byte that RecvCommand
					// reads back as the type.
					return ((char) this.fCommandType).ToString() + this.fMessage;
				default:
					return "X"; // Invalid command
			}
		}
	}
}
