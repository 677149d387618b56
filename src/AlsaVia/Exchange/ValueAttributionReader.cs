using System;
using System.Collections.Generic;
using System.Xml;

 
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a RangeList: the "Value" texts under "Values" become Starts, and the "Attribution"
	/// texts under "Attributions" become Ends.
	/// </summary>
	internal class ValueAttributionReader : ElementReader<RangeList>
	{
		public ValueAttributionReader (string elementName) : base(elementName)
		{
		}

		/// <summary>
		/// Returns the reader registered for this element name, so repeated calls share one
		/// instance; the first call creates it and registers it.
		/// </summary>
		public static ValueAttributionReader GetOrCreate(string elementName)
		{
			ValueAttributionReader reader = ElementObjectRegistry.FindElement<ValueAttributionReader>(elementName);
			if (reader == null)
			{
				reader = new ValueAttributionReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, RangeList rangeList)
		{
		    // If the reader is positioned before the element, move past its start so the loop
		    // begins on the first child.
		    if (ReadUntilElement(xmlReader))
            {
                AdvanceReader (xmlReader);	
            }

		    do
			{
				if( xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
	                switch (xmlReader.LocalName)
	                {
		                case "Values":
			                {
				                // The subtree reader is limited to the Values element, so the
				                // inner loop cannot run past its end.
				                XmlReader values_subtree = xmlReader.ReadSubtree();
				                List<string> values = new List<string>();
				                while (HasMoreContent (values_subtree))
				                {
					                if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        string LocalName = values_subtree.LocalName;
		                                // Only "Value" children are collected; other children are
		                                // stepped over. No "Value" children gives an empty Starts
		                                // array, not null.
		                                if (LocalName != null && LocalName == "Value" )
		                                {
			                                // Moves onto the text node; an empty element gives an
			                                // empty string.
			                                string value = string.Empty;
			                                if (!values_subtree.IsEmptyElement)
			                                {
			                                    values_subtree.Read();
			                                    value = values_subtree.Value;
			                                }
			                                values.Add(value);
		                                }

					                }   
					                AdvanceReader (values_subtree);
				                }				    
				                rangeList.Starts = values.ToArray();
				                break;
			                }
		                case "Attributions":
			                {
				                XmlReader attributions_subtree = xmlReader.ReadSubtree();
				                List<string> attributions = new List<string>();
				                while (HasMoreContent (attributions_subtree))
				                {
					                if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        string LocalName = attributions_subtree.LocalName;
		                                if (LocalName != null && LocalName == "Attribution" )
		                                {
			                                attributions_subtree.Read();
			                                string attribution = attributions_subtree.Value;
			                                attributions.Add(attribution);
		                                }

					                }   
					                AdvanceReader (attributions_subtree);
				                }				    
				                rangeList.Ends = attributions.ToArray();
				                break;
			                }
	                }
				}
				// Advance only when the base class reports an element name, so the do/while loop
				// makes progress and does not repeat the same node.
				if (HasElementName)
                { 
                    AdvanceReader (xmlReader);
                }
			}
			while (CanReadElement (xmlReader));
		}        
	}
}
