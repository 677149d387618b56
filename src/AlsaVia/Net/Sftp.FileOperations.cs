/*
 * Carries out single-item SFTP file operations: a pipelined download into a stream, three forms of
 * directory listing, and rename, delete, symlink, change-directory, create-directory and
 * remove-directory. Most methods follow one pattern: under syncLock they call EnsureReady, take
 * the current protocol channel and resolve paths, then make the server calls outside the lock.
 * ChangeDirectoryCore is the exception and keeps the lock for its whole run. Socket, SSH and other
 * exceptions are routed through HandleSocketException, HandleSshException and HandleException.
 * When the download or a listing gets no caller context, it creates one, registers it in
 * activeOperations and removes it in a finally block; the context's IsActive flag is checked
 * during the work to abort it. The listing methods share ResolveSingleFile to tell a file from a
 * directory, and FilterListItem to apply the filter, the abort check and the item-received event.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;
using System.Text.RegularExpressions;
using System.Runtime;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;

namespace AlsaVia.Net
{
	/// <summary>
	/// A class used to access SSH File Transfer Protocol (SFTP) servers.
	/// </summary>
	public partial class Sftp : NetConnection, IDisposable, IFtpClient
	{
		#region Private methods - Download/DownloadCore

		/// <summary>
		/// Reads remotePath from offset into output and returns the number of bytes received. A
		/// non-negative length caps the range, and a negative length reads to end of file. A null
		/// context is replaced by a private one that is registered in activeOperations for the
		/// length of the call.
		/// </summary>
		private long DownloadToStream(ChannelContext context, string remotePath, Stream output, long offset, long length, TransferContext transfer)
		{
			// Counts bytes actually received. It goes into the abort and protocol exceptions and
			// is added to BytesProcessed on success.
			long bytesTransferred = 0L;
			// Set only just before the successful return, so the outer finally updates the
			// counters and raises TransferComplete only for completed downloads.
			bool completed = false;
			try
			{
				SftpChannel channel;
				bool ownsContext = false;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					if (context == null)
					{
						ownsContext = true;
						context = new ChannelContext(null);
						activeOperations.Add(context);
					}
					// Path resolution and the context registration happen under the same lock as
					// EnsureReady, so both see the connection state that was checked.
					remotePath = CreatePathString(remotePath, true);
					transfer.RemotePath = remotePath;
				}
				int queueLength;
				// queueLength is how many read requests may be in flight at once; 0 makes the loop
				// wait for each reply before sending the next request.
				if (!settings.DisableTransferQueue)
				{
					queueLength = settings.DownloadQueueLength;
				}
				else
				{
					queueLength = 0;
					WriteLog(LogLevel.Info, "Info", "Request queuing disabled.");
				}
				// Text conversion is applied only for an ASCII transfer type on a Unix server;
				// every other combination streams bytes unchanged.
				bool asciiMode = transferType == SftpTransferType.Ascii && serverType == SftpServerType.Unix;
				StreamState state = new StreamState(output, asciiMode);
				// Holds each request's ChunkState in send order; replies are taken FIFO, so the
				// dequeued chunks have increasing offsets.
				Queue pending = new Queue();
				// Working depth: it drops to 0 after a short reply and returns to queueLength
				// after the next non-empty reply.
				int queueDepth = queueLength;
				// outOfSyncCount counts short replies over the whole download; emptyReadCount
				// counts consecutive zero-byte replies and is reset by any non-empty one.
				int outOfSyncCount = 0;
				int emptyReadCount = 0;
				long progressBytes = 0L;
				int progressTick = Environment.TickCount;
				long progressMark = 0L;
				SftpOpenFlags openFlags = SftpOpenFlags.Read;
				if (settings.UseReadWriteModeForDownloads)
				{
					openFlags |= SftpOpenFlags.Write;
				}
				SftpHandle handle = channel.OpenHandle(remotePath, openFlags, true, context);
				long fileLength = -1L;
				// A single operation asks the server for the size, and only when sizes can be
				// queried and percentages are enabled; a batch item already carries its length.
				if (transfer.IsForSingleOperation)
				{
					if (CanQueryFileSize && !settings.DisableProgressPercentage)
					{
						SftpItem sftpItem = channel.Stat(handle, SftpAttributeFlags.Size, false, context);
						if (sftpItem != null)
						{
							fileLength = sftpItem.Length;
							((SizedItem)transfer.Item).SetLength(fileLength);
						}
					}
				}
				else
				{
					fileLength = transfer.Item.Length;
				}
				// Trims the known size to the requested range. Example: a 10000-byte file at
				// offset 2000 gives 8000, and length 5000 cuts that to 5000. Offset 12000 gives
				// -2000, which becomes -1 (unknown).
				if (fileLength >= 0L)
				{
					fileLength -= offset;
					if (fileLength < 0L)
					{
						fileLength = -1L;
					}
					else if (length >= 0L)
					{
						fileLength = Math.Min(fileLength, length);
					}
				}
				transfer.CurrentFileBytesTotal = fileLength;
				if (transfer.IsForSingleOperation)
				{
					transfer.BytesTotal = fileLength;
					transfer.UserState = context.Context;
					RaiseTransferProgressChanged(FileTransferProgressState.InitializingTransfer, transfer, context);
				}
				UpdateTransferProgress(SftpTransferState.Downloading, false, 0L, transfer, ref progressMark, ref progressBytes, ref progressTick, context);
				try
				{
					long startOffset = offset;
					// Each pass either sends one more request, continuing while fewer than
					// queueDepth are outstanding, or waits for the oldest reply.
					while (true)
					{
						int bufferSize = settings.DownloadBufferSize;
						// A small positive channel buffer caps the request size. Example:
						// channelBufferSize 64 gives at most 64*256 = 16384 bytes per read.
						if (channelBufferSize > 0 && channelBufferSize < 1024)
						{
							bufferSize = Math.Min(bufferSize, channelBufferSize * 256);
						}
						lock (syncLock)
						{
							// When the context's IsActive flag is set, the StreamState is marked
							// disposed and the download stops with OperationAborted and the bytes
							// received so far.
							if (context.IsActive)
							{
								WriteLog(LogLevel.Info, "Info", "Aborting operation.");
								state.IsDisposed = true;
								throw new SftpException("The operation was aborted.", null, SftpExceptionStatus.OperationAborted, bytesTransferred);
							}
						}
						int chunkSize;
						// Example: startOffset 100, length 50000, buffer 32768. The first request
						// is 32768 bytes, the second 17232, then 0, so nothing more is requested.
						if (length >= 0L)
						{
							long remaining = startOffset + length - offset;
							chunkSize = (int)Math.Min(remaining, (long)bufferSize);
						}
						else
						{
							chunkSize = bufferSize;
						}
						int outstanding = pending.Count;
						// A chunkSize of 0 means the whole range has been requested; later passes
						// only collect replies until pending is empty.
						if (chunkSize > 0)
						{
							ChunkState request = new ChunkState(state, offset, chunkSize);
							channel.BeginRead(handle, offset, chunkSize, request, context);
							pending.Enqueue(request);
							outstanding++;
							offset += chunkSize;
							// Example with queue depth 4 and 32768-byte chunks: reads at 0, 32768,
							// 65536 and 98304 are sent before the first wait. After that, each
							// reply collected lets one new request go out.
							if (outstanding < queueDepth)
							{
								continue;
							}
						}
						bool finished = false;
						ChunkState chunk;
						int received;
						if (outstanding > 0)
						{
							chunk = (ChunkState)pending.Dequeue();
							// A null count from GetReadCount is taken as end of file and finishes
							// the download; a count of 0 is an empty reply and is tolerated up to
							// a limit.
							int? readCount = channel.GetReadCount(chunk.Checksum, context);
							if (chunk.Error != null)
							{
								throw chunk.Error;
							}
							if (readCount.HasValue)
							{
								received = readCount.Value;
								if (received > 0)
								{
									emptyReadCount = 0;
									queueDepth = queueLength;
								}
								else
								{
									emptyReadCount++;
									// The ninth consecutive empty reply ends the download as a
									// protocol violation, which prevents an endless loop at the
									// same offset.
									if (emptyReadCount > 8)
									{
										WriteLog(LogLevel.Info, "Info", "Server is unable to read a block of data at offset {1}.", chunk.Size, chunk.Offset);
										state.IsDisposed = true;
										throw new SftpException("Unable to read file data", null, SftpExceptionStatus.ServerProtocolViolation, bytesTransferred);
									}
								}
							}
							else
							{
								received = 0;
								finished = true;
							}
						}
						else
						{
							// Nothing is outstanding and nothing is left to request, so the range
							// is complete.
							finished = true;
							chunk = null;
							received = 0;
						}
						bytesTransferred += received;
						// Progress is reported once per collected reply; the finished flag lets
						// the final report be marked as the last one.
						UpdateTransferProgress(SftpTransferState.Downloading, finished, bytesTransferred, transfer, ref progressMark, ref progressBytes, ref progressTick, context);
						if (chunk != null)
						{
							if (chunk.Error != null)
							{
								throw chunk.Error;
							}
							// A short reply moves the read position back. Example: a 32768-byte
							// request at 32768 returns 10000, so offset becomes 42768, and
							// requests already sent past that point are collected and then resent
							// from there.
							if (chunk.Size != received)
							{
								// With queueDepth 0, the next request is awaited on its own. After
								// more than four short replies, queueLength is set to 0 as well,
								// so the depth no longer comes back.
								if (!finished && queueDepth > 0)
								{
									queueDepth = 0;
									outOfSyncCount++;
									if (outOfSyncCount > 4)
									{
										WriteLog(LogLevel.Info, "Info", "Out of sync. Disabling transfer queue.");
										queueLength = 0;
									}
								}
								offset = chunk.Offset + received;
								// The StreamState is flagged as disposed while the replies already
								// sent are collected, and the flag is cleared again before
								// requests resume from the rewound offset.
								if (pending.Count > 0)
								{
									state.IsDisposed = true;
									bool firstDiscarded = true;
									WriteLog(LogLevel.Info, "Info", "Waiting for {0} outstanding read requests to arrive.", pending.Count);
									while (pending.Count > 0)
									{
										chunk = (ChunkState)pending.Dequeue();
										int? discardedCount = channel.GetReadCount(chunk.Checksum, context);
										// If the first collected reply is end of file, the
										// download is marked finished and a final progress report
										// is raised. The remaining replies are still drained
										// before the return.
										if (firstDiscarded && !discardedCount.HasValue)
										{
											finished = true;
											UpdateTransferProgress(SftpTransferState.Downloading, true, bytesTransferred, transfer, ref progressMark, ref progressBytes, ref progressTick, context);
										}
										firstDiscarded = false;
										if (chunk.Error != null)
										{
											throw chunk.Error;
										}
									}
									WriteLog(LogLevel.Info, "Info", "Requests arrived.");
								}
								state.IsDisposed = false;
							}
						}
						if (finished)
						{
							completed = true;
							return bytesTransferred;
						}
					}
				}
				finally
				{
					// Runs on success and on failure: it unregisters a context the method created,
					// drains replies still pending and then closes the remote handle.
					if (ownsContext)
					{
						lock (syncLock)
						{
							activeOperations.Remove(context);
						}
					}
					// Collects leftover replies, for example after an exception in the loop,
					// before the handle is closed, so no read on the handle is left unanswered.
					if (pending.Count > 0)
					{
						WriteLog(LogLevel.Info, "Info", "Waiting for {0} outstanding read requests to arrive.", pending.Count);
						while (pending.Count > 0)
						{
							ChunkState leftover = (ChunkState)pending.Dequeue();
							channel.GetReadCount(leftover.Checksum, context);
						}
						WriteLog(LogLevel.Info, "Info", "Requests arrived.");
					}
					channel.CloseHandle(handle, true, context);
				}
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
			finally
			{
				// The file and byte counters and the TransferComplete event apply only to a
				// single-operation download that reached its return.
				if (completed && transfer.IsForSingleOperation)
				{
					transfer.FilesProcessed++;
					transfer.FilesTransferred++;
					transfer.BytesProcessed += bytesTransferred;
					RaiseTransferProgressChanged(FileTransferProgressState.TransferComplete, transfer, context);
				}
			}
		}

		#endregion

		#region Private methods - Rename/RenameCore

		/// <summary>
		/// Renames a specified file on the server.
		/// </summary>
		/// <param name="fromPath">The path of the item to be renamed.</param>
		/// <param name="toPath">The new path and name for the file.</param>
		[AsyncPattern]
		public void Rename(string fromPath, string toPath)
		{
			ValidatePath(fromPath, "fromPath", invalidPathChars);
			ValidatePath(toPath, "toPath", invalidPathChars);
			RenameCore(fromPath, toPath, null);
		}

		/// <summary>
		/// Both paths are resolved under the lock; the UsePosixRename setting is passed through to
		/// the channel's rename request.
		/// </summary>
		private void RenameCore(string fromPath, string toPath, ChannelContext context)
		{
			try
			{
				SftpChannel channel;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					fromPath = CreatePathString(fromPath, true);
					toPath = CreatePathString(toPath, true);
				}
				channel.Rename(fromPath, toPath, settings.UsePosixRename, context);
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
		}

		#endregion

		#region Private methods - LowLevelList

		/// <summary>
		/// Returns null with an open handle when path opens as a directory, or returns the stat
		/// item with a null handle when it is a plain file. Any other case throws. The caller must
		/// close a non-null handle.
		/// </summary>
		private SftpItem ResolveSingleFile(SftpChannel channel, string path, Regex filter, out SftpHandle handle, ChannelContext context)
		{
			// For servers that need canonical paths, the server's result for the path replaces it
			// when one is returned; DisableRealPathWorkaround turns this off.
			if (serverVariant == ServerVariant.RequiresCanonicalPaths && !Settings.DisableRealPathWorkaround)
			{
				string text = channel.ReadLink(path, false, context);
				if (text != null)
				{
					path = text;
				}
			}
			handle = channel.OpenDirectory(path, false, out SftpStatusPacket status, context);
			if (handle != null)
			{
				return null;
			}
			SftpItem sftpItem;
			// The plain-file result is allowed only when no filter is given. A failed stat, a
			// non-file or a filter throws with the status from the failed directory open, not from
			// the stat.
			if (filter != null || (sftpItem = channel.StatPath(path, true, false, false, SftpAttributeFlags.None, out SftpStatusPacket _, context)) == null || !sftpItem.IsFile)
			{
				throw new SftpException(status);
			}
			return sftpItem;
		}

		/// <summary>
		/// Returns false when an item-received handler aborts the listing; ignored tells the caller
		/// to leave the item out. A set IsActive flag on the context throws OperationAborted
		/// instead.
		/// </summary>
		private bool FilterListItem(out bool ignored, SftpItem item, string line, ChannelContext context, Regex filter)
		{
			if (context != null)
			{
				lock (syncLock)
				{
					if (context.IsActive)
					{
						WriteLog(LogLevel.Info, "Info", "Aborting operation.");
						throw new SftpException("The operation was aborted.", SftpExceptionStatus.OperationAborted);
					}
				}
			}
			// Attributes are finished here first, so the filter and the event handlers see the
			// item's final name and type.
			item.ApplyAttributeUpdate(serverVariant, Settings.TreatUnknownItemsAsFiles);
			string name = item.Name;
			// An item rejected by the filter is ignored without raising the item-received event.
			if (filter != null && !filter.IsMatch(name))
			{
				ignored = true;
				return true;
			}
			if (HasItemReceivedListeners)
			{
				SftpListItemReceivedEventArgs e = new SftpListItemReceivedEventArgs(line, item);
				RaiseListItemReceived(e, context);
				// Handlers may both exclude the item and stop the listing; the item's ignored
				// state is set before the abort is reported.
				ignored = e.Ignored;
				if (e.Aborted)
				{
					return false;
				}
			}
			else
			{
				ignored = false;
			}
			return true;
		}

		/// <summary>
		/// Lists path as a collection of items, or as a one-item collection when path is a plain
		/// file. A null path lists currentDirectory as stored, without passing it through
		/// CreatePathString.
		/// </summary>
		internal SftpItemCollection ListDirectory(string path, Regex filter, ChannelContext context, TransferContext transfer)
		{
			string originalPath = path;
			bool succeeded = false;
			bool raiseEvents = false;
			try
			{
				SftpChannel channel;
				bool ownsContext = false;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					if (context == null)
					{
						ownsContext = true;
						context = new ChannelContext(null);
						activeOperations.Add(context);
					}
					if (path == null)
					{
						path = currentDirectory;
					}
					else
					{
						path = CreatePathString(path, true);
					}
					transfer.RemotePath = path;
				}
				// For a single operation, the start events are raised first and the matching
				// retrieved or failed events in the outer finally, so each start is paired with an
				// outcome.
				if (transfer.IsForSingleOperation)
				{
					raiseEvents = true;
					transfer.UserState = context.Context;
					RaiseTraversing(DirectoryScanningState.StartRecursing, transfer, context);
					RaiseMultiFileTransferProgress(SftpBatchTransferOperation.HierarchyRetrievalStarted, transfer, context);
					RaiseTraversing(DirectoryScanningState.StartRecursing, transfer, context);
					RaiseMultiFileTransferProgress(SftpBatchTransferOperation.DirectoryRetrievalStarted, transfer, context);
				}
				SftpItemCollection sftpItemCollection = new SftpItemCollection();
				SftpItem sftpItem = ResolveSingleFile(channel, path, filter, out SftpHandle handle, context);
				if (handle == null)
				{
					if (sftpItem != null)
					{
						// The single-file item is named from the caller's path, or "." when that
						// is null. It is filtered with a null filter, because ResolveSingleFile
						// already refuses a file when a filter is given.
						sftpItem.SetPathAndParseFileName(originalPath ?? ".", serverType);
						FilterListItem(out bool ignored, sftpItem, sftpItem.LongName, context, null);
						if (!ignored)
						{
							sftpItemCollection.AddIfAbsent(sftpItem);
							// Only non-directory items count toward FilesTotal, and only positive
							// lengths are added to BytesTotal.
							if (transfer.IsForSingleOperation && !sftpItem.IsDirectory)
							{
								transfer.FilesTotal++;
								if (sftpItem.Length > 0L)
								{
									transfer.BytesTotal += sftpItem.Length;
								}
							}
						}
					}
				}
				else
				{
					try
					{
						bool continueListing = true;
						// ReadDirectory returns batches until it returns null at the end of the
						// listing; an abort from FilterListItem also ends the outer loop through
						// continueListing.
						while (continueListing)
						{
							SftpItem[] array = channel.ReadDirectory(handle, context);
							if (array == null)
							{
								break;
							}
							for (int i = 0; i < array.Length; i++)
							{
								sftpItem = array[i];
								// The self and parent entries are skipped before filtering and
								// never reach the collection or the event.
								if (sftpItem.Name == "." || sftpItem.Name == "..")
								{
									continue;
								}
								// Full paths are built from the caller's original path, so results
								// stay relative to the path as it was given.
								sftpItem.ResolveFullPath(originalPath, serverType, serverVariant);
								continueListing = FilterListItem(out bool ignored, sftpItem, sftpItem.LongName, context, filter);
								if (!ignored)
								{
									sftpItemCollection.AddIfAbsent(sftpItem);
									if (transfer.IsForSingleOperation && !sftpItem.IsDirectory)
									{
										transfer.FilesTotal++;
										if (sftpItem.Length > 0L)
										{
											transfer.BytesTotal += sftpItem.Length;
										}
									}
								}
								if (!continueListing)
								{
									break;
								}
							}
						}
						succeeded = true;
						return sftpItemCollection;
					}
					finally
					{
						if (ownsContext)
						{
							lock (syncLock)
							{
								activeOperations.Remove(context);
							}
						}
						channel.CloseHandle(handle, true, context);
					}
				}
				succeeded = true;
				return sftpItemCollection;
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
			finally
			{
				// Only callers that raised the start events get the closing pair: retrieved events
				// on success, failed events when any exception left the method.
				if (raiseEvents)
				{
					if (succeeded)
					{
						RaiseTraversing(DirectoryScanningState.RecurseBackward, transfer, context);
						RaiseMultiFileTransferProgress(SftpBatchTransferOperation.DirectoryRetrieved, transfer, context);
						RaiseTraversing(DirectoryScanningState.Success, transfer, context);
						RaiseMultiFileTransferProgress(SftpBatchTransferOperation.HierarchyRetrieved, transfer, context);
					}
					else
					{
						RaiseMultiFileTransferProgress(SftpBatchTransferOperation.DirectoryRetrievalFailed, transfer, context);
						RaiseMultiFileTransferProgress(SftpBatchTransferOperation.HierarchyRetrievalFailed, transfer, context);
					}
				}
			}
		}

		#endregion

		#region Private methods - LowLevelGetRawList

		/// <summary>
		/// Returns one formatted long-listing line per kept directory entry. A path that is a plain
		/// file throws, because this form needs an open directory handle.
		/// </summary>
		internal string[] GetRawListing(string path, Regex filter, ChannelContext context)
		{
			string originalPath = path;
			try
			{
				SftpChannel channel;
				bool ownsContext = false;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					if (context == null)
					{
						ownsContext = true;
						context = new ChannelContext(null);
						activeOperations.Add(context);
					}
					if (path == null)
					{
						path = currentDirectory;
					}
					else
					{
						path = CreatePathString(path, true);
					}
				}
				SftpItem sftpItem = ResolveSingleFile(channel, path, filter, out SftpHandle handle, context);
				if (handle == null)
				{
					throw new SftpException("Server doesn't support retrieving GetRawList for single file, use GetInfo method instead.", SftpExceptionStatus.UnclassifiableError);
				}
				try
				{
					ArrayList arrayList = new ArrayList();
					bool continueListing = true;
					// A single reference time is used for every line, so all entries are formatted
					// against the same moment.
					DateTime now = DateTime.Now;
					while (continueListing)
					{
						SftpItem[] array = channel.ReadDirectory(handle, context);
						if (array == null)
						{
							break;
						}
						for (int i = 0; i < array.Length; i++)
						{
							sftpItem = array[i];
							if (sftpItem.Name == "." || sftpItem.Name == "..")
							{
								continue;
							}
							sftpItem.ResolveFullPath(originalPath, serverType, serverVariant);
							// The formatted line, not the server's own long name, is what the
							// item-received event sees and what is returned.
							string text = sftpItem.FormatLongName(now);
							continueListing = FilterListItem(out bool ignored, sftpItem, text, context, filter);
							if (!ignored)
							{
								arrayList.Add(text);
							}
							if (!continueListing)
							{
								break;
							}
						}
					}
					return (string[])arrayList.ToArray(typeof(string));
				}
				finally
				{
					if (ownsContext)
					{
						lock (syncLock)
						{
							activeOperations.Remove(context);
						}
					}
					channel.CloseHandle(handle, true, context);
				}
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
		}

		#endregion

		#region Private methods - LowLevelNameList

		/// <summary>
		/// Returns the names of the kept entries. For a plain file it returns that file's name, or
		/// an empty array when an item-received handler ignores it.
		/// </summary>
		internal string[] GetNameListing(string path, Regex filter, ChannelContext context)
		{
			string originalPath = path;
			try
			{
				SftpChannel channel;
				bool ownsContext = false;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					if (context == null)
					{
						ownsContext = true;
						context = new ChannelContext(null);
						activeOperations.Add(context);
					}
					if (path == null)
					{
						path = currentDirectory;
					}
					else
					{
						path = CreatePathString(path, true);
					}
				}
				SftpItem sftpItem = ResolveSingleFile(channel, path, filter, out SftpHandle handle, context);
				if (handle == null)
				{
					if (sftpItem != null)
					{
						sftpItem.SetPathAndParseFileName(originalPath ?? ".", serverType);
						// The single-file name comes from the caller's path, or "." when that is
						// null, before the event decides whether the name is kept.
						FilterListItem(out bool ignored, sftpItem, sftpItem.Name, context, null);
						return ignored ? new string[0] : new string[1]
						{
							sftpItem.Name
						};
					}
					return new string[0];
				}
				try
				{
					ArrayList arrayList = new ArrayList();
					bool continueListing = true;
					while (continueListing)
					{
						SftpItem[] array = channel.ReadDirectory(handle, context);
						if (array == null)
						{
							break;
						}
						for (int i = 0; i < array.Length; i++)
						{
							sftpItem = array[i];
							if (sftpItem.Name == "." || sftpItem.Name == "..")
							{
								continue;
							}
							sftpItem.ResolveFullPath(originalPath, serverType, serverVariant);
							// Only item names are collected, so entries with the same name in
							// different batches appear once for each entry.
							continueListing = FilterListItem(out bool ignored, sftpItem, sftpItem.Name, context, filter);
							if (!ignored)
							{
								arrayList.Add(sftpItem.Name);
							}
							if (!continueListing)
							{
								break;
							}
						}
					}
					return (string[])arrayList.ToArray(typeof(string));
				}
				finally
				{
					if (ownsContext)
					{
						lock (syncLock)
						{
							activeOperations.Remove(context);
						}
					}
					channel.CloseHandle(handle, true, context);
				}
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
		}

		#endregion

		#region Private methods - RemoveFile

		/// <summary>
		/// Removes the specified file from the server.
		/// </summary>
		/// <param name="remotePath">The path of the file to remove.</param>
		[AsyncPattern]
		public void DeleteFile(string remotePath)
		{
			// A fresh remote entry context makes this a single operation, so start and success
			// events are raised.
			ValidateRemotePath(remotePath);
			DeleteFileCore(null, remotePath, CreateRemoteEntry(remotePath));
		}

		/// <summary>
		/// Resolves the path and raises StartFile before the server call. Success is raised only
		/// on success.
		/// </summary>
		internal void DeleteFileCore(ChannelContext context, string remotePath, TransferContext transfer)
		{
			// Set only after the server call returns, so the counters and the Success event are
			// skipped when that call throws.
			bool deleted = false;
			try
			{
				SftpChannel channel;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					remotePath = CreatePathString(remotePath, true);
					transfer.RemotePath = remotePath;
				}
				if (transfer.IsForSingleOperation)
				{
					// UserState is taken from the caller's context when there is one, otherwise it
					// is null.
					transfer.UserState = ((context == null) ? null : context.Context);
					RaiseDeleteProgressChanged(DeleteProgressState.StartFile, transfer, context);
				}
				channel.MakeDirectory(remotePath, context);
				deleted = true;
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
			finally
			{
				if (deleted && transfer.IsForSingleOperation)
				{
					transfer.FilesProcessed++;
					transfer.FilesTransferred++;
					RaiseDeleteProgressChanged(DeleteProgressState.Success, transfer, context);
				}
			}
		}

		#endregion

		#region Private methods - Delete/DeleteCore

		/// <summary>
		/// Removes the specified file or directory from the server.
		/// </summary>
		/// <param name="remotePath">The path of the source to remove.</param>
		/// <param name="traversalMode">Directory traversal mode to use.</param>
		[AsyncPattern]
		public void Delete(string remotePath, SearchMode traversalMode)
		{
			// The search mode and the separators in the path are validated before the request is
			// built; the path is split using this connection's separators.
			ValidateRemotePath(remotePath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
			WriteLog(LogLevel.Debug, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
			// Deletion runs through the common batch transfer engine; the copy type, file mode and
			// overwrite values are fixed because a delete uses none of them.
			TransferFiles(FileTransferType.Delete, null, new TransferRequest(GetPathSeparators(), remotePath, traversalMode, FileTransferType.Delete, false), null, FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode, OverwriteMode.Skip);
		}

		/// <summary>
		/// Removes the specified files or directories from the server.
		/// </summary>
		/// <param name="set">File set to use.</param>
		/// <exception cref="ArgumentNullException"><paramref name="set"/> is a null reference</exception>
		[AsyncPattern]
		public void Delete(TransferFileList set)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}
			WriteLog(LogLevel.Debug, "Batch", "Calling Delete(FileSet = '{0}').", set.BasePath);
			// The file set supplies its own base path and entries; only the base path is logged.
			TransferFiles(FileTransferType.Delete, null, new TransferRequest(set), null, FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode, OverwriteMode.Skip);
		}

		#endregion

		#region Private methods - CreateSymlink

		/// <summary>
		/// Creates a symlink to an existing file.
		/// </summary>
		/// <param name="newLinkPath">The symlink name.</param>
		/// <param name="existingPath">The existing path.</param>
		[AsyncPattern]
		public void CreateSymlink(string newLinkPath, string existingPath)
		{
			ValidatePath(newLinkPath, "newLinkPath", invalidPathChars);
			ValidatePath(existingPath, "existingPath", invalidPathChars);
			CreateSymlinkCore(newLinkPath, existingPath, null);
		}

		/// <summary>
		/// Both paths are resolved under the lock, then sent to the channel in link-then-target
		/// order.
		/// </summary>
		private void CreateSymlinkCore(string newLinkPath, string existingPath, ChannelContext context)
		{
			try
			{
				SftpChannel channel;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					newLinkPath = CreatePathString(newLinkPath, true);
					existingPath = CreatePathString(existingPath, true);
				}
				channel.SendExtended(newLinkPath, existingPath, context);
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
		}

		#endregion

		#region Private methods - ChangeDirectory

		/// <summary>
		/// Changes the current directory on the server.
		/// </summary>
		/// <param name="remotePath">The new working directory.</param>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is a null reference</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> contains invalid characters</exception>
		[AsyncPattern]
		public void ChangeDirectory(string remotePath)
		{
			if (remotePath == null)
			{
				throw new ArgumentNullException("remotePath", "Path cannot be null.");
			}
			// Rejects a path containing invalidPathChars before any server call.
			if (remotePath.IndexOfAny(invalidPathChars) >= 0)
			{
				throw new ArgumentException("Illegal characters in path.", "remotePath");
			}
			ChangeDirectoryCore(remotePath, null);
		}

		/// <summary>
		/// Keeps syncLock for the whole check, including the server calls, so currentDirectory is
		/// replaced only once the new path is confirmed as a directory.
		/// </summary>
		private void ChangeDirectoryCore(string remotePath, ChannelContext context)
		{
			try
			{
				lock (syncLock)
				{
					EnsureReady();
					// "." leaves the directory unchanged without any server call, though
					// EnsureReady still runs.
					if (remotePath == ".")
					{
						return;
					}
					remotePath = CreatePathString(remotePath, true);
					// Canonical-path servers get trailing slashes removed, for example
					// "/home/user/" becomes "/home/user" and "///" becomes "/". Other servers get
					// one added, for example "/home/user" becomes "/home/user/".
					if (serverVariant == ServerVariant.RequiresCanonicalPaths)
					{
						remotePath = remotePath.TrimEnd('/');
						if (remotePath.Length == 0)
						{
							remotePath = "/";
						}
					}
					else if (!remotePath.EndsWith("/", StringComparison.Ordinal))
					{
						remotePath += "/";
					}
					remotePath = ResolveRealPath(remotePath, context);
					SftpItem sftpItem = protocol.StatPath(remotePath, true, false, true, SftpAttributeFlags.None, out SftpStatusPacket status, context);
					if (sftpItem == null)
					{
						// For servers whose stat is unreliable, success in opening the path as a
						// directory is taken as proof that it exists; the probe handle is closed
						// at once. DisableFxpStatWorkaround turns the probe off.
						if ((serverVariant == ServerVariant.StatUnreliable || serverVariant == ServerVariant.StatUnreliableLegacy) && !Settings.DisableFxpStatWorkaround)
						{
							WriteLog(LogLevel.Info, "Info", "Trying SSH_FXP_STAT problem workaround.");
							SftpHandle handle = protocol.OpenDirectory(remotePath, false, out SftpStatusPacket _, context);
							if (handle == null)
							{
								throw new SftpException(status);
							}
							protocol.CloseHandle(handle, false, context);
						}
						else
						{
							// Status 2 is the SFTP no-such-file code, and it is reported with a
							// directory-specific message.
							if (status.StatusCode == 2)
							{
								throw new SftpException(status.StatusCode, "No such directory.");
							}
							throw new SftpException(status);
						}
					}
					else if (!sftpItem.IsDirectory)
					{
						// A path that exists but is not a directory is reported with the same code
						// 2 as a missing directory.
						throw new SftpException(2u, "No such directory.");
					}
					currentDirectory = remotePath;
				}
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
		}

		#endregion

		#region Private methods - CreateDirectory

		/// <summary>
		/// Creates a new directory on the server.
		/// </summary>
		/// <param name="remotePath">The name of the directory to create.</param>
		/// <returns>The full path of the newly created directory.</returns>
		[AsyncPattern]
		public string CreateDirectory(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return CreateDirectoryCore(remotePath, null);
		}

		/// <summary>
		/// Joins a relative path onto currentDirectory by hand and returns the server's resolved
		/// form of the result.
		/// </summary>
		private string CreateDirectoryCore(string remotePath, ChannelContext context)
		{
			try
			{
				SftpChannel channel;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					// Example: "docs" with currentDirectory "/home/" gives "/home/docs", and with
					// "/home" also gives "/home/docs". An absolute path is used as given.
					if (!remotePath.StartsWith("/", StringComparison.Ordinal))
					{
						if (currentDirectory.EndsWith("/", StringComparison.Ordinal))
						{
							remotePath = currentDirectory + remotePath;
						}
						else
						{
							remotePath = currentDirectory + '/' + remotePath;
						}
					}
				}
				channel.CreateSymlink(remotePath, context);
				// The returned path is the server's resolution of the joined path, not the joined
				// string itself.
				return ResolveRealPath(remotePath, context);
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
		}

		#endregion

		#region Private methods - RemoveDirectory

		/// <summary>
		/// Removes the specified directory from the server.
		/// </summary>
		/// <param name="remotePath">The path of the directory to remove.</param>
		[AsyncPattern]
		public void RemoveDirectory(string remotePath)
		{
			ValidateRemotePath(remotePath);
			// A fresh remote entry context makes this a single operation, so start and success
			// events are raised.
			RemoveDirectoryCore(null, remotePath, CreateRemoteEntry(remotePath));
		}

		/// <summary>
		/// StartDirectoryBackward is raised before the server call. Success is raised only after
		/// success.
		/// </summary>
		internal void RemoveDirectoryCore(ChannelContext context, string remotePath, TransferContext transfer)
		{
			// Set only after the server call returns, so the counters and the Success event are
			// skipped when that call throws.
			bool removed = false;
			try
			{
				SftpChannel channel;
				lock (syncLock)
				{
					EnsureReady();
					channel = protocol;
					remotePath = CreatePathString(remotePath, true);
					transfer.RemotePath = remotePath;
				}
				if (transfer.IsForSingleOperation)
				{
					// UserState is taken from the caller's context when there is one, otherwise it
					// is null.
					transfer.UserState = ((context == null) ? null : context.Context);
					RaiseDeleteProgressChanged(DeleteProgressState.StartDirectoryBackward, transfer, context);
				}
				channel.RemoveDirectory(remotePath, context);
				removed = true;
			}
			catch (SocketException ex)
			{
				throw HandleSocketException(ex, context);
			}
			catch (SshException ex2)
			{
				throw HandleSshException(ex2, context);
			}
			catch (Exception e)
			{
				HandleException(e);
				throw;
			}
			finally
			{
				if (removed && transfer.IsForSingleOperation)
				{
					transfer.FilesProcessed++;
					transfer.FilesTransferred++;
					RaiseDeleteProgressChanged(DeleteProgressState.Success, transfer, context);
				}
			}
		}

		#endregion
	}
}
