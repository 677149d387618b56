/*
 * Writes the body of a mailbox search result as types-namespace children in a fixed order.
 * SearchQueries comes first, then five totals, then the KeywordStats, Items, FailedMailboxes,
 * Refiners and MailboxStats lists. Every list follows one pattern: skip it when its source is
 * null; otherwise open a t: wrapper, fetch the per-item writer from the registry, write each
 * element and close the wrapper. Each per-item writer is kept in a field of this instance and
 * overwritten on each loop pass.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SearchMailboxesResult : ElementWriter<SearchResult>
	{
		/// <summary>
		/// None of these fields is set at construction. Each starts null and holds the writer last
		/// fetched for its list.
		/// </summary>
		MailboxQuery mailboxQueryWriter;
		KeywordStat keywordStatWriter;
		SearchPreviewItem previewItemWriter;
		FailedMailboxWriter failedMailboxWriter;
		Refiner refinerWriter;
		MailboxStat mailboxStatWriter;

		public SearchMailboxesResult(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		public static SearchMailboxesResult GetOrCreate(string elementName, string xmlNamespace)
		{
			SearchMailboxesResult instance = NamespacedObjectRegistry.FindObject<SearchMailboxesResult>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new SearchMailboxesResult(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SearchResult result)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			// Mailboxes holds SearchMailboxResult objects, which are written as MailboxQuery
			// elements. This list therefore produces SearchQueries.
			if (result.Mailboxes != null)
			{
				writer.WriteStartElement("t", "SearchQueries", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (SearchMailboxResult query in result.Mailboxes)
				{
					mailboxQueryWriter = MailboxQuery.GetOrCreate("MailboxQuery", "http://schemas.microsoft.com/exchange/services/2006/types");
					mailboxQueryWriter.WriteContent(writer, query);
				}

				writer.WriteEndElement();
			}

			// These five values are written with no guard, even when every list is null: Status as
			// ResultType, TotalItems as ItemCount, IndexedItems as Size, PageCount as the int
			// PageItemCount, and Size as PageItemSize.
			ValueWriter.WriteEnum(writer, (Enum)result.Status, "ResultType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, result.TotalItems, "ItemCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, result.IndexedItems, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteInt(writer, result.PageCount, "PageItemCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, result.Size, "PageItemSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (result.Sources != null)
			{
				writer.WriteStartElement("t", "KeywordStats", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (SourceInfo stat in result.Sources)
				{
					keywordStatWriter = KeywordStat.GetOrCreate("KeywordStat", "http://schemas.microsoft.com/exchange/services/2006/types");
					keywordStatWriter.WriteContent(writer, stat);
				}

				writer.WriteEndElement();
			}

			if (result.Items != null)
			{
				writer.WriteStartElement("t", "Items", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (SearchItem item in result.Items)
				{
					previewItemWriter = SearchPreviewItem.GetOrCreate("SearchPreviewItem", "http://schemas.microsoft.com/exchange/services/2006/types");
					previewItemWriter.WriteContent(writer, item);
				}

				writer.WriteEndElement();
			}

			if (result.Errors != null)
			{
				writer.WriteStartElement("t", "FailedMailboxes", "http://schemas.microsoft.com/exchange/services/2006/types");

				// Each IndexError is passed to FailedMailboxWriter through WriteXml rather than
				// WriteContent.
				foreach (IndexError error in result.Errors)
				{
					failedMailboxWriter = FailedMailboxWriter.GetOrCreate("FailedMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
					failedMailboxWriter.WriteXml(writer, error);
				}

				writer.WriteEndElement();
			}

			if (result.Statistics != null)
			{
				writer.WriteStartElement("t", "Refiners", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (StatisticEntry statistic in result.Statistics)
				{
					refinerWriter = Refiner.GetOrCreate("Refiner", "http://schemas.microsoft.com/exchange/services/2006/types");
					refinerWriter.WriteContent(writer, statistic);
				}

				writer.WriteEndElement();
			}

			// Ranges is written last. Because each wrapper is closed before the next one opens,
			// the six lists are siblings and never nest.
			if (result.Ranges != null)
			{
				writer.WriteStartElement("t", "MailboxStats", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (RangeEntry range in result.Ranges)
				{
					mailboxStatWriter = MailboxStat.GetOrCreate("MailboxStat", "http://schemas.microsoft.com/exchange/services/2006/types");
					mailboxStatWriter.WriteContent(writer, range);
				}

				writer.WriteEndElement();
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
