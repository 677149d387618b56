/*
 * Sink that takes one character per call and exposes settable options, a read-only flag and the
 * last text.
 */
namespace AlsaVia.TerminalEmulation
{
	interface ICharacterSink
	{
		TerminalOptions ActiveOptions { get; set; }
		bool IsReadOnly { get; }
		string LastText { get; }
		void AppendCharacter(char character);
	}
}
