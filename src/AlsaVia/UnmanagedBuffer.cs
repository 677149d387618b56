/*
 * Owns a block of unmanaged memory from AllocHGlobal and reads or writes bytes, integers, pointers
 * and strings at byte offsets within it. Static helpers do the same on any raw pointer. Buffers
 * come from the constructor, FromBytes or FromUnicodeString. Dispose frees the memory once, or the
 * finalizer does if Dispose was never called.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Net.Sockets;


namespace AlsaVia
{
	internal class UnmanagedBuffer : IDisposable
	{
		int size;
		IntPtr pointer;
		/// <summary>
		/// Nothing in the class sets this to false, so every buffer frees its block.
		/// </summary>
		bool ownsMemory = true;


		[System.Security.SecuritySafeCritical]
		public UnmanagedBuffer(int obverseSize)
		{
			ownsMemory = true;
			size = obverseSize;
			// AllocHGlobal does not zero the block, so its contents are undefined until written.
			pointer = Marshal.AllocHGlobal(obverseSize);
		}


		public int Size
		{
			get
			{
				return size;
			}
		}


		[System.Security.SecuritySafeCritical]
		public IntPtr GetPointer()
		{
			return pointer;
		}

		/// <summary>
		/// All accessors take byte offsets, and none checks them against Size. The caller must keep
		/// the offset plus the value's width within the block.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void WriteByte(int offset, byte val)
		{
			Marshal.WriteByte(this.pointer, offset, val);
		}

		[System.Security.SecuritySafeCritical]
		public byte ReadByte(int offset)
		{
			return Marshal.ReadByte(this.pointer, offset);
		}

		[System.Security.SecuritySafeCritical]
		internal static void WriteInt64At(IntPtr obj, int ofs, long val)
		{
			Marshal.WriteInt64(obj, ofs, val);
		}

		[System.Security.SecuritySafeCritical]
		internal static long ReadInt64At(IntPtr obj, int ofs)
		{
			return Marshal.ReadInt64(obj, ofs);
		}

		[System.Security.SecuritySafeCritical]
		public void WriteInt64(int offset, long val)
		{
			Marshal.WriteInt64(this.pointer, offset, val);
		}

		[System.Security.SecuritySafeCritical]
		public long ReadInt64(int offset)
		{
			return Marshal.ReadInt64(this.pointer, offset);
		}


		[System.Security.SecuritySafeCritical]
		public void WriteInt32(int offset, Int32 val)
		{
			Marshal.WriteInt32(this.pointer, offset, val);
		}


		[System.Security.SecuritySafeCritical]
		public int ReadInt32(int offset)
		{
			return Marshal.ReadInt32(this.pointer, offset);
		}


		[System.Security.SecuritySafeCritical]
		public void WriteInt16(int offset, Int16 val)
		{
			Marshal.WriteInt16(this.pointer, offset, val);
		}


		[System.Security.SecuritySafeCritical]
		public Int16 ReadInt16(int offset)
		{
			return Marshal.ReadInt16(this.pointer, offset);
		}


		[System.Security.SecuritySafeCritical]
		internal static void WriteIntPtrAt(IntPtr obj, int ofs, IntPtr val)
		{
			Marshal.WriteIntPtr(obj, ofs, val);
		}


		[System.Security.SecuritySafeCritical]
		internal static IntPtr ReadIntPtrAt(IntPtr obj, int ofs)
		{
			return Marshal.ReadIntPtr(obj, ofs);
		}


		[System.Security.SecuritySafeCritical]
		public void WriteIntPtr(int offset, IntPtr val)
		{
			Marshal.WriteIntPtr(this.pointer, offset, val);
		}


		[System.Security.SecuritySafeCritical]
		public IntPtr ReadIntPtr(int offset)
		{
			return Marshal.ReadIntPtr(this.pointer, offset);
		}

		/// <summary>
		/// Reads a 4-byte count at offset and a data pointer one IntPtr later, then copies count
		/// bytes from that pointer. At offset 0 in a 64-bit process, the count is at 0 and the
		/// pointer at 8. A count of 0 returns an empty array without reading the pointer.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal byte[] ReadLengthPrefixed(int offset)
		{
			int size = Marshal.ReadInt32(this.pointer, offset);
			var retVal = new byte[size];

			if (size > 0)
			{
				var ptr = ReadIntPtr(offset + IntPtr.Size);
				Marshal.Copy(ptr, retVal, 0, size);
			}
			return retVal;
		}


		// Size not required since we're copying until we get to a zero which indicates the end.
		[System.Security.SecuritySafeCritical]
		public static string ReadAnsiString(IntPtr source)
		{
			return Marshal.PtrToStringAnsi(source);
		}


		/// <summary>
		/// Reads exactly size characters, including past any zero byte.
		/// </summary>
		[System.Security.SecuritySafeCritical]  // copies until the number size is reached.
		public static string ReadAnsiStringLength(IntPtr source, int size)
		{
			return Marshal.PtrToStringAnsi(source, size);
		}


		[System.Security.SecuritySafeCritical]
		internal void CopyFrom(byte[] buffer, int startIndex, int length, int targetOffset)
		{
			// The address is the block's start plus the byte offset.
			var target = new IntPtr(this.pointer.ToInt64() + targetOffset);
			Marshal.Copy(buffer, startIndex, target, length);
		}


		[System.Security.SecuritySafeCritical]
		internal void CopyTo(int sourceOffset, int length, byte[] targetBuffer, int targetOffset)
		{
			var source = new IntPtr(this.pointer.ToInt64() + sourceOffset);
			Marshal.Copy(source, targetBuffer, targetOffset, length);
		}


		public static UnmanagedBuffer FromBytes(byte[] buffer)
		{
			var buf = new UnmanagedBuffer(buffer.Length);
			buf.CopyFrom(buffer, 0, buffer.Length, 0);

			return buf;
		}


		public static UnmanagedBuffer FromUnicodeString(string str)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(str);
			// The two extra bytes hold a UTF-16 zero terminator. For example, "ab" encodes to 4
			// bytes, the buffer gets 6, and the zero goes at offset 4.
			var buf = new UnmanagedBuffer(bytes.Length + 2);
			buf.CopyFrom(bytes, 0, bytes.Length, 0);
			buf.WriteInt16(bytes.Length, 0);

			return buf;
		}


		[System.Security.SecuritySafeCritical]
		public byte[] ToBytes()
		{
			// Copies all Size bytes, including any never written.
			var buffer = new byte[size];
			Marshal.Copy(pointer, buffer, 0, size);

			return buffer;
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		[System.Security.SecuritySafeCritical]
		protected virtual void Dispose(bool disposing)
		{
			// Zeroing the pointer makes a second Dispose, or the finalizer after Dispose, do
			// nothing.
			if (pointer != IntPtr.Zero)
			{
				if (ownsMemory)
				{
					Marshal.FreeHGlobal(pointer);
				}
				pointer = IntPtr.Zero;
			}
		}


		~UnmanagedBuffer()
		{
			Dispose(false);
		}
	}
}
