/*
 * Runs the shell's file commands (ls/dir, rm, mv, mkdir, rmdir, and stubs for cp and passwd)
 * against an IFileSystem, resolving every argument against the context's working directory.
 * Execute dispatches on the command name, and each handler reports failure by setting errorMessage
 * and exitCode, which Execute turns into a debug message and an exit status once the handler
 * returns. A path whose last segment holds '*' or '?' is split by SplitPattern into a directory
 * and a pattern for OpenDirectory. RemoveItem recurses through directories and pattern matches,
 * and Move reuses it through PrepareTarget to clear an existing destination when forced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using AlsaVia.Net.Protocols;

namespace AlsaVia.Commands
{
	using global::FileSystem;

	class FileCommand : CommandSession
	{
		private readonly ICommandContext context;
		private readonly string commandName;
		private readonly CommandLineSplitter options;
		private readonly IProtocolSession session;
		private readonly string workingDirectory;
		private readonly IFileSystem fileSystem;
		/// <summary>
		/// errorMessage and exitCode are the handlers' shared result: any handler may set them, and
		/// Execute reads them only after the handler returns.
		/// </summary>
		private string errorMessage;
		private int exitCode;
		/// <summary>
		/// Holds one character when the volume's primary and alternate separators are equal,
		/// otherwise both, so SplitPattern accepts either form.
		/// </summary>
		private readonly char[] separators;

		private static readonly char[] wildcards = new char[] { '*', '?' };

		public FileCommand(ICommandContext commandContext, string name, CommandLineSplitter commandOptions)
			: base(commandContext)
		{
			context = commandContext;
			commandName = name;
			options = commandOptions;
			session = commandContext.Session;
			workingDirectory = commandContext.WorkingDirectory;
			fileSystem = commandContext.FileSystem;
			PathInfo pathInfo = fileSystem.GetVolumeInfo();
			if (pathInfo.DirectorySeparatorChar == pathInfo.AltDirectorySeparatorChar)
			{
				separators = new char[] { pathInfo.DirectorySeparatorChar };
			}
			else
			{
				separators = new char[] { pathInfo.DirectorySeparatorChar, pathInfo.AltDirectorySeparatorChar };
			}
		}

		private String SplitPattern(String path, out String pattern)
		{
			int separatorIndex = path.LastIndexOfAny(separators);
			int wildcardIndex = path.IndexOfAny(wildcards, separatorIndex + 1);
			if (wildcardIndex <= separatorIndex)
			{
				pattern = null;
				return path;
			}
			pattern = path.Substring(separatorIndex + 1);
			return path.Substring(0, separatorIndex);
		}

		/// <summary>
		/// Command names not matched by the switch do nothing and leave the exit status at 0.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				switch (commandName)
				{
				case "ls":
				case "dir":
					List();
					break;
				case "rm":
					Remove();
					break;
				case "mv":
					Move();
					break;
				case "cp":
					Copy();
					break;
				case "mkdir":
					MakeDirectories();
					break;
				case "rmdir":
					RemoveDirectories();
					break;
				case "passwd":
					ChangePassword();
					break;
				}
			}
			catch (Exception ex)
			{
				// Any exception becomes the message, with trailing spaces, newlines and periods
				// trimmed, and exit code 127.
				errorMessage = "error in `" + commandName + "': " + ex.Message.TrimEnd(' ', '\n', '.');
				exitCode = 127;
			}
			if (errorMessage != null)
			{
				WriteDebug("{0}: {1}", commandName, errorMessage);
				// Handlers such as ChangePassword or a failed PrepareTarget set only a message;
				// this step still makes them report failure, as 127.
				if (exitCode == 0)
				{
					exitCode = 127;
				}
			}
			SetExitStatus(this.exitCode);
		}

		private void ChangePassword()
		{
			errorMessage = "Password changing not supported yet.";
		}

		private void MakeDirectories()
		{
			foreach (String argument in options.Arguments)
			{
				String path = fileSystem.GetRelativePath(workingDirectory, argument);
				fileSystem.CreateDirectory(path);
			}
		}

		private void RemoveDirectories()
		{
			foreach (String argument in options.Arguments)
			{
				String path = fileSystem.GetRelativePath(workingDirectory, argument);
				fileSystem.RemoveDirectory(path);
			}
		}

		/// <summary>
		/// Chooses the target in this order: the --target-directory value, then the first argument
		/// if -t is given, else the last argument. The chosen argument is removed, so Arguments
		/// holds only the sources.
		/// </summary>
		private void Move()
		{
			// The count is checked before the target is removed, so at least one source remains
			// afterwards.
			if (options.Arguments.Count < 2)
			{
				errorMessage = "missing operand";
				exitCode = 1;
				return;
			}
			String target = options.GetOptionValue("target-directory");
			if (options.GetOptionValue("t") != null)
			{
				if (target != null)
				{
					errorMessage = "duplicate target";
					exitCode = 1;
					return;
				}
				target = options.Arguments[0];
				options.Arguments.RemoveAt(0);
			}
			if (target == null)
			{
				int last = options.Arguments.Count - 1;
				target = options.Arguments[last];
				options.Arguments.RemoveAt(last);
			}
			Boolean verbose = (options.GetOptionValue("v") != null || options.GetOptionValue("verbose") != null), force = (options.GetOptionValue("f") != null || options.GetOptionValue("force") != null), interactive = (options.GetOptionValue("i") != null || options.GetOptionValue("interactive") != null);
			target = fileSystem.GetRelativePath(workingDirectory, target);
			FileEntry targetEntry = fileSystem.GetItemInfo(target);
			// A missing target, or one of the default ItemKind value, is a plain new name rather
			// than a directory, so only one source may be renamed to it.
			if (targetEntry == null || targetEntry.Kind == default(ItemKind))
			{
				if (options.Arguments.Count > 1)
				{
					errorMessage = "cannot move multiple items to a single file";
					exitCode = 1;
					return;
				}
			}
			foreach (string source in options.Arguments)
			{
				string sourcePath = fileSystem.GetRelativePath(workingDirectory, source);
				FileEntry sourceEntry = fileSystem.GetItemInfo(sourcePath);

				if (sourceEntry == null)
				{
					errorMessage = "cannot move `" + sourcePath + "': No such file or directory";
					exitCode = 1;
					return;
				}
				// The target does not change inside the loop, so this rejects a target of any
				// other kind on the first source, before anything is renamed.
				if (targetEntry != null && targetEntry.Kind != ItemKind.Directory && targetEntry.Kind != default(ItemKind))
				{
					errorMessage = "cannot move `" + sourcePath + "': Target is " + targetEntry.Kind.ToString().ToLower(CultureInfo.InvariantCulture);
					exitCode = 1;
					return;
				}
				String destination = target;
				switch (sourceEntry.Kind)
				{
				case ItemKind.File:
					// Moving into an existing directory appends the source's name: "mv a.txt docs"
					// with docs a directory renames to docs/a.txt.
					if (targetEntry != null && targetEntry.Kind != default(ItemKind))
					{
						destination = fileSystem.GetRelativePath(target, sourceEntry.Name);
					}
					// A false result leaves errorMessage set with exitCode 0; Execute then reports
					// 127, and sources later in the list are not moved.
					if (!PrepareTarget(destination, verbose, force, interactive))
					{
						return;
					}
					fileSystem.Rename(sourcePath, destination);
					break;
				case ItemKind.Directory:
					if (targetEntry != null)
					{
						// After the check above, only a target of the default kind reaches this
						// error.
						if (targetEntry.Kind != ItemKind.Directory)
						{
							errorMessage = "cannot move `" + sourcePath + "': Target is a file";
							exitCode = 1;
							return;
						}
						destination = fileSystem.GetRelativePath(target, sourceEntry.Name);
					}
					if (!PrepareTarget(destination, verbose, force, interactive))
					{
						return;
					}
					fileSystem.Rename(sourcePath, destination);
					break;
				default:
					errorMessage = "cannot move `" + sourcePath + "': Is " + sourceEntry.Kind.ToString().ToLower(CultureInfo.InvariantCulture);
					exitCode = 1;
					return;
				}
				if (verbose)
				{
					WriteDebug("moved `" + sourcePath + "'");
				}
			}
		}

		/// <summary>
		/// Returns true when nothing exists at path. With force and without interactive, it deletes
		/// the existing entry through RemoveItem with force and recursive both true, so an existing
		/// directory goes with its contents. In every other case it reports that the target exists
		/// and returns false.
		/// </summary>
		private Boolean PrepareTarget(String path, Boolean verbose, Boolean force, Boolean interactive)
		{
			FileEntry entry = fileSystem.GetItemInfo(path);

			if (entry == null)
			{
				return true;
			}
			if (!interactive)
			{
				if (force)
				{
					return RemoveItem(path, entry, verbose, true, true);
				}
			}
			errorMessage = "cannot move `" + path + "': Target already exists";
			return false;
		}

		private void Copy()
		{
			errorMessage = "copy not supported yet";
			exitCode = 127;
		}

		private void Remove()
		{
			// -r, -R and --recursive all enable recursion.
			Boolean verbose = (options.GetOptionValue("v") != null || options.GetOptionValue("verbose") != null), force = (options.GetOptionValue("f") != null || options.GetOptionValue("force") != null), recursive = (options.GetOptionValue("r") != null || options.GetOptionValue("R") != null || options.GetOptionValue("recursive") != null);
			if (options.Arguments.Count == 0)
			{
				errorMessage = "missing operand";
				exitCode = 1;
				return;
			}
			foreach (String argument in options.Arguments)
			{
				String path = fileSystem.GetRelativePath(workingDirectory, argument);
				// Stops at the first failing argument; arguments before it have already been
				// removed.
				if (!RemoveItem(path, null, verbose, force, recursive))
				{
					exitCode = 1;
					return;
				}
			}
		}

		/// <summary>
		/// Removes one path or every match of a trailing pattern, and returns false with
		/// errorMessage set on failure. A caller-supplied entry skips the GetItemInfo lookup.
		/// </summary>
		private Boolean RemoveItem(String path, FileEntry entry, Boolean verbose, Boolean force, Boolean recursive)
		{
			String pattern;
			path = SplitPattern(path, out pattern);
			if (pattern != null)
			{
				// Without recursion, matching directories are not removed. The first one is
				// remembered so that the single-item code below can report it after the other
				// matches are gone.
				FileEntry skippedDirectory = null;
				IEntryEnumerator enumerator = fileSystem.OpenDirectory(path, pattern);
				FileEntry item;
				try
				{
					while ((item = fileSystem.ReadEntry(enumerator)) != null)
					{
						String name = item.Name;
						if (name != "." && name != "..")
						{
							if (!recursive && item.Kind == ItemKind.Directory)
							{
								if (skippedDirectory == null)
								{
									skippedDirectory = item;
								}
							}
							else
							{
								String childPath = fileSystem.GetRelativePath(path, name);
								// Each match is passed with its already-read entry, so it is not
								// looked up again.
								if (!RemoveItem(childPath, item, verbose, force, recursive))
								{
									return false;
								}
							}
						}
					}
				}
				finally
				{
					fileSystem.CloseFile(enumerator);
				}
				// A pattern with no matches, or with matches that all succeeded, counts as success
				// even without force.
				if (!recursive && skippedDirectory != null)
				{
					path = fileSystem.GetRelativePath(path, "../" + skippedDirectory.Name);
					entry = skippedDirectory;
				}
				else
				{
					return true;
				}
			}
			if (entry == null)
			{
				entry = fileSystem.GetItemInfo(path);
			}
			if (entry == null)
			{
				// With force, a missing item is not an error, as with rm -f.
				if (force)
				{
					return true;
				}
				errorMessage = "cannot remove `" + path + "': No such file or directory";
				return false;
			}
			// Reparse points and read-only items are refused even with force.
			if ((entry.Attributes & ItemAttributes.ReparsePoint) != 0)
			{
				errorMessage = "cannot remove `" + path + "': Is a reparse point";
				return false;
			}
			if ((entry.Attributes & ItemAttributes.ReadOnly) != 0)
			{
				errorMessage = "cannot remove `" + path + "': Is read-only";
				return false;
			}
			switch (entry.Kind)
			{
			// Kinds other than File and Directory are refused, naming the kind in lowercase.
			default:
				errorMessage = "cannot remove `" + path + "': Is " + entry.Kind.ToString().ToLower(CultureInfo.InvariantCulture);
				return false;
			case ItemKind.File:
				fileSystem.DeleteFile(path);
				if (verbose)
				{
					WriteDebug("removed `" + path + "'", new Object[0]);
				}
				break;
			case ItemKind.Directory:
				// The remembered directory from a non-recursive pattern ends here with "Is a
				// directory".
				if (!recursive)
				{
					errorMessage = "cannot remove `" + path + "': Is a directory";
					return false;
				}
				// Builds "<dir><separator>*", so the recursive call goes through the pattern
				// branch and empties the directory before RemoveDirectory runs on it.
				String contents = fileSystem.GetRelativePath(path, "");
				contents += fileSystem.GetVolumeInfo().DirectorySeparatorChar + "*";
				if (!RemoveItem(contents, null, verbose, force, recursive))
				{
					return false;
				}
				fileSystem.RemoveDirectory(path);
				if (verbose)
				{
					WriteDebug("removed `" + path + "'");
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Lists each argument, or the working directory when none is given, one entry per line
		/// through EntryFormatter.
		/// </summary>
		private void List()
		{
			Boolean isWinScp;
			String client;

			// A client whose SSH_CLIENT value starts with "WinSCP" is flagged, and the flag is
			// passed to EntryFormatter with every entry.
			context.Variables.TryGetValue("SSH_CLIENT", out client);
			if (client != null && client.StartsWith("WinSCP"))
			{
				isWinScp = true;
			}
			else
			{
				isWinScp = false;
			}
			int format = 0;
			// Format 0 is the short form, 1 is for -l, and 2 is for --full-time, which wins when
			// both are given.
			if (options.GetOptionValue("full-time") != null)
			{
				format = 2;
			}
			else if (options.GetOptionValue("l") != null)
			{
				format = 1;
			}
			IEnumerable<String> paths;
			if (options.Arguments.Count == 0)
			{
				paths = new String[] { workingDirectory };
			}
			else
			{
				paths = options.Arguments;
			}
			// Captured once, so every entry is formatted against the same current time.
			DateTime now = DateTime.Now;
			StringBuilder line = new StringBuilder();
			foreach (String argument in paths)
			{
				String directory = fileSystem.GetRelativePath(workingDirectory, argument), pattern;
				directory = SplitPattern(directory, out pattern);
				if (pattern == null)
				{
					FileEntry entry = fileSystem.GetItemInfo(directory);
					if (entry == null)
					{
						// Missing paths without a pattern are skipped silently, with no error or
						// exit status.
						continue;
					}
					// A non-directory path prints as a single entry. A directory is listed through
					// the "*" pattern.
					if (entry.Kind != ItemKind.Directory)
					{
						line.Length = 0;
						EntryFormatter.AppendEntry(line, entry, now, isWinScp, session.UserName, format);
						line.Append('\n');
						WriteInfo(line.ToString());
						continue;
					}
					pattern = "*";
				}
				IEntryEnumerator enumerator = fileSystem.OpenDirectory(directory, pattern);
				try
				{
					FileEntry item;
					while ((item = fileSystem.ReadEntry(enumerator)) != null)
					{
						// Only the short format hides "." and ".."; the long formats keep them.
						if (format == 0)
						{
							switch (item.Name)
							{
							case ".":
							case "..":
								continue;
							}
						}
						line.Length = 0;
						EntryFormatter.AppendEntry(line, item, now, isWinScp, session.UserName, format);
						line.Append('\n');
						WriteInfo(line.ToString());
					}
				}
				finally
				{
					fileSystem.CloseFile(enumerator);
				}
			}
		}
	}
}
