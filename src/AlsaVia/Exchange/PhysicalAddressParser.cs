/*
 * Fills a PlaceDetails from one element by matching child names. Address parts, FormattedAddress
 * and LocationUri texts are stored as strings, five numeric values are parsed as doubles, and
 * LocationSource is converted by LocationSourceParser. Each numeric child also sets its matching
 * Has flag, which records that the element carried text that parsed. Names with no case write
 * nothing.
 */
using System;
using System.Globalization;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PhysicalAddressParser : ElementReader<PlaceDetails>
	{
		public PhysicalAddressParser(string elementName) : base(elementName)
		{
		}

		public static PhysicalAddressParser GetOrCreate(string elementName)
		{
			PhysicalAddressParser parser = ElementObjectRegistry.FindElement<PhysicalAddressParser>(elementName);
			if (parser == null)
			{
				parser = new PhysicalAddressParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, PlaceDetails place)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					// A null LocalName matches no case, so the node is skipped without any write.
					switch (localName)
					{
					case "Street":
						// Every case here uses the same guard: a self-closing element has no child
						// node, so its property keeps its earlier value.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string street = reader.Value;
							place.DisplayName = street;
						}
						break;
					case "City":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string city = reader.Value;
							place.Street = city;
						}
						break;
					case "State":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string state = reader.Value;
							place.City = state;
						}
						break;
					case "Country":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string country = reader.Value;
							place.State = country;
						}
						break;
					case "PostalCode":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string postalCode = reader.Value;
							place.CountryOrRegion = postalCode;
						}
						break;
					case "PostOfficeBox":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string postOfficeBox = reader.Value;
							place.PostalCode = postOfficeBox;
						}
						break;
					case "Type":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string type = reader.Value;
							place.Annotation = type;
						}
						break;
					case "Latitude":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value = reader.Value;
							// InvariantCulture fixes the decimal separator to a period, so "47.25"
							// parses to 47.25 whatever the thread culture is; text that is not a
							// number throws FormatException before HasLatitude is set.
							place.Latitude = Convert.ToDouble(value, CultureInfo.InvariantCulture);
							place.HasLatitude = true;
						}
						break;
					case "Longitude":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value2 = reader.Value;
							place.Longitude = Convert.ToDouble(value2, CultureInfo.InvariantCulture);
							place.HasLongitude = true;
						}
						break;
					case "Accuracy":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value3 = reader.Value;
							// Accuracy, Altitude and AltitudeAccuracy follow the same
							// parse-then-flag order as Latitude, so a failed parse leaves the flag
							// untouched.
							place.Accuracy = Convert.ToDouble(value3, CultureInfo.InvariantCulture);
							place.HasAccuracy = true;
						}
						break;
					case "Altitude":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value4 = reader.Value;
							place.Altitude = Convert.ToDouble(value4, CultureInfo.InvariantCulture);
							place.HasAltitude = true;
						}
						break;
					case "AltitudeAccuracy":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value5 = reader.Value;
							place.AltitudeAccuracy = Convert.ToDouble(value5, CultureInfo.InvariantCulture);
							place.HasAltitudeAccuracy = true;
						}
						break;
					case "FormattedAddress":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string formattedAddress = reader.Value;
							place.Uri = formattedAddress;
						}
						break;
					case "LocationUri":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string locationUri = reader.Value;
							place.Reference = locationUri;
						}
						break;
					case "LocationSource":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string locationSource = reader.Value;
							place.Source = LocationSourceParser.ParseLocationSource(locationSource);
							// IsResolved becomes true only after LocationSourceParser returns, so
							// if that call throws, IsResolved stays unchanged.
							place.IsResolved = true;
						}
						break;
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
