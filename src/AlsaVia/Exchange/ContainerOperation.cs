/*
 * ExchangeOperation with a name and an ActionContainer, which in turn wraps one ActionBase.
 */
namespace AlsaVia.Exchange
{
    internal class ContainerOperation : ExchangeOperation
    {
		public string      Name;
        public ActionContainer Container;
    }
}
