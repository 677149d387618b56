/*
 * Holds two adjacent integer marker constants, 15 and 16.
 */
namespace BinaryFraming;


internal static class FrameMarkers
{
	internal const int FirstMarker = 15;
	internal const int SecondMarker = 16;
}
