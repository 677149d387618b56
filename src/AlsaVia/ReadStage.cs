/*
 * Four stages, Idle, Started, Running and Stopped, numbered 0 through 3.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia
{
	enum ReadStage
	{
		Idle,
		Started,
		Running,
		Stopped
	}
}
