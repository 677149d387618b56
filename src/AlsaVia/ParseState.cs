/*
 * Three-state value, Idle, Active and Closed, numbered 0 through 2.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia
{
	enum ParseState
	{
		Idle,
		Active,
		Closed
	}
}
