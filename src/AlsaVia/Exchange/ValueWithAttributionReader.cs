using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a ConditionList: the "Value" element goes through the shared ExtendedPropertyReader
	/// into Condition, and the "Attribution" texts become Values.
	/// </summary>
	internal class ValueWithAttributionReader : ElementReader<ConditionList>
	{
		private ExtendedPropertyReader conditionReader;

		public ValueWithAttributionReader (string elementName) : base(elementName)
		{
		}

		/// <summary>
		/// Returns the shared reader for this element name, creating and registering it on first
		/// use.
		/// </summary>
		public static ValueWithAttributionReader GetOrCreate(string elementName)
		{
			ValueWithAttributionReader reader = ElementObjectRegistry.FindElement<ValueWithAttributionReader>(elementName);
			if (reader == null)
			{
				reader = new ValueWithAttributionReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ConditionList conditionList)
		{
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
		                case "Value":
			                {
				                // The nested reader is fetched from the registry under "Value", so
				                // all callers share one instance.
				                conditionReader = ExtendedPropertyReader.GetOrCreate("Value");
				                conditionList.Condition = conditionReader.CreateAndRead(xmlReader.ReadSubtree());
				                // After the subtree is consumed, the outer reader is moved past
				                // the element's attributes so the next sibling is read.
				                SkipAttributesOfElement (xmlReader, "Value");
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
				                // Each read replaces Values; with no "Attribution" children it
				                // becomes an empty array.
				                conditionList.Values = attributions.ToArray();
				                break;
			                }
	                }
				}
				if (HasElementName)
                { 
                    AdvanceReader (xmlReader);
                }
			}
			while (CanReadElement (xmlReader));
		}        
	}
}
