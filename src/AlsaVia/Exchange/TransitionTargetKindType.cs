/*
 * Lists the two target kinds, Period and Group, with Period as the zero default.
 */
namespace AlsaVia.Exchange;


internal enum TransitionTargetKindType
{
	Period,
	Group
}
