/*
 * Turns a restriction element into a single filter expression on RestrictionHolder. Each
 * recognised child name fetches a reader through that reader class's static accessor, passing the
 * element name. That reader parses the child's subtree, and the result goes into Filter. Because
 * every case assigns the same property, only the last recognised child survives.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RestrictionReader : ElementReader<RestrictionHolder>
	{
		/// <summary>
		/// Each field keeps the reader most recently fetched for its element name; the fields are
		/// refreshed on every match rather than filled at construction.
		/// </summary>
		AndReader andReader;
		ContactBatchReader contactBatchReader;
		NotReader notReader;
		ExistsReader existsReader;
		IsEqualToReader isEqualToReader;
		FolderBatchReader folderBatchReader;
		ItemBatchReader itemBatchReader;
		IsLessThanReader isLessThanReader;
		IsGreaterThanOrEqualToReader isGreaterThanOrEqualToReader;
		IsLessThanOrEqualToReader isLessThanOrEqualToReader;
		ContainsReader containsReader;
		ExcludesReader excludesReader;
		UnknownExpressionReader unknownExpressionReader;

		public RestrictionReader( string paramName )
			: base( paramName )
		{
		}

		public static RestrictionReader GetOrCreate( string paramName )
		{
			RestrictionReader parser = ElementObjectRegistry.FindElement<RestrictionReader>( paramName );
			if ( parser == null )
			{
				parser = new RestrictionReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, RestrictionHolder parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "And":
							andReader = AndReader.GetInstance( "And" );
							// CreateAndRead sees only this element's subtree, so the nested reader
							// cannot consume siblings; SkipAttributesOfElement then runs on the
							// outer reader with the same name.
							parsedObject.Filter = andReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "And" );
							break;
						// Or, IsNotEqualTo and IsGreaterThan are read through GetCachedReader on
						// the reader classes named here, while the other cases use GetInstance.
						// Each call gets the element name as its argument.
						case "Or":
							contactBatchReader = ContactBatchReader.GetCachedReader( "Or" );
							parsedObject.Filter = contactBatchReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "Or" );
							break;
						case "Not":
							notReader = NotReader.GetInstance( "Not" );
							parsedObject.Filter = notReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "Not" );
							break;
						case "Exists":
							existsReader = ExistsReader.GetInstance( "Exists" );
							parsedObject.Filter = existsReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "Exists" );
							break;
						case "IsEqualTo":
							isEqualToReader = IsEqualToReader.GetInstance( "IsEqualTo" );
							parsedObject.Filter = isEqualToReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "IsEqualTo" );
							break;
						case "IsNotEqualTo":
							folderBatchReader = FolderBatchReader.GetCachedReader( "IsNotEqualTo" );
							parsedObject.Filter = folderBatchReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "IsNotEqualTo" );
							break;
						case "IsGreaterThan":
							itemBatchReader = ItemBatchReader.GetCachedReader( "IsGreaterThan" );
							parsedObject.Filter = itemBatchReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "IsGreaterThan" );
							break;
						case "IsLessThan":
							isLessThanReader = IsLessThanReader.GetInstance( "IsLessThan" );
							parsedObject.Filter = isLessThanReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "IsLessThan" );
							break;
						case "IsGreaterThanOrEqualTo":
							isGreaterThanOrEqualToReader = IsGreaterThanOrEqualToReader.GetInstance( "IsGreaterThanOrEqualTo" );
							parsedObject.Filter = isGreaterThanOrEqualToReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "IsGreaterThanOrEqualTo" );
							break;
						case "IsLessThanOrEqualTo":
							isLessThanOrEqualToReader = IsLessThanOrEqualToReader.GetInstance( "IsLessThanOrEqualTo" );
							parsedObject.Filter = isLessThanOrEqualToReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "IsLessThanOrEqualTo" );
							break;
						case "Contains":
							containsReader = ContainsReader.GetInstance( "Contains" );
							parsedObject.Filter = containsReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "Contains" );
							break;
						case "Excludes":
							excludesReader = ExcludesReader.GetInstance( "Excludes" );
							parsedObject.Filter = excludesReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "Excludes" );
							break;
					}
				}
				// Names outside the switch store nothing and the loop moves on, so an unrecognised
				// expression leaves Filter as it was.
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}
}
