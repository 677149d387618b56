/*
 * Lists ten view filters, with All as the zero default.
 */
namespace AlsaVia.Exchange;


internal enum ViewFilterType
{
	All,
	Flagged,
	HasAttachment,
	ToOrCcMe,
	Unread,
	TaskActive,
	TaskOverdue,
	TaskCompleted,
	NoClutter,
	Clutter
}
