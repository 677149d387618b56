/*
 * Internal enums for a security level and an on/off state; SecurityLevel starts at 1, so its
 * default of zero matches no member.
 */
namespace AlsaVia.Security
{
	internal enum SecurityLevel
	{
		Low = 1,
		High = 2
	}
	internal enum SecurityState
	{
		Disabled,
		Enabled
	}
}
