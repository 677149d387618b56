/*
 * Selects ASCII or binary transfer mode; zero, the default value, means Ascii.
 */
namespace AlsaVia.Net
{
	public enum TransferType
	{
		Ascii = 0,
		Binary = 1
	}
}
