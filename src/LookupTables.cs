/*
 * Three static string-to-integer maps, shared across the program.
 */
using System.Collections.Generic;

internal class LookupTables
{
	internal static Dictionary<string, int> commandIds;
	
	internal static Dictionary<string, int> replyIds;
	
	internal static Dictionary<string, int> featureIds;
}
