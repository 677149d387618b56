/*
 * DirectoryLabel subclass with no fields of its own; ContactAddressInfo.Primary holds one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class PrimaryAddress : DirectoryLabel
    {
    }
}
