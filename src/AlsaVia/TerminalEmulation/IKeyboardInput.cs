/*
 * Keyboard contract with an enabled flag, integer code conversion and buffer clearing.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IKeyboardInput
	{
		bool IsEnabled { get; }
		int ConvertCode(int code);
		void ClearBuffer();
	}
}
