/*
 * Public key names whose numeric values equal System.ConsoleKey's values for the same keys, for
 * example F1 = 112 and F20 = 131. Declaration order differs from numeric order, so do not rely on
 * member order.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum FunctionKey
	{
		Escape = 27,
		Backspace = 8,
		Tab = 9,
		Enter = 13,
		F1 = 112,
		F2 = 113,
		F3 = 114,
		F4 = 115,
		F5 = 116,
		F6 = 117,
		F7 = 118,
		F8 = 119,
		F9 = 120,
		F10 = 121,
		F11 = 122,
		F12 = 123,
		F13 = 124,
		F14 = 125,
		F15 = 126,
		F16 = 127,
		F17 = 128,
		F18 = 129,
		F19 = 130,
		F20 = 131,
		Insert = 45,
		Delete = 46,
		Home = 36,
		End = 35,
		PageUp = 33,
		PageDown = 34,
		LeftArrow = 37,
		RightArrow = 39,
		UpArrow = 38,
		DownArrow = 40,
	}
}
