/*
 * Fills a ResponseKindXLIII from one XML element by walking its nodes and handing every element or
 * attribute node to a ResponseBodyReader. Instance reuses the reader registered under a name, or
 * builds and registers a new one.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PermissionReader2 : ElementReader<ResponseKindXLIII>
	{
		ResponseBodyReader bodyReader;

		public PermissionReader2( string name ) : base( name )
		{
			bodyReader = ResponseBodyReader.GetInstance( null );
		}

		public static PermissionReader2 Instance( string name )
		{
			PermissionReader2 instance = ElementObjectRegistry.FindElement<PermissionReader2>( name );
			if ( instance == null )
			{
				instance = new PermissionReader2( name );
				ElementObjectRegistry.RegisterElement( instance );
			}
			return instance;
		}

		public override void ReadContent( System.Xml.XmlReader reader, ResponseKindXLIII response )
		{
			if ( ReadUntilElement( reader ) )
			{
				AdvanceReader( reader );
			}
			// The body runs at least once before CanReadElement is consulted, and the reader moves
			// forward only while HasElementName holds.
			do
			{
				if ( reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute )
				{
					bodyReader.ReadContent( reader, response );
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
