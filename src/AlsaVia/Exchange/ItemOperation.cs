/*
 * Abstract FilterBase subclass with a target path and a payload; the protected constructor lets
 * only subclasses such as CopyItemOperation create instances.
 */
namespace AlsaVia.Exchange
{
    internal abstract class ItemOperation : FilterBase
    {
        public PropertyPath Target;
        public PayloadHolder Payload;

		protected ItemOperation()
		{
		}
    }
}
