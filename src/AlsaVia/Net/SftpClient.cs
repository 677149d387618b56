/*
 * Small state holders for SFTP work. SftpHandle wraps a byte array. StreamState pairs a stream
 * with a leave-open flag, a current index and a disposed flag. ChunkState names a region of a
 * StreamState's stream by offset and size, and has slots for a checksum and an error.
 */
using AlsaVia.FileSystem;
using System;
using System.IO;

namespace AlsaVia.Net
{
    /// <summary>
    /// An SFTP file or directory handle. Holds a reference to the array it is given; the array is not copied.
    /// </summary>
    internal class SftpHandle
    {
        private byte[] data;

        public SftpHandle(byte[] data)
        {
            this.data = data;
        }

        public byte[] Data
        {
            get { return data; }
        }
    }

    internal class StreamState
    {
        public readonly Stream BaseStream;
        public readonly bool LeaveOpen;
        public int CurrentIndex;
        public bool IsDisposed;

        public StreamState(Stream stream, bool leaveOpen)
        {
            this.BaseStream = stream;
            this.LeaveOpen = leaveOpen;
            // The index starts at -1 until one is assigned.
            this.CurrentIndex = -1;
        }
    }

    internal class ChunkState
    {
        public readonly StreamState State;
        public readonly long Offset;
        public readonly int Size;

        public uint Checksum;
        public Exception Error;

        public ChunkState(StreamState state, long offset, int size)
        {
            this.State = state;
            this.Offset = offset;
            this.Size = size;
        }
    }
}
