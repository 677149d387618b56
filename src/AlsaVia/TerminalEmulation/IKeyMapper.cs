/*
 * Turns a ConsoleKeyInfo or plain text into outgoing strings, using settable KeyOptions.
 */
using System;

namespace AlsaVia.TerminalEmulation
{
	interface IKeyMapper
	{
		TerminalOptions KeyOptions { get; set; }
		string TranslateKey(System.ConsoleKeyInfo key);
		string TranslateText(string text);
	}
}
