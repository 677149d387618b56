/*
 * Writes a PlaceDetails as a flat run of child elements: seven strings, five doubles each gated by
 * its own Has flag, two more strings, and a LocationSource enum gated by IsResolved.
 * AttributedAddressSerializer fetches it under the name Value. It uses no child serializers; all
 * output goes through ValueWriter.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PostalAddressSerializer: ElementWriter<PlaceDetails>
	{
		public PostalAddressSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static PostalAddressSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// A lookup miss creates and registers an instance, so each namespace and name pair
			// maps to a shared serializer.
			PostalAddressSerializer serializer = NamespacedObjectRegistry.FindObject<PostalAddressSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new PostalAddressSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, PlaceDetails place)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// The seven strings are passed without null checks, and this call order sets their
			// order in the output.
			ValueWriter.WriteString(writer, place.DisplayName, "Street", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.Street, "City", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.City, "State", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.State, "Country", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.CountryOrRegion, "PostalCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.PostalCode, "PostOfficeBox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.Annotation, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// A Has flag lets a coordinate of 0 be told apart from an absent one: Latitude 0 with
			// HasLatitude true writes a Latitude element, while HasLatitude false writes nothing.
			if(place.HasLatitude)
				ValueWriter.WriteDouble(writer, place.Latitude, "Latitude", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(place.HasLongitude)
				ValueWriter.WriteDouble(writer, place.Longitude, "Longitude", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(place.HasAccuracy)
				ValueWriter.WriteDouble(writer, place.Accuracy, "Accuracy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			// Altitude and AltitudeAccuracy have separate flags, so either can appear without the
			// other.
			if(place.HasAltitude)
				ValueWriter.WriteDouble(writer, place.Altitude, "Altitude", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(place.HasAltitudeAccuracy)
				ValueWriter.WriteDouble(writer, place.AltitudeAccuracy, "AltitudeAccuracy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			// These two strings come after all the doubles, whichever of the doubles were written.
			ValueWriter.WriteString(writer, place.Uri, "FormattedAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, place.Reference, "LocationUri", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// With IsResolved false, LocationSource is left out whatever Source holds.
			if(place.IsResolved)
				ValueWriter.WriteEnum(writer, place.Source, "LocationSource", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
