/*
 * Has no member for 2, runs Triple through Sextuple as 3 to 6, and sets Maximum to 15.
 */
namespace BinaryFraming;

using System;

internal enum PayloadKind
{
	Empty,
	Single,
	Triple = 3,
	Quadruple,
	Quintuple,
	Sextuple,
	Maximum = 15
}
