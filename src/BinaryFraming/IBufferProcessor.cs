/*
 * Exposes its mode and position, writes byte ranges with SegmentOptions, and returns an int count
 * when it reads.
 */
namespace BinaryFraming;


internal interface IBufferProcessor
{
	ChannelMode Mode { get; }

	void Write(byte[] buffer, int offset, int count, SegmentOptions options);

	int Read(byte[] buffer, int offset, int count);

	int GetPosition();
}
