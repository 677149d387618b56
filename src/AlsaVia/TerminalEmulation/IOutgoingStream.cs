/*
 * Output contract that sends text, byte ranges or single codes, flushes output, and reports open
 * and encrypted state.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IOutgoingStream
	{
		bool IsOpen { get; }
		bool IsEncrypted { get; }
		void SendText(string text);
		void SendBytes(byte[] buffer, int offset, int count);
		void SendCode(int code);
		void FlushOutput();
	}
}
