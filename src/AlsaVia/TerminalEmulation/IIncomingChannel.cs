/*
 * Byte channel contract that combines peeking at offsets, counted reads and writes into caller
 * buffers, character reads that also report a length through out parameters, a TextEncoding, an
 * optional read timeout, and open and connect calls.
 */
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	interface IIncomingChannel
	{
		bool HasPendingData { get; }
		bool IsClosed { get; }
		int AvailableBytes { get; }
		int PeekValue(int offset);
		int ReadBytes(byte[] buffer, int offset, int count);
		void WriteBytes(byte[] buffer, int offset, int count);
		bool TryReadCharacter(out char character, out int length);
		int? ReadTimeout { get; }
		void Open();
		bool TryConnect();
		System.Text.Encoding TextEncoding { get; }
	}
}
