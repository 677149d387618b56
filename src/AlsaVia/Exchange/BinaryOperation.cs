/*
 * Operation carrying a DistributionGroup source and a raw byte array; both stay null until
 * assigned.
 */
namespace AlsaVia.Exchange
{
    internal class BinaryOperation : ExchangeOperation
    {
        public DistributionGroup Source;
        public byte[]    Content;
    }
}
