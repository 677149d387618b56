/*
 * Serializes an ItemIdListResponse as the shared response fields, a People list with one persona
 * for each RuleFolder in ItemIds, and up to three optional paging integers. Each entry is handed
 * to PersonaElement.WriteContents rather than WriteXml.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PersonaListWriter : ElementWriter<ItemIdListResponse>
	{
		private ResponseMessageSerializer2 responseWriter;

		private PersonaElement personaWriter;

		public PersonaListWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PersonaListWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<PersonaListWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new PersonaListWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, ItemIdListResponse response)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.responseWriter.WriteContent(writer, response);
			// A null ItemIds list leaves out the People element, while an empty list writes an
			// empty one.
			if (response.ItemIds != null)
			{
				writer.WriteStartElement("m", "People", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (RuleFolder item in response.ItemIds)
				{
					this.personaWriter = PersonaElement.GetOrCreate("Persona", "http://schemas.microsoft.com/exchange/services/2006/types");
					// This loop opens no element around each entry itself. Whatever each entry
					// contributes inside People comes from WriteContents.
					this.personaWriter.WriteContents(writer, item);
				}
				writer.WriteEndElement();
			}
			// Three independent flags: HasMore writes TotalItems as TotalNumberOfPeopleInView,
			// IsSorted writes Offset as FirstMatchingRowIndex, and IsComplete writes PageSize as
			// FirstLoadedRowIndex. Any combination may appear, always in this order.
			if (response.HasMore)
			{
				ValueWriter.WriteInt(writer, response.TotalItems, "TotalNumberOfPeopleInView", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (response.IsSorted)
			{
				ValueWriter.WriteInt(writer, response.Offset, "FirstMatchingRowIndex", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (response.IsComplete)
			{
				ValueWriter.WriteInt(writer, response.PageSize, "FirstLoadedRowIndex", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
