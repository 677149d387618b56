/*
 * Single read-write flag that controls local echo on the implementer.
 */
namespace AlsaVia.TerminalEmulation
{
	interface ILocalEcho
	{
		bool IsLocalEchoEnabled { get; set; }
	}
}
