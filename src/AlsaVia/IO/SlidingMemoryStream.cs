using System;
using System.IO;

namespace AlsaVia.IO
{
	/// <summary>
	/// Extends MemoryStream to give direct access to single bytes
	/// and to remove bytes from the beginning of the stream.
	/// </summary>
	internal class SlidingMemoryStream : MemoryStream
	{
		////////////////////////////////////////////////////
		#region Construction

		public SlidingMemoryStream()
			: base()
		{
		}

		public SlidingMemoryStream(int capacity)
			: base(capacity)
		{
		}

		#endregion

		////////////////////////////////////////////////////
		#region ByteAt and Removing Leading Bytes

		/// <summary>
		/// Returns the requested byte
		/// </summary>
		public byte this[int index]
		{
			get
			{
				// GetBuffer returns the whole underlying array, which can be longer than Length.
				// An index between Length and the capacity returns leftover bytes instead of
				// throwing.
				return GetBuffer()[index];
			}
		}
		
		/// <summary>
		/// Removes bytes from beginning of the stream.
		///
		/// Assumes that the invoker has already obtained the lock that protects the 
		/// stream.
		/// </summary>
		/// <param name="toRemove">Number of bytes to remove.</param>
		public void DiscardFirst(int toRemove)
		{
			if (toRemove < 0)
				throw new ArgumentException();

			if (toRemove > Length)
				throw new ArgumentException();

			// After both checks, newLength is between 0 and Length.
			int newLength = (int)(Length - toRemove);

			// With nothing left there is nothing to shift, so the copy is skipped.
			if (newLength == 0)
			{	// Treat as clear when newLength == zero
				SetLength(0);
				return;
			}
			byte [] targetBuf = GetBuffer();

			//--> Moves the remaining stream data to the first position.
			Array.Copy(targetBuf, toRemove, targetBuf, 0, newLength);

			// Shrinking with SetLength also pulls Position back to the new end. For example,
			// Length 10 at Position 10, after discarding 4, leaves Length 6 at Position 6, so the
			// next Write appends.
			SetLength(newLength);
		}

		/// <summary>
		/// Copies a range of bytes from the stream into a new array.
		///
		/// Assumes that the invoker has already obtained the lock that protects the 
		/// stream.
		/// </summary>
		/// <param name="offset">Index of the first desired byte.</param>
		/// <param name="count">Number of bytes to copy.</param>
		public byte[] CopyRange(int offset, int count)
		{
			// Negative offset or count are not checked here; Array.Copy rejects them.
			if (offset + count > Length)
				throw new ArgumentException();

			byte[] sourceBuffer = GetBuffer();
			byte[] targetBuffer = new byte[count];
			Array.Copy(sourceBuffer, offset, targetBuffer, 0, count);

			return targetBuffer;
		}

		/// <summary>
		/// Removes all bytes from the stream
		/// Assumes that the invoker has already obtained the
		/// lock that protects the stream
		/// </summary>
		public void ClearContents()
		{
			// The allocated capacity is kept, so later writes reuse the same array.
			SetLength(0);
		}

		#endregion
	}
}
