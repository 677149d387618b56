/*
 * Reads one XML element into a ComparedFieldsResponse, collecting IdentityDetails children of a
 * Members element into Fields and those of an Owners element into ExtraFields. Each
 * IdentityDetails subtree is read by ExternalDirectoryObjectReader, and any other element or
 * attribute node goes to a ResponseBodyReader. Instance reuses the reader registered under a name,
 * or creates and registers one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class IdentityListReader : ElementReader<ComparedFieldsResponse>
	{
		ResponseBodyReader bodyReader;
		
		/// <summary>
		/// Stays null until the first IdentityDetails child is met, then holds the reader last
		/// returned by ExternalDirectoryObjectReader.GetInstance.
		/// </summary>
		ExternalDirectoryObjectReader identityReader;

		public IdentityListReader( string name ) : base( name )
		{
			bodyReader = ResponseBodyReader.GetInstance( null );
		}

		public static IdentityListReader Instance( string name )
		{
			IdentityListReader instance = ElementObjectRegistry.FindElement<IdentityListReader>( name );
			if ( instance == null )
			{
				instance = new IdentityListReader( name );
				ElementObjectRegistry.RegisterElement( instance );
			}
			return instance;
		}

		public override void ReadContent( System.Xml.XmlReader reader, ComparedFieldsResponse response )
		{
			if ( ReadUntilElement( reader ) )
			{
				AdvanceReader( reader );
			}
			do
			{
				if ( reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "Members":
						{
							// The Members content is read through its own subtree reader, so the
							// inner loop stops at the end of that element.
							System.Xml.XmlReader membersReader = reader.ReadSubtree();
							List<FieldName> members = new List<FieldName>();
							while ( HasMoreContent( membersReader ) )
							{
								if ( reader.NodeType == System.Xml.XmlNodeType.Element )
								{
									string elementName = membersReader.LocalName;
									if ( elementName != null && elementName == "IdentityDetails" )
									{
										identityReader = ExternalDirectoryObjectReader.GetInstance( "IdentityDetails" );
										members.Add( identityReader.CreateAndRead( membersReader.ReadSubtree() ) );
										SkipAttributesOfElement( reader, "IdentityDetails" );
									}
								}
								AdvanceReader( membersReader );
							}
							// Each Members element replaces Fields outright: two IdentityDetails
							// children give a two-item array, and none gives an empty array, not
							// null.
							response.Fields = members.ToArray();
							break;
						}
						case "Owners":
						{
							System.Xml.XmlReader ownersReader = reader.ReadSubtree();
							List<FieldName> owners = new List<FieldName>();
							while ( HasMoreContent( ownersReader ) )
							{
								if ( reader.NodeType == System.Xml.XmlNodeType.Element )
								{
									string elementName = ownersReader.LocalName;
									if ( elementName != null && elementName == "IdentityDetails" )
									{
										identityReader = ExternalDirectoryObjectReader.GetInstance( "IdentityDetails" );
										owners.Add( identityReader.CreateAndRead( ownersReader.ReadSubtree() ) );
										SkipAttributesOfElement( reader, "IdentityDetails" );
									}
								}
								AdvanceReader( ownersReader );
							}
							// Same as Members, but the collected owners replace ExtraFields; an
							// Owners element with no IdentityDetails sets an empty array.
							response.ExtraFields = owners.ToArray();
							break;
						}
						default:
							// Any other element name is handed to the shared body reader, as the
							// plain readers do.
							bodyReader.ReadContent( reader, response );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			}
			while ( CanReadElement( reader ) );
		}
	}
}
