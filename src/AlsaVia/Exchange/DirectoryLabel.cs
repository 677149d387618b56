/*
 * Pairs an address string with a label; PrimaryAddress and SecondaryAddress inherit both fields
 * unchanged.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class DirectoryLabel
    {
		public string Address;
		public string Label;
    }
}
