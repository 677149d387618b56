using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Members start at 1, so a default-initialised SequenceKind field holds 0, which names no
	/// member.
	/// </summary>
	enum SequenceKind
	{
		Step1 = 1,
		Step2,
		Step3,
		Step4,
		Step5,
		Step6,
		Step7,
		Step8,
		Step9,
		Step10,
		Step11,
		Step12,
		Step13,
		Step14,
		Step15,
		Step16,
		Step17,
		Step18,
		Step19
	}
}
