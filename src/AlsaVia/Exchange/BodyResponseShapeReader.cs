/*
 * Fills an ItemDisplayOptions from a response-shape element, switching on each child's local name.
 * For each simple child the reader steps once into the child's text and converts it: enum names
 * through the two parser classes, flags through Convert.ToBoolean, the size limit through
 * Convert.ToInt32, and the template as raw text. Most of these cases also set a second boolean on
 * the target to true. AdditionalProperties is read as its own subtree, collecting one PropertyPath
 * per recognised child into target.Items. Children with any other name leave the target unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class BodyResponseShapeReader : ElementReader <ItemDisplayOptions>
	{
		/// <summary>
		/// Readers for the three kinds of path inside AdditionalProperties. Each is refetched from
		/// its factory whenever its element is met.
		/// </summary>
		private PropertyIdentifierReader propertyIdentifierReader;
		private UnindexedFieldReader unindexedFieldReader;
		private IndexedFieldReader indexedFieldReader;

		public BodyResponseShapeReader (string localName) : base(localName)
		{
		}
		
		/// <summary>
		/// Registry lookup by localName. A new reader is built and registered only when none is
		/// found.
		/// </summary>
		public static BodyResponseShapeReader GetCachedBodyResponseShapeReader (string localName)
		{
			BodyResponseShapeReader instance = ElementObjectRegistry.FindElement<BodyResponseShapeReader>(localName);
			if (instance == null) {
				instance = new BodyResponseShapeReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, ItemDisplayOptions target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "BaseShape":
							// An empty element such as <BaseShape/> has no text node, so this
							// guard leaves ShapeName unchanged. Every simple case below repeats
							// the same guard.
							if (!xmlReader.IsEmptyElement) {
								// Read moves onto the child text node, whose Value holds the
								// element's text.
								xmlReader.Read ();
								target.ShapeName = DefaultShapeNamesTypeParser.ParseDefaultShapeNamesType (xmlReader.Value);
							}
							break;
						case "IncludeMimeContent":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								// Convert.ToBoolean accepts only "true" or "false", in any case
								// and with surrounding white space; text such as "1" throws
								// FormatException. IncludeHeaders becomes true whatever was
								// parsed, so <IncludeMimeContent>false</IncludeMimeContent> gives
								// IncludeBody false and IncludeHeaders true.
								target.IncludeBody = Convert.ToBoolean (xmlReader.Value);
								target.IncludeHeaders = true;
							}
							break;
						case "BodyType":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								// The body type text is turned into an enum value by the parser,
								// and IncludeAttachments is set to true alongside it.
								// UniqueBodyType and NormalizedBodyType below use the same parser
								// for their own fields.
								target.BodyType = BodyTypeResponseTypeParser.ParseBodyTypeResponseType (xmlReader.Value);
								target.IncludeAttachments = true;
							}
							break;
						case "UniqueBodyType":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								target.PreviewBodyType = BodyTypeResponseTypeParser.ParseBodyTypeResponseType (xmlReader.Value);
								target.IncludePreview = true;
							}
							break;
						case "NormalizedBodyType":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								target.FallbackBodyType = BodyTypeResponseTypeParser.ParseBodyTypeResponseType (xmlReader.Value);
								target.IncludeInline = true;
							}
							break;
						case "FilterHtmlContent":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								target.Truncate = Convert.ToBoolean (xmlReader.Value);
								target.Sanitize = true;
							}
							break;
						case "ConvertHtmlCodePageToUTF8":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								target.ShowQuoted = Convert.ToBoolean (xmlReader.Value);
								target.ShowSignature = true;
							}
							break;
						case "InlineImageUrlTemplate":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								// The template text is stored unchanged, and no second flag is
								// set, unlike in the neighbouring cases.
								target.Charset = xmlReader.Value;
							}
							break;
						case "BlockExternalImages":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								target.AllowRemote = Convert.ToBoolean (xmlReader.Value);
								target.AllowScripts = true;
							}
							break;
						case "AddBlankTargetToLinks":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								target.AllowImages = Convert.ToBoolean (xmlReader.Value);
								target.AllowLinks = true;
							}
							break;
						case "MaximumBodySize":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read ();
								// Convert.ToInt32 uses the current culture. "1048576" gives
								// MaxLength 1048576 and Compact true, while a number outside the
								// Int32 range throws OverflowException.
								target.MaxLength = Convert.ToInt32 (xmlReader.Value);
								target.Compact = true;
							}
							break;
						case "AdditionalProperties":
							{
								// The subtree reader covers only the AdditionalProperties element,
								// so the inner loop stops at its end tag.
								XmlReader subtree = xmlReader.ReadSubtree ();
								List<PropertyPath> paths = new List<PropertyPath> ();
								// Paths are added in document order, one for each recognised
								// child. Any other child adds nothing, and AdvanceReader steps
								// past it.
								while (this.HasMoreContent (subtree)) {
									if (xmlReader.NodeType == XmlNodeType.Element) {
										switch (subtree.LocalName) {
											case "ExtendedFieldURI":
												this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate ("ExtendedFieldURI");
												paths.Add (this.propertyIdentifierReader.CreateAndRead (subtree.ReadSubtree ()));
												this.SkipAttributesOfElement (xmlReader, "ExtendedFieldURI");
												break;
											case "FieldURI":
												this.unindexedFieldReader = UnindexedFieldReader.GetInstance ("FieldURI");
												paths.Add (this.unindexedFieldReader.CreateAndRead (subtree.ReadSubtree ()));
												this.SkipAttributesOfElement (xmlReader, "FieldURI");
												break;
											case "IndexedFieldURI":
												this.indexedFieldReader = IndexedFieldReader.GetInstance ("IndexedFieldURI");
												paths.Add (this.indexedFieldReader.CreateAndRead (subtree.ReadSubtree ()));
												this.SkipAttributesOfElement (xmlReader, "IndexedFieldURI");
												break;
										}
									}
									this.AdvanceReader (subtree);
								}
								// Assigned even when nothing matched, in which case Items becomes
								// an empty array rather than null.
								target.Items = paths.ToArray ();
							}
							break;
						default:
							break;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
