/*
 * Provides a command shell over a protocol session, either running one given command line or
 * reading lines interactively with a prompt. Execute first offers "sh" to the session; if the
 * session declines, it runs its own loop, joining backslash-continued lines and passing each
 * complete line to RunCommandLine. RunCommandLine splits the line into commands at ';' outside
 * quotes and offers each to the session before its own built-ins. File commands run as FileCommand
 * and scp/rcp as ScpSinkCommand through the context. After every command, the exit code is stored
 * in the "?" variable.
 */
using System;
using System.Globalization;
using System.Text;

namespace AlsaVia.Commands
{
	using AlsaVia.Net.Protocols;
	using global::FileSystem;

	class ShellSession : CommandSession
	{
		private readonly ICommandContext context;
		private readonly string command;
		private readonly IProtocolSession session;
		private readonly IFileSystem fileSystem;
		private readonly string hostName;
		private readonly string systemName;
		/// <summary>
		/// The user name, host and current path become positional arguments {0}, {1} and {2} for
		/// WriteInfo in ShowPrompt.
		/// </summary>
		private readonly string promptFormat;
		private readonly string welcomeMessage;
		/// <summary>
		/// Set when SSH_CLIENT starts with "WinSCP"; it only changes how RunCommandLine logs
		/// command lines.
		/// </summary>
		private Boolean isWinScp;

		public ShellSession(ICommandContext commandContext, string commandLine)
			: base(commandContext)
		{
			context = commandContext;
			command = commandLine;
			session = commandContext.Session;
			fileSystem = commandContext.FileSystem;

			hostName = session.Localize(ShellInfoField.HostName, "localhost");
			systemName = session.Localize(ShellInfoField.SystemType, "AlsaVia Virtual Shell");
			promptFormat = session.Localize(ShellInfoField.Prompt, "{USERNAME}@{HOSTNAME}:{CURRENTPATH}$ ");
			promptFormat = promptFormat.Replace("{USERNAME}", "{0}").Replace("{HOSTNAME}", "{1}").Replace("{CURRENTPATH}", "{2}");

			// The help hint appears only when the context matches "help", since otherwise that
			// command would be unavailable.
			String helpHint = commandContext.Matches("help") ? "\nFor a list of supported commands, type 'help'." : "";
			welcomeMessage = session.Localize(ShellInfoField.WelcomeMessage, String.Format(CultureInfo.InvariantCulture, "Welcome to {0}!{1}", systemName, helpHint));

			String client = null;
			commandContext.Variables.TryGetValue("SSH_CLIENT", out client);
			if(client != null && client.StartsWith("WinSCP"))
			{
				isWinScp = true;
			}
		}

		protected override void Execute()
		{
			try
			{
				context.Variables["?"] = "0";
				context.Variables["0"] = "-sh";
				int exitCode;
				if (command != null)
				{
					RunCommandLine(command, out exitCode);
					SetExitStatus(exitCode);
				}
				else
				{
					ICommand shell;
					// If the session handles "sh" and returns a command, that command is run as
					// the shell. If it returns no command, its exit code is used directly.
					if (session.TryExecuteCommand(context, this, "sh", null, out exitCode, out shell))
					{
						if (shell != null)
						{
							context.Run(shell);
						}
						else
						{
							SetExitStatus(exitCode);
						}
					}
					else
					{
						if (Terminal != null)
						{
							WriteDebug(welcomeMessage);
						}
						StringBuilder buffer = new StringBuilder();
						ShowPrompt();
						String line;
						// A null line ends the session. A line ending in a backslash has the
						// backslash removed and is kept in the buffer under a "> " prompt: "ls \"
						// then "-l" becomes "ls -l". An empty buffer just shows the prompt again.
						while ((line = ReadLine()) != null)
						{
							if (line.Length > 0)
							{
								buffer.Append(line);
								if (buffer[buffer.Length - 1] == '\\')
								{
									buffer.Remove(buffer.Length - 1, 1);
									WriteInfo("> ");
									continue;
								}
							}
							// RunCommandLine returns false only for "exit".
							if (buffer.Length != 0 && !RunCommandLine(buffer.ToString(), out exitCode))
							{
								WriteDebug("Disconnecting...");
								break;
							}
							ShowPrompt();
							buffer.Length = 0;
						}
					}
				}
			}
			catch (FileSystemException ex)
			{
				// Only file system errors are caught and logged here; any other exception leaves
				// Execute.
				session.Log(LogLevel.Info, "Filesystem access error: {0}", ex.Message);
			}
		}

