/*
 * Tells whether a traversal is Shallow or Deep, with Shallow as the default.
 */
namespace AlsaVia.Net;


public enum MsExchangeTraversalScope
{
	Shallow,
	Deep
}
