/*
 * ExchangeOperation with four strings: a name, a type, a value and a format.
 */
using System;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class TextOperation : ExchangeOperation
    {
		public string      Name;
		public string      Type;
		public string      Value;
		public string      Format;
	}
}
