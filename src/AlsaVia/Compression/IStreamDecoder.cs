/*
 * A decoder contract exposing its DecoderLevel, a Decode call over a buffer range with
 * InflateOptions, ReadBytes and GetRemaining.
 */
namespace AlsaVia.Compression
{
	internal interface IStreamDecoder
	{
		DecoderLevel Level
		{
			get;
		}

		void Decode(byte[] buffer, int offset, int count, InflateOptions options);

		int ReadBytes(byte[] buffer, int offset, int count);

		int GetRemaining();
	}
}
