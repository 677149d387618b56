/*
 * Reads a delete-from-folder state element into an EmptyAction and recognises no child names of
 * its own. Every element or attribute node is passed to the SharedPropertiesReader, whose
 * ReadContent moves the same XmlReader forward before control returns here.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DeleteFromFolderStateReader : ElementReader<EmptyAction>
	{
		private SharedPropertiesReader sharedPropertiesReader;

		public DeleteFromFolderStateReader(string name) : base(name)
		{
			// Fetched once per instance under a null name, so it is ready before ReadContent runs.
			this.sharedPropertiesReader = SharedPropertiesReader.GetOrCreate(null);
		}

		public static DeleteFromFolderStateReader GetOrCreate(string name)
		{
			DeleteFromFolderStateReader instance = ElementObjectRegistry.FindElement<DeleteFromFolderStateReader>(name);
			if (instance == null)
			{
				instance = new DeleteFromFolderStateReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, EmptyAction action)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					this.sharedPropertiesReader.ReadContent(xmlReader, action);
				}
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
