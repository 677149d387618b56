// Stand-in for WinRT storage (Windows.Storage: ApplicationData, StorageFolder, StorageFile,
// CreationCollisionOption, FileAccessMode), which can't be had here, over System.IO; and for the
// storage members that LocalFileItem has on that platform (GetStorageFolder, GetStorageItem).
// Only the members 001's LocalStorageHelpers calls. The local folder is the current directory;
// asynchronous calls return Tasks (see Foundation.cs for AsTask).
using System;
using System.IO;
using System.Threading.Tasks;
using AlsaVia.FileSystem;
using Windows.Storage.Streams;

namespace Windows.Storage
{
	internal enum CreationCollisionOption
	{
		GenerateUniqueName = 0,
		ReplaceExisting = 1,
		FailIfExists = 2,
		OpenIfExists = 3
	}

	internal enum FileAccessMode
	{
		Read = 0,
		ReadWrite = 1
	}

	internal interface IStorageItem
	{
		string Path { get; }
	}

	internal sealed class ApplicationData
	{
		private static readonly ApplicationData current = new ApplicationData();

		public static ApplicationData Current
		{
			get { return current; }
		}

		public StorageFolder LocalFolder
		{
			get { return new StorageFolder(Directory.GetCurrentDirectory()); }
		}
	}

	internal sealed class StorageFolder : IStorageItem
	{
		private readonly string path;

		internal StorageFolder(string path)
		{
			this.path = path;
		}

		public string Path
		{
			get { return path; }
		}

		public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
		{
			return Task.Run(() =>
			{
				string target = Resolve(desiredName, options, Directory.Exists);
				Directory.CreateDirectory(target);
				return new StorageFolder(target);
			});
		}

		public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
		{
			return Task.Run(() =>
			{
				string target = Resolve(desiredName, options, File.Exists);
				if (options != CreationCollisionOption.OpenIfExists || !File.Exists(target))
					new FileStream(target, options == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.CreateNew).Dispose();
				return new StorageFile(target);
			});
		}

		// The path the new item takes, by the collision option, when an item of that name exists.
		private string Resolve(string desiredName, CreationCollisionOption options, Func<string, bool> exists)
		{
			string target = System.IO.Path.Combine(path, desiredName);
			if (!exists(target))
				return target;
			switch (options)
			{
				case CreationCollisionOption.FailIfExists:
					throw new IOException("Cannot create '" + target + "' because it already exists.");
				case CreationCollisionOption.GenerateUniqueName:
					string name = System.IO.Path.GetFileNameWithoutExtension(desiredName);
					string extension = System.IO.Path.GetExtension(desiredName);
					for (int i = 2; ; i++)
					{
						string unique = System.IO.Path.Combine(path, name + " (" + i + ")" + extension);
						if (!exists(unique))
							return unique;
					}
				default:
					return target;
			}
		}
	}

	internal sealed class StorageFile : IStorageItem
	{
		private readonly string path;

		internal StorageFile(string path)
		{
			this.path = path;
		}

		public string Path
		{
			get { return path; }
		}

		public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
		{
			return Task.Run<IRandomAccessStream>(() => new FileRandomAccessStream(
				accessMode == FileAccessMode.Read ?
					new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read) :
					new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)));
		}
	}

	/// <summary>
	/// The storage members of LocalFileItem on the WinRT platform.
	/// </summary>
	internal static class LocalFileItemStorageExtensions
	{
		// The folder that holds the item, or null if it does not exist.
		public static StorageFolder GetStorageFolder(this LocalFileItem item)
		{
			string directory = System.IO.Path.GetDirectoryName(item.Path);
			return Directory.Exists(directory) ? new StorageFolder(directory) : null;
		}

		// The item as a StorageFile or StorageFolder, or null if it does not exist.
		public static IStorageItem GetStorageItem(this LocalFileItem item)
		{
			if (File.Exists(item.Path))
				return new StorageFile(item.Path);
			if (Directory.Exists(item.Path))
				return new StorageFolder(item.Path);
			return null;
		}
	}
}
