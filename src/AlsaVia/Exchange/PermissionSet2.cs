/*
 * Allowed and denied string arrays with a scope plus inheritance and default switches.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class PermissionSet2
    {
		public string[] Allowed;
		public string[] Denied;
		public string   Scope;
		public bool     IsInherited;
		public bool     IsDefault;
    }
}
