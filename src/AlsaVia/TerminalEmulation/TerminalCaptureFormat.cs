/*
 * Text formats take the values 0 to 2, and the image formats Bmp to Tiff take 20 to 24.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum TerminalCaptureFormat
	{
		Text,
		Ansi,
		Html,
		Bmp = 20,
		Jpeg = 21,
		Png = 22,
		Gif = 23,
		Tiff = 24
	}
}
