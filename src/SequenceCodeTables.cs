/*
 * Two static string-to-int maps declared without initializers, so both stay null until some code
 * assigns them.
 */
using System.Collections.Generic;

using AlsaVia;
using AlsaVia.TerminalEmulation;

class SequenceCodeTables
{
	internal static Dictionary<string, int> EscapeCodes;
	internal static Dictionary<string, int> ControlCodes;
}
