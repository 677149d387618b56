/*
 * ExpressionPart with a timestamp, an untyped operand and a source; the explicit empty constructor
 * behaves like the default one.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class TypedExpressionPart : ExpressionPart
    {
        public DateTime Timestamp;
        public object Operand;
        public AliasEntry Source;

		public TypedExpressionPart()
		{
		}
    }
}
