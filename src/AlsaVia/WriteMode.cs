/*
 * Three states, Ready, Busy and Done, numbered 0 through 2.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia
{
	enum WriteMode
	{
		Ready,
		Busy,
		Done
	}
}