		private void ShowPrompt()
		{
			if (Terminal != null)
			{
				String path = context.WorkingDirectory;
				if (path.Length > 32)
				{
					// Paths over 32 characters keep the first 14 and last 15 around "...", which
					// is 32 characters in all. A 40-character path loses its middle 11.
					path = path.Substring(0, 14) + "..." + path.Substring(path.Length - 15);
				}
				WriteInfo(promptFormat, session.UserName, hostName, path);
			}
		}

		private Boolean RunCommandLine(String commandLine, out int exitCode)
		{
			String logged = commandLine;
			if(isWinScp)
			{
				// WinSCP wraps each command in echo markers. They are removed only from the logged
				// copy; the full line, markers included, is still executed.
				String prefix = "echo \"WinSCP: this is begin-of-file\" ;", suffix = " ; echo \"WinSCP: this is end-of-file:$?\"";
				if(logged.EndsWith(suffix))
				{
					logged = logged.Substring(0, logged.Length - suffix.Length);
				}
				if(logged.StartsWith(prefix))
				{
					logged = logged.Substring(prefix.Length);
				}
				session.Log(LogLevel.Info, "Executing command (WinSCP): {0}", logged);
			}
			else
			{
				session.Log(LogLevel.Info, "Executing command: {0}", logged);
			}
			StringBuilder arguments = new StringBuilder();
			int position = 0, end;
			exitCode = 0;
			while (position < commandLine.Length)
			{
				while (position < commandLine.Length && commandLine[position] == ' ')
				{
					position++;
				}
				// The name ends at the next space, or only when no space remains at the next ';'.
				// For "cd /tmp; ls", the first pass takes "cd" with arguments "/tmp". The second
				// pass skips the space after ';' and takes "ls" with no arguments.
				end = commandLine.IndexOf(' ', position);
				if (end < 0)
				{
					end = commandLine.IndexOf(';', position);
				}
				if (end < 0)
				{
					end = commandLine.Length;
				}
				String name = commandLine.Substring(position, end - position);
				bool inQuotes = false;
				arguments.Length = 0;
				// Skips the delimiter that ended the name; arguments are then read up to an
				// unquoted ';' or the end of the line.
				position = end + 1;
				while (position < commandLine.Length)
				{
					char c = commandLine[position];
					position++;
					bool endOfCommand = false;
					// Quotes are kept in the arguments for CommandLineSplitter to parse. A ';' outside
					// quotes ends this command, so the next loop pass parses the next one.
					switch (c)
					{
					case '\"':
						inQuotes = !inQuotes;
						arguments.Append(c);
						break;
					case ';':
						endOfCommand = !inQuotes;
						break;
					default:
						arguments.Append(c);
						break;
					}
					if (endOfCommand)
					{
						break;
					}
				}
				int result = 0;
				// The session receives the splitter built with false, and the built-in commands
				// the one built with true.
				CommandLineSplitter expanded = new CommandLineSplitter(arguments, context.Variables, true), raw = new CommandLineSplitter(arguments, context.Variables, false);
				ICommand handler = null;
				if (!session.TryExecuteCommand(context, this, name, raw, out result, out handler))
				{
					String requestedName = name;
					// A name the context does not match becomes null and falls to the default
					// branch, which still reports the name as typed.
					if (!context.Matches(name))
					{
						name = null;
					}
					switch (name)
					{
					case "":
						break;
					case "rcp":
					case "scp":
						handler = new ScpSinkCommand(context, expanded);
						break;
					case "set":
						ShowVariables(expanded);
						break;
					case "echo":
						Echo(expanded);
						break;
					case "help":
						WriteDebug("Supported commands:");
						WriteDebug(" whoami  uname   hostname");
						WriteDebug(" echo    mv      rm");
						WriteDebug(" pwd     mkdir   rmdir");
						WriteDebug(" dir     cp      ls");
						WriteDebug(" groups  cd      set");
						WriteDebug(" exit    help");
						break;
					case "pwd":
						WriteDebug(context.WorkingDirectory);
						break;
					case "whoami":
						WriteDebug(context.Session.UserName);
						break;
					case "groups":
						WriteDebug("users");
						break;
					case "exit":
						// Returns at once, so later commands on the line do not run and "?" is not
						// updated.
						return false;
					case "cd":
						result = ChangeDirectory(expanded);
						break;
					case "ls":
					case "dir":
					case "rm":
					case "mv":
					case "mkdir":
					case "rmdir":
					case "cp":
					case "passwd":
						handler = new FileCommand(context, name, expanded);
						break;
					case "uname":
						WriteDebug(systemName);
						break;
					case "hostname":
						WriteDebug(hostName);
						break;
					case "su":
					case "chmod":
					case "chgrp":
					case "chown":
					case "unset":
					case "ln":
					case "alias":
					case "unalias":
					// The names listed above share the unsupported message and exit code 127 with
					// any unknown name.
					default:
						WriteDebug("-sh: Command '{0}' not supported.", requestedName);
						result = 127;
						break;
					}
				}
				if(handler != null)
				{
					// Handlers created above run through the context, and their result becomes the
					// command's exit code.
					result = context.Run(handler);
				}
				exitCode = result;
				context.Variables["?"] = result.ToString();
			}
			return true;
		}

