/*
 * Kinds numbered from And = 1 to Duration = 19, with no zero member; each StepN member's value is
 * N.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum SequenceKind
	{
		And = 1,
		Or,
		Not,
		Timeout,
		Prompt,
		Line,
		Text,
		Regex,
		Step9,
		Step10,
		Step11,
		Step12,
		Char,
		Closed,
		Delay,
		Step16,
		Step17,
		Step18,
		Duration
	}
}
