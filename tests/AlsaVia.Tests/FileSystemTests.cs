using System.IO;
using AlsaVia;
using AlsaVia.FileSystem;
using Xunit;

namespace AlsaVia.Tests
{
	// The file-transfer framework through its local side: the "remote" side of the adapter below is a
	// second temp folder, so the engine's selection, existing-file actions and problem answers run on disk.
	public class FileSystemTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "fs-" + Guid.NewGuid().ToString("N"));
		private string Local => Path.Combine(root, "local");
		private string Remote => Path.Combine(root, "remote");

		public FileSystemTests()
		{
			foreach (string f in new[] { "a.txt", "b.log", "sub/c.txt", "sub/deep/d.txt", "sub/deep/e.log" })
				Write(Path.Combine(Local, f), f);
			Directory.CreateDirectory(Remote);
		}

		public void Dispose() => Directory.Delete(root, true);

		private static void Write(string path, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		private sealed class FolderAdapter : BaseFileTransferAdapter
		{
			public int FailuresLeft;
			public FileItemDateTimeType Restore;
			protected override FileItemDateTimeType RestoreDateTime => Restore;
			public readonly List<FileTransferProgressEventArgs> Progress = new();
			protected override void RaiseTransferProgress(object args) => Progress.Add(new FileTransferProgressEventArgs(args));
			protected override FileItem GetItem(string path) => File.Exists(path) || Directory.Exists(path) ? new LocalFileItem(path) : null;
			protected override IEnumerable<FileItem> EnumerateItems(string path) => new DirectoryInfo(path).GetFileSystemInfos().Select(i => (FileItem)new LocalFileItem(i));
			protected override void CreateDirectory(string path) => Directory.CreateDirectory(path);
			protected override long UploadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool overwrite)
			{
				if (FailuresLeft-- > 0)
					throw new IOException("write failed");
				File.Copy(sourcePath, destinationPath, overwrite);
				return source.Length;
			}
			protected override long DownloadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool overwrite) => UploadFile(source, destination, sourcePath, destinationPath, overwrite);
			protected override void DeleteItem(FileItem item, string path) { if (item.IsDirectory) Directory.Delete(path); else File.Delete(path); }
		}

		private static string[] Tree(string dir) =>
			Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories).Select(p => Path.GetRelativePath(dir, p).Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal).ToArray();

		private static TransferFileList Set(string basePath, string mask, SearchMode mode)
		{
			var set = new TransferFileList(basePath, new[] { '/' });
			set.Include(mask, mode);
			return set;
		}

		[Fact]
		public void WildcardsAndSearchModesSelectTheRightItems()
		{
			Assert.True(Set(".", "*.txt", SearchMode.Backward).IsMatch("a.txt", TransferFileListMatchMode.FullPath));
			Assert.False(Set(".", "*.txt", SearchMode.Backward).IsMatch("sub/c.txt", TransferFileListMatchMode.FullPath));
			Assert.True(Set(".", "*.txt", SearchMode.RecurseBackward).IsMatch("sub/deep/d.txt", TransferFileListMatchMode.FullPath));
			Assert.True(Set(".", "sub", SearchMode.Recurse).IsMatch("sub/deep/e.log", TransferFileListMatchMode.FullPath));
			Assert.False(Set(".", "sub", SearchMode.Single).IsMatch("sub/deep", TransferFileListMatchMode.FullPath));
			Assert.True(Set(".", "sub/*/?.txt", SearchMode.Single).IsMatch("sub", TransferFileListMatchMode.IgnoreOutOfChain));
			Assert.True(new TransferFileList(".", "**/*.log").IsMatch("sub/deep/e.log", TransferFileListMatchMode.FullPath));
			Assert.False(Set(".", "A.TXT", SearchMode.Single).IsMatch("a.txt", TransferFileListMatchMode.FullPath));

			var engine = new FolderAdapter();
			engine.RunTransfer(FileTransferType.Upload, Set(Local, "*.txt", SearchMode.RecurseBackward), Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Equal(new[] { "a.txt", "sub", "sub/c.txt", "sub/deep", "sub/deep/d.txt" }, Tree(Remote));

			engine.RunTransfer(FileTransferType.List, Set(Remote, "*", SearchMode.Single), null, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Equal(new[] { "a.txt", "sub" }, engine.ProcessedItems.Select(e => e.RelativePath));
		}

		[Fact]
		public void LinksAreFollowedSkippedOrReported()
		{
			File.CreateSymbolicLink(Path.Combine(Local, "l.txt"), Path.Combine(Local, "a.txt"));
			Directory.CreateSymbolicLink(Path.Combine(Local, "sub", "loop"), Local);
			var set = Set(Local, "*.txt", SearchMode.RecurseBackward);
			var engine = new FolderAdapter();
			engine.RunTransfer(FileTransferType.Upload, set, Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Equal("a.txt", File.ReadAllText(Path.Combine(Remote, "l.txt")));
			Assert.False(Directory.Exists(Path.Combine(Remote, "sub", "loop")));

			Directory.Delete(Remote, true);
			engine.RunTransfer(FileTransferType.Upload, set, Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.SkipLinks, OverwriteMode.ThrowException);
			Assert.Equal(new[] { "a.txt", "sub", "sub/c.txt", "sub/deep", "sub/deep/d.txt" }, Tree(Remote));

			var asked = new List<string>();
			engine.ProblemDetected += (s, e) => { asked.Add(e.LocalPath); e.Reaction = BatchProblemReactions.Skip; };
			engine.RunTransfer(FileTransferType.List, set, null, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.ThrowException, OverwriteMode.ThrowException);
			Assert.Equal(2, asked.Count);
			Assert.DoesNotContain(engine.ProcessedItems, e => e.Item.IsLink);
		}

		[Theory]
		[InlineData(OverwriteMode.Overwrite, "new", false)]
		[InlineData(OverwriteMode.Skip, "old!", false)]
		[InlineData(OverwriteMode.OverwriteIfDifferentSize, "new", false)]
		[InlineData(OverwriteMode.OverwriteIfOlder, "new", false)]
		[InlineData(OverwriteMode.Rename, "old!", true)]
		public void ActionOnExistingFiles(OverwriteMode mode, string expected, bool renamed)
		{
			Write(Path.Combine(Local, "f.txt"), "new");
			Write(Path.Combine(Remote, "f.txt"), "old!");
			File.SetLastWriteTimeUtc(Path.Combine(Remote, "f.txt"), DateTime.UtcNow.AddDays(-1));
			new FolderAdapter().RunTransfer(FileTransferType.Upload, Set(Local, "f.txt", SearchMode.Single), Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, mode);
			Assert.Equal(expected, File.ReadAllText(Path.Combine(Remote, "f.txt")));
			Assert.Equal(renamed, File.Exists(Path.Combine(Remote, "f (1).txt")));
		}

		[Fact]
		public void ExistingFileKeptWhenNewerOrSameSizeAndReportedWhenAsked()
		{
			Write(Path.Combine(Local, "f.txt"), "new");
			Write(Path.Combine(Remote, "f.txt"), "old");
			File.SetLastWriteTimeUtc(Path.Combine(Local, "f.txt"), DateTime.UtcNow.AddDays(-1));
			var set = Set(Local, "f.txt", SearchMode.Single);
			var engine = new FolderAdapter();
			engine.RunTransfer(FileTransferType.Upload, set, Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.OverwriteIfOlder);
			engine.RunTransfer(FileTransferType.Upload, set, Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.OverwriteIfDifferentSize);
			Assert.Equal("old", File.ReadAllText(Path.Combine(Remote, "f.txt")));

			// No handler: ThrowException fails the item; a handler's Overwrite answer overwrites.
			Assert.Throws<BatchItemException>(() => engine.RunTransfer(FileTransferType.Upload, set, Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException));
			engine.ProblemDetected += (s, e) => { Assert.Equal(FileTransferIssueType.FileExists, e.ProblemType); e.Reaction = BatchProblemReactions.Overwrite; };
			engine.RunTransfer(FileTransferType.Upload, set, Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Equal("new", File.ReadAllText(Path.Combine(Remote, "f.txt")));
		}

		[Theory]
		[InlineData("Retry", new[] { "a.txt", "b.log" })]
		[InlineData("Skip", new[] { "b.log" })]
		[InlineData("Cancel", new string[0])]
		public void ProblemAnswers(string reaction, string[] uploaded)
		{
			var answer = Enum.Parse<BatchProblemReactions>(reaction);
			var engine = new FolderAdapter { FailuresLeft = 1 };
			int problems = 0;
			engine.ProblemDetected += (s, e) => { problems++; Assert.Equal(FileTransferIssueType.FileProcessingProblem, e.ProblemType); e.Reaction = answer; };
			Action run = () => engine.RunTransfer(FileTransferType.Upload, Set(Local, "*.*", SearchMode.Backward), Remote, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			if (answer == BatchProblemReactions.Cancel)
				Assert.Throws<OperationCanceledException>(run);
			else
				run();
			Assert.Equal(1, problems);
			Assert.Equal(uploaded, Tree(Remote));
			Assert.Equal(uploaded.Length, engine.FilesTransferred);
			if (answer == BatchProblemReactions.Skip)
			{
				// Progress events: a.txt started and skipped, b.log started and done with the totals.
				Assert.Equal(new[] { FileTransferProgressState.InitializingTransfer, FileTransferProgressState.Skipping, FileTransferProgressState.InitializingTransfer, FileTransferProgressState.TransferComplete },
					engine.Progress.Select(p => p.State));
				var last = engine.Progress.Last();
				Assert.Equal(("b.log", 2, 2, 1, 100d), (last.Item.Name, last.FilesTotal, last.FilesProcessed, last.FilesTransferred, last.TotalPercentage));
			}
		}

		[Fact]
		public void MoveDeleteAndDownloadWithTimes()
		{
			var engine = new FolderAdapter();
			engine.RunTransfer(FileTransferType.Upload, Set(Local, "sub", SearchMode.Recurse), Remote, FileCopyType.Move, FileModeMode.DeleteDirectories, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Equal(new[] { "a.txt", "b.log" }, Tree(Local));
			Assert.Equal(new[] { "sub", "sub/c.txt", "sub/deep", "sub/deep/d.txt", "sub/deep/e.log" }, Tree(Remote));

			// Download back with the remote write time restored on the local copy.
			var stamp = new DateTime(2020, 1, 2, 3, 4, 6, DateTimeKind.Utc);
			File.SetLastWriteTimeUtc(Path.Combine(Remote, "sub/c.txt"), stamp);
			engine.Restore = FileItemDateTimeType.LastWriteTime;
			engine.RunTransfer(FileTransferType.Download, Set(Remote, "sub/c.txt", SearchMode.Single), Local, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Equal(stamp, File.GetLastWriteTimeUtc(Path.Combine(Local, "sub/c.txt")));

			engine.RunTransfer(FileTransferType.Delete, Set(Remote, "sub", SearchMode.Recurse), null, FileCopyType.Copy, FileModeMode.None, LinkFollowMode.FollowLinks, OverwriteMode.ThrowException);
			Assert.Empty(Tree(Remote));
		}
	}
}