		/// <summary>
		/// Prints every variable as name=value, and only when called without arguments.
		/// </summary>
		private void ShowVariables(CommandLineSplitter options)
		{
			if (options.Arguments.Count != 0)
			{
				return;
			}
			foreach (string key in context.Variables.Keys)
			{
				WriteDebug("{0}={1}", key, context.Variables[key]);
			}
		}

		/// <summary>
		/// Writes the arguments separated by single spaces; the closing WriteDebug("") ends the
		/// line.
		/// </summary>
		private void Echo(CommandLineSplitter options)
		{
			for (int i = 0; i < options.Arguments.Count; i++)
			{
				String argument = options.Arguments[i];
				if (i > 0)
				{
					WriteInfo(" ");
				}
				WriteInfo(argument);
			}
			WriteDebug("");
		}

		/// <summary>
		/// Returns 0 on success, 1 when the target is missing or not a directory, and 127 after
		/// printing an exception's message. With no argument, it goes to the session's current
		/// directory.
		/// </summary>
		private int ChangeDirectory(CommandLineSplitter options)
		{
			try
			{
				String target;
				if (options.Arguments.Count == 0)
				{
					target = session.GetCurrentDirectory();
				}
				else
				{
					target = fileSystem.GetRelativePath(context.WorkingDirectory, options.Arguments[0]);
				}
				FileEntry entry = fileSystem.GetItemInfo(target);
				if (entry != null)
				{
					if (entry.Kind == ItemKind.Directory)
					{
						// Resolves the parent with the entry's name, so the stored path uses the
						// name the file system reports for the directory.
						context.WorkingDirectory = fileSystem.GetRelativePath(target, "../" + entry.Name);
						return 0;
					}
				}
				WriteDebug("cd: No such directory.");
				return 1;
			}
			catch (Exception ex)
			{
				WriteDebug(ex.Message);
				return 127;
			}
		}
	}
}
