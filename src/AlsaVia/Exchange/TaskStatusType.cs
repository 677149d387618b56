/*
 * Lists the five states a task can be in, from NotStarted to Deferred.
 */
namespace AlsaVia.Exchange;


internal enum TaskStatusType
{
	NotStarted,
	InProgress,
	Completed,
	WaitingOnOthers,
	Deferred
}
