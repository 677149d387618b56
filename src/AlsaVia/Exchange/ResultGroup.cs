/*
 * Names one group and holds its members in a MemberList.
 */
namespace AlsaVia.Exchange
{
    internal class ResultGroup
    {
		public string       GroupName;
        public MemberList Members;
    }
}
