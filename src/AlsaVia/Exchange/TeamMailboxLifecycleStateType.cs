/*
 * Lists four lifecycle states for a team mailbox, with Active as the zero default.
 */
namespace AlsaVia.Exchange;


internal enum TeamMailboxLifecycleStateType
{
	Active,
	Closed,
	Unlinked,
	PendingDelete
}
