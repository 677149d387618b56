/*
 * Reads one XML element into a ResponseKindXLIV by passing each element or attribute node it
 * reaches to a ResponseBodyReader. Instance returns the reader registered under a name, or creates
 * and registers one.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class QuotaReader : ElementReader<ResponseKindXLIV>
	{
		ResponseBodyReader bodyReader;

		public QuotaReader( string name ) : base( name )
		{
			bodyReader = ResponseBodyReader.GetInstance( null );
		}

		public static QuotaReader Instance( string name )
		{
			// Only a null lookup leads to a new reader being built and registered; otherwise the
			// registered one is reused.
			QuotaReader instance = ElementObjectRegistry.FindElement<QuotaReader>( name );
			if ( instance == null )
			{
				instance = new QuotaReader( name );
				ElementObjectRegistry.RegisterElement( instance );
			}
			return instance;
		}

		public override void ReadContent( System.Xml.XmlReader reader, ResponseKindXLIV response )
		{
			if ( ReadUntilElement( reader ) )
			{
				AdvanceReader( reader );
			}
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
