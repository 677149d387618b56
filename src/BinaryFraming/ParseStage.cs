/*
 * Gives three parse stages whose values, 0 to 2, match their names.
 */
namespace BinaryFraming;


internal enum ParseStage
{
	Zero,
	One,
	Two
}
