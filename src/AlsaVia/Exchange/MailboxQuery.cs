/*
 * Serializes a SearchMailboxResult as a mailbox query. Address becomes the Query child, followed
 * by a MailboxSearchScopes list in which each SearchLocation is passed to MailboxSearchScope.
 * SearchMailboxesResult calls this writer for each item in SearchQueries, and MailboxSearchScope
 * writes ExtendedAttribute children in turn, giving three levels of nesting.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxQuery : ElementWriter<SearchMailboxResult>
	{
		/// <summary>
		/// Reassigned from the registry on every location, so between calls it holds whichever
		/// scope writer was fetched last.
		/// </summary>
		MailboxSearchScope searchScopeWriter;

		public MailboxQuery(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		public static MailboxQuery GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxQuery instance = NamespacedObjectRegistry.FindObject<MailboxQuery>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MailboxQuery(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SearchMailboxResult query)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, query.Address, "Query", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// A null Locations list leaves out MailboxSearchScopes. An empty list writes the
			// wrapper with no children.
			if (query.Locations != null)
			{
				writer.WriteStartElement("t", "MailboxSearchScopes", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (SearchLocation location in query.Locations)
				{
					searchScopeWriter = MailboxSearchScope.GetOrCreate("MailboxSearchScope", "http://schemas.microsoft.com/exchange/services/2006/types");
					searchScopeWriter.WriteContent(writer, location);
				}

				writer.WriteEndElement();
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
