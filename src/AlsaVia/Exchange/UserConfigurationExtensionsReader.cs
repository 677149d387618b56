/*
 * Fills a PermissionSet2 from a user configuration element. The UserEnabledExtensions and
 * UserDisabledExtensions lists become the Allowed and Denied string arrays, and UserId text
 * becomes Scope. EnabledOnly becomes IsInherited, with IsDefault set to true. Each list is read
 * through its own subtree reader, which collects the text of every String child.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class UserConfigurationExtensionsReader : ElementReader<PermissionSet2>
	{
		public UserConfigurationExtensionsReader(string name) : base(name)
		{
		}

		public static UserConfigurationExtensionsReader GetOrCreate(string name)
		{
			UserConfigurationExtensionsReader instance = ElementObjectRegistry.FindElement<UserConfigurationExtensionsReader>(name);
			if (instance == null)
			{
				instance = new UserConfigurationExtensionsReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, PermissionSet2 permissions)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName = xmlReader.LocalName;
					if (!(localName == "UserEnabledExtensions"))
					{
						if (!(localName == "UserDisabledExtensions"))
						{
							if (!(localName == "UserId"))
							{
								if (localName == "EnabledOnly")
								{
									// ReadContentAsBoolean follows XmlConvert rules, so "true",
									// "false", "1" and "0" are accepted. IsDefault is set only
									// after that read succeeds.
									permissions.IsInherited = xmlReader.ReadContentAsBoolean();
									permissions.IsDefault = true;
								}
							}
							else
							{
								permissions.Scope = xmlReader.ReadContentAsString();
							}
						}
						else
						{
							// Each element gets a new list, so a repeated UserDisabledExtensions
							// replaces Denied. One with no String children gives an empty array
							// rather than null.
							XmlReader subtreeReader = xmlReader.ReadSubtree();
							List<string> list = new List<string>();
							while (this.HasMoreContent(subtreeReader))
							{
								if (xmlReader.NodeType == XmlNodeType.Element)
								{
									string localName2 = subtreeReader.LocalName;
									if (localName2 != null && localName2 == "String")
									{
										// Read moves from the String start tag to its text node,
										// so <String>abc</String> adds "abc".
										subtreeReader.Read();
										string value = subtreeReader.Value;
										list.Add(value);
									}
								}
								base.AdvanceReader(subtreeReader);
							}
							permissions.Denied = list.ToArray();
						}
					}
					else
					{
						XmlReader subtreeReader2 = xmlReader.ReadSubtree();
						List<string> list2 = new List<string>();
						while (this.HasMoreContent(subtreeReader2))
						{
							if (xmlReader.NodeType == XmlNodeType.Element)
							{
								string localName3 = subtreeReader2.LocalName;
								if (localName3 != null && localName3 == "String")
								{
									subtreeReader2.Read();
									string value2 = subtreeReader2.Value;
									list2.Add(value2);
								}
							}
							base.AdvanceReader(subtreeReader2);
						}
						// Allowed is filled the same way, from the String children of
						// UserEnabledExtensions.
						permissions.Allowed = list2.ToArray();
					}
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
