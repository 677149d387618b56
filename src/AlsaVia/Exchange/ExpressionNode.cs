/*
 * Named expression node with value, negation and case switches, child parts and a parallel
 * ChildKinds array.
 */
namespace AlsaVia.Exchange
{
    internal class ExpressionNode
    {
		public string Name;
        public string Value;
        public bool IsNegated;
        public bool IsCaseSensitive;
        public ExpressionPart[] Children;
        /// <summary>
        /// Nothing here checks that ChildKinds has the same length as Children.
        /// </summary>
        public ItemsChoiceType[] ChildKinds;
    }
}
