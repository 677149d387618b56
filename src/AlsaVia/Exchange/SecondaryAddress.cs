/*
 * DirectoryLabel subclass with no fields of its own; ContactAddressInfo.Secondary holds one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class SecondaryAddress : DirectoryLabel
    {
    }
}
