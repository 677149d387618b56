/*
 * Chooses whether a delete moves items to Deleted Items or removes them permanently.
 */
namespace AlsaVia.Net;


public enum MsExchangeDeleteMode
{
	MoveToDeletedItems,
	Permanent
}
