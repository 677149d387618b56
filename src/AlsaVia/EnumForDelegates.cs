/*
 * Declares enumerations for a security mode and a logging verbosity level.
 */
namespace AlsaVia
{
	internal enum SecurityMode
	{
		Off = 0,
		Explicit = 1,
		Implicit = 2,
	}

	internal enum LogVerbosity
	{
		Silent = 0,
		Errors = 1,
		Warnings = 2,
		Debug = 3,
	}
}
