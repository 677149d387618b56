using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using AlsaVia.Net;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// What FTP, SFTP and FileTransferClient share: one client interface over either protocol.
	/// </summary>
	public interface IFtpClient
	{
		IVerboseLogger LogWriter { get; set; }
		string UserName { get; }
		string ServerName { get; }
		int ServerPort { get; }
		bool IsConnected { get; }
		bool IsAuthenticated { get; }
		IFtpClientSettings Settings { get; }
		Encoding Encoding { get; set; }
		int MaxDownloadSpeed { get; set; }
		int MaxUploadSpeed { get; set; }
		int Timeout { get; set; }
		TransferType TransferType { get; set; }

		event EventHandler<FileTransferIssueEventArgs> FileTransferIssue;
		event EventHandler<DirectoryTraversingEventArgs> Traversing;
		event EventHandler<FileTransferProgressEventArgs> TransferProgressChanged;
		event EventHandler<DeleteProgressChangedEventArgs> DeleteProgressChanged;
		event EventHandler<ListRemoteItemEventArgs> ListItemReceived;

		void Login(string userName, string password);
		Task LoginAsync(string userName, string password, object state = null);
		void Disconnect();
		Task DisconnectAsync(object state = null);
		void Abort();
		void CheckConnectionState();
		void KeepAlive();
		Task KeepAliveAsync(object state = null);

		string GetCurrentDirectory();
		Task<string> GetCurrentDirectoryAsync(object state = null);
		void ChangeDirectory(string remotePath);
		Task ChangeDirectoryAsync(string remotePath, object state = null);
		string CreateDirectory(string remotePath);
		Task<string> CreateDirectoryAsync(string remotePath, object state = null);
		void RemoveDirectory(string remotePath);
		Task RemoveDirectoryAsync(string remotePath, object state = null);
		bool DirectoryExists(string remotePath);
		Task<bool> DirectoryExistsAsync(string remotePath, object state = null);
		bool FileExists(string remotePath);
		Task<bool> FileExistsAsync(string remotePath, object state = null);
		void Rename(string fromPath, string toPath);
		Task RenameAsync(string fromPath, string toPath, object state = null);
		void DeleteFile(string remotePath);
		Task DeleteFileAsync(string remotePath, object state = null);
		void Delete(string remotePath, SearchMode traversalMode);
		void Delete(TransferFileList set);
		Task DeleteAsync(string remotePath, SearchMode traversalMode, object state = null);
		Task DeleteAsync(TransferFileList set, object state = null);
		DateTime GetFileDateTime(string remotePath);
		Task<DateTime> GetFileDateTimeAsync(string remotePath, object state = null);
		void SetFileDateTime(string remotePath, DateTime newDateTime);
		Task SetFileDateTimeAsync(string remotePath, DateTime newDateTime, object state = null);
		long GetFileLength(string remotePath);
		Task<long> GetFileLengthAsync(string remotePath, object state = null);
		FileItem GetInfo(string remotePath, bool failIfNotFound);
		Task<FileItem> GetInfoAsync(string remotePath, bool failIfNotFound, object state = null);

		FileItemCollection GetList();
		FileItemCollection GetList(string arguments);
		Task<FileItemCollection> GetListAsync(object state = null);
		Task<FileItemCollection> GetListAsync(string arguments, object state = null);
		string[] GetNameList();
		string[] GetNameList(string arguments);
		Task<string[]> GetNameListAsync(object state = null);
		Task<string[]> GetNameListAsync(string arguments, object state = null);
		string[] GetRawList();
		string[] GetRawList(string arguments);
		Task<string[]> GetRawListAsync(object state = null);
		Task<string[]> GetRawListAsync(string arguments, object state = null);
		FileItemCollection GetItems(string remotePath);
		FileItemCollection GetItems(string remotePath, SearchMode traversalMode);
		FileItemCollection GetItems(TransferFileList set);
		Task<FileItemCollection> GetItemsAsync(string remotePath, SearchMode traversalMode, object state = null);
		Task<FileItemCollection> GetItemsAsync(TransferFileList set, object state = null);

		Stream GetDownloadStream(string remotePath);
		Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset);
		Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null);
		Stream GetUploadStream(string remotePath);
		Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset);
		Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null);

		long GetFile(string remotePath, Stream outputStream);
		long GetFile(string remotePath, string localPath);
		long GetFile(string remotePath, Stream outputStream, long remoteOffset);
		long GetFile(string remotePath, string localPath, long remoteOffset, long localOffset);
		Task<long> GetFileAsync(string remotePath, Stream outputStream, object state = null);
		Task<long> GetFileAsync(string remotePath, string localPath, object state = null);
		Task<long> GetFileAsync(string remotePath, Stream outputStream, long remoteOffset, object state = null);
		Task<long> GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object state = null);
		long PutFile(Stream sourceStream, string remotePath);
		long PutFile(string localPath, string remotePath);
		long PutFile(Stream sourceStream, string remotePath, long remoteOffset, long length);
		long PutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length);
		Task<long> PutFileAsync(Stream sourceStream, string remotePath, object state = null);
		Task<long> PutFileAsync(string localPath, string remotePath, object state = null);
		Task<long> PutFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, object state = null);
		Task<long> PutFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object state = null);

		void Download(string remotePath, string localDirectoryPath);
		void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode);
		void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode);
		void Download(TransferFileList set, string localDirectoryPath);
		void Download(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode);
		Task DownloadAsync(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null);
		Task DownloadAsync(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null);
		void Upload(string localPath, string remoteDirectoryPath);
		void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode);
		void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode);
		void Upload(TransferFileList set, string remoteDirectoryPath);
		void Upload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode);
		Task UploadAsync(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null);
		Task UploadAsync(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null);
	}
}
