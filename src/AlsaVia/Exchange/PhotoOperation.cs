/*
 * ExchangeOperation with an email string and a UserPhotoSizeType size.
 */
namespace AlsaVia.Exchange
{
    internal class PhotoOperation : ExchangeOperation
    {
		public string      Email;
        public UserPhotoSizeType Size;
	}
}
