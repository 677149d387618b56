/*
 * Chooses whether a delete covers only items or subfolders as well.
 */
namespace AlsaVia.Net;


public enum MsExchangeDeleteScope
{
	ItemsOnly,
	ItemsAndSubfolders
}
