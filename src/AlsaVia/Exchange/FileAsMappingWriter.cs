/*
 * Writes a file-as mapping value to an XmlWriter as its member name, chosen from eighteen literals
 * by one switch. A value that matches none of them throws ArgumentOutOfRangeException, and nothing
 * is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FileAsMappingWriter
	{
		public static void WriteFileAsMapping(XmlWriter writer, FileAsMappingType value)
		{
			FileAsMappingType fileAsMappingType = value;
			switch (fileAsMappingType)
			{
			// None and Empty are two distinct accepted values with different output: None writes
			// None and Empty writes Empty.
			case FileAsMappingType.None:
				writer.WriteValue("None");
				return;
			// Each literal spells its member name exactly, including the Comma and Space words, so
			// LastCommaFirst writes the text LastCommaFirst, not a formatted name.
			case FileAsMappingType.LastCommaFirst:
				writer.WriteValue("LastCommaFirst");
				return;
			case FileAsMappingType.FirstSpaceLast:
				writer.WriteValue("FirstSpaceLast");
				return;
			case FileAsMappingType.Company:
				writer.WriteValue("Company");
				return;
			case FileAsMappingType.LastCommaFirstCompany:
				writer.WriteValue("LastCommaFirstCompany");
				return;
			case FileAsMappingType.CompanyLastFirst:
				writer.WriteValue("CompanyLastFirst");
				return;
			case FileAsMappingType.LastFirst:
				writer.WriteValue("LastFirst");
				return;
			case FileAsMappingType.LastFirstCompany:
				writer.WriteValue("LastFirstCompany");
				return;
			case FileAsMappingType.CompanyLastCommaFirst:
				writer.WriteValue("CompanyLastCommaFirst");
				return;
			case FileAsMappingType.LastFirstSuffix:
				writer.WriteValue("LastFirstSuffix");
				return;
			case FileAsMappingType.LastSpaceFirstCompany:
				writer.WriteValue("LastSpaceFirstCompany");
				return;
			case FileAsMappingType.CompanyLastSpaceFirst:
				writer.WriteValue("CompanyLastSpaceFirst");
				return;
			case FileAsMappingType.LastSpaceFirst:
				writer.WriteValue("LastSpaceFirst");
				return;
			case FileAsMappingType.DisplayName:
				writer.WriteValue("DisplayName");
				return;
			case FileAsMappingType.FirstName:
				writer.WriteValue("FirstName");
				return;
			case FileAsMappingType.LastFirstMiddleSuffix:
				writer.WriteValue("LastFirstMiddleSuffix");
				return;
			case FileAsMappingType.LastName:
				writer.WriteValue("LastName");
				return;
			// Empty is the last case; a member added after it without a case here reaches the
			// throw.
			case FileAsMappingType.Empty:
				writer.WriteValue("Empty");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
