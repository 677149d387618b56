/*
 * Engine contract exposing a StreamStatus, a Process call that takes a buffer slice plus
 * DeflateOptions, and Read and GetPendingBytes, which both return int.
 */
namespace AlsaVia.Compression
{
	internal interface IDeflateEngine
	{
		StreamStatus Status
		{
			get;
		}
		void Process(byte[] buffer, int offset, int count, DeflateOptions options);
		int Read(byte[] buffer, int offset, int count);
		int GetPendingBytes();
	}
}
