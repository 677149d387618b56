/*
 * TypedExpressionPart variant adding a count and a partial switch to the inherited text,
 * timestamp, operand and source.
 */
namespace AlsaVia.Exchange
{
    internal class CountedExpressionPart : TypedExpressionPart
    {
        public int Count;
        public bool IsPartial;
    }
}
