/*
 * Gives a three-way setting where Unknown is separate from Disabled and Enabled.
 */
namespace AlsaVia.Exchange;


internal enum UMMailboxTranscriptionEnabledSetting
{
	Disabled,
	Enabled,
	Unknown
}
