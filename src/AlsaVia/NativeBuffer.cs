/*
 * NativeBuffer owns a block of unmanaged memory taken from Marshal.AllocHGlobal, and every
 * instance read and write goes through Marshal at a byte offset from its start. FromBytes and
 * FromString allocate a buffer and copy data into it. ToArray and CopyTo copy data back out into
 * managed arrays. The static *At helpers work on any address the caller passes, not on this
 * buffer. Dispose or the finalizer releases the memory once and then sets the pointer to zero, so
 * a second Dispose does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AlsaVia
{
    internal class NativeBuffer : IDisposable
    {
        /// <summary>
        /// Byte count passed to the constructor. ToArray uses it to decide how many bytes to copy
        /// out.
        /// </summary>
        private int size;

        private IntPtr pointer;

        /// <summary>
        /// Decides whether Release frees the memory. The only constructor sets it to true.
        /// </summary>
        private bool ownsMemory;

        public NativeBuffer(int length)
        {
            ownsMemory = true;
            size = length;
            // The memory is not zeroed, so bytes that nothing has written hold arbitrary values.
            pointer = Marshal.AllocHGlobal(length);
        }

        public int Size
        {
            get
            {
                return size;
            }
        }

        public IntPtr GetPointer()
        {
            return pointer;
        }

        public void WriteByte(int offset, byte value)
        {
            Marshal.WriteByte(pointer, offset, value);
        }

        public byte ReadByte(int offset)
        {
            return Marshal.ReadByte(pointer, offset);
        }

        /// <summary>
        /// Works on the given address instead of this buffer, so it can reach memory this instance
        /// does not own.
        /// </summary>
        internal static void WriteInt64At(IntPtr address, int offset, long value)
        {
            Marshal.WriteInt64(address, offset, value);
        }

        internal static long ReadInt64At(IntPtr address, int offset)
        {
            return Marshal.ReadInt64(address, offset);
        }

        public void WriteInt64(int offset, long value)
        {
            Marshal.WriteInt64(pointer, offset, value);
        }

        public long ReadInt64(int offset)
        {
            return Marshal.ReadInt64(pointer, offset);
        }

        public void WriteInt32(int offset, int value)
        {
            Marshal.WriteInt32(pointer, offset, value);
        }

        public int ReadInt32(int offset)
        {
            return Marshal.ReadInt32(pointer, offset);
        }

        public void WriteInt16(int offset, short value)
        {
            Marshal.WriteInt16(pointer, offset, value);
        }

        public short ReadInt16(int offset)
        {
            return Marshal.ReadInt16(pointer, offset);
        }

        internal static void WritePointerAt(IntPtr address, int offset, IntPtr value)
        {
            Marshal.WriteIntPtr(address, offset, value);
        }

        internal static IntPtr ReadPointerAt(IntPtr address, int offset)
        {
            return Marshal.ReadIntPtr(address, offset);
        }

        public void WritePointer(int offset, IntPtr value)
        {
            Marshal.WriteIntPtr(pointer, offset, value);
        }

        public IntPtr ReadPointer(int offset)
        {
            return Marshal.ReadIntPtr(pointer, offset);
        }

        /// <summary>
        /// Reads a length-plus-pointer pair stored at offset: an Int32 count, then a pointer one
        /// IntPtr.Size further on. With 8-byte pointers and offset 0, the count comes from bytes
        /// 0–3 and the pointer from bytes 8–15.
        /// </summary>
        internal byte[] ReadBytes(int offset)
        {
            int size = Marshal.ReadInt32(pointer, offset);
            byte[] array = new byte[size];
            // With a count of zero nothing is dereferenced and an empty array is returned. A
            // negative count makes the array allocation throw before this point.
            if (size > 0)
            {
                IntPtr source = ReadPointer(offset + IntPtr.Size);
                Marshal.Copy(source, array, 0, size);
            }
            return array;
        }

        /// <summary>
        /// Reads ANSI characters up to the first zero byte.
        /// </summary>
        public static string PtrToString(IntPtr address)
        {
            return Marshal.PtrToStringAnsi(address);
        }

        public static string PtrToStringWithLength(IntPtr address, int length)
        {
            return Marshal.PtrToStringAnsi(address, length);
        }

        internal void CopyFrom(byte[] source, int sourceIndex, int length, int offset)
        {
            // Pointer arithmetic is done through Int64, so this works with both pointer sizes. The
            // caller must keep offset + length within Size, because nothing here checks it.
            IntPtr intPtr = new IntPtr(((IntPtr)pointer).ToInt64() + offset);
            Marshal.Copy(source, sourceIndex, intPtr, length);
        }

        internal void CopyTo(int offset, int length, byte[] destination, int destinationIndex)
        {
            IntPtr intPtr = new IntPtr(((IntPtr)pointer).ToInt64() + offset);
            Marshal.Copy(intPtr, destination, destinationIndex, length);
        }

        public static NativeBuffer FromBytes(byte[] data)
        {
            NativeBuffer buffer = new NativeBuffer(data.Length);
            buffer.CopyFrom(data, 0, data.Length, 0);
            return buffer;
        }

        /// <summary>
        /// Writes the string as UTF-16 followed by a two-byte zero terminator. For example, "abc"
        /// becomes 6 bytes in a buffer of 8, and the zero short goes at offset 6.
        /// </summary>
        public static NativeBuffer FromString(string value)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            NativeBuffer buffer = new NativeBuffer(bytes.Length + 2);
            buffer.CopyFrom(bytes, 0, bytes.Length, 0);
            buffer.WriteInt16(bytes.Length, 0);
            return buffer;
        }

        public byte[] ToArray()
        {
            byte[] destination = new byte[size];
            Marshal.Copy(pointer, destination, 0, size);
            return destination;
        }

        public void Dispose()
        {
            Release(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the Dispose path and the finalizer path run the same steps, so the disposing flag
        /// has no effect.
        /// </summary>
        protected virtual void Release(bool disposing)
        {
            if (pointer != IntPtr.Zero)
            {
                if (ownsMemory)
                {
                    Marshal.FreeHGlobal(pointer);
                }
                // Clearing the pointer makes later Release calls skip the free, so memory is never
                // freed twice.
                pointer = IntPtr.Zero;
            }
        }

        ~NativeBuffer()
        {
            Release(false);
        }
    }
}
