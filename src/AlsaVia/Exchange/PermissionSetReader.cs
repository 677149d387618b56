/*
 * Reads a permission set element into FolderPermissionData, with one boolean property per known
 * child name: CreateAssociated, CreateContents, CreateHierarchy, Delete, Modify, Read and
 * ViewPrivateItems. Each value is element text converted with Convert.ToBoolean. Only
 * ViewPrivateItems also sets a Specified flag here.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    internal class PermissionSetReader : ElementReader<FolderPermissionData>
    {
        public PermissionSetReader (string tag) : base (tag) { }

        public static PermissionSetReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<PermissionSetReader> (tag);

            if (obj == null)
            {
                obj = new PermissionSetReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        /// <summary>
        /// Names not listed are ignored, and an empty element leaves its property unchanged because
        /// there is no text node to read.
        /// </summary>
        public override void ReadContent (XmlReader reader, FolderPermissionData permissionData)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    case "CreateAssociated":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string createAssociatedXmlStr = reader.Value;
                        // Convert.ToBoolean accepts "true" or "false" in any letter case with
                        // surrounding white space; other text such as "1" throws FormatException,
                        // which propagates out of ReadContent.
                        permissionData.CreateAssociated = Convert.ToBoolean (createAssociatedXmlStr);
                    break;

                    case "CreateContents":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string createContentXmlStr = reader.Value;
                        // The CreateContents element is stored in the CreateContent property.
                        permissionData.CreateContent = Convert.ToBoolean (createContentXmlStr);
                    break;

                    case "CreateHierarchy":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string creatheirarchyXmlStr = reader.Value;
                        permissionData.CreateHierarchy = Convert.ToBoolean (creatheirarchyXmlStr);
                    break;

                    case "Delete":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string deleteXmlStr = reader.Value;
                        permissionData.Delete = Convert.ToBoolean (deleteXmlStr);
                    break;

                    case "Modify":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string modifyXmlStr = reader.Value;
                        permissionData.Modify = Convert.ToBoolean (modifyXmlStr);
                    break;

                    case "Read":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string readXmlStr = reader.Value;
                        permissionData.Read = Convert.ToBoolean (readXmlStr);
                    break;

                    case "ViewPrivateItems":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string viewPrivateItemXmlStr = reader.Value;
                        permissionData.ViewPrivateItems = Convert.ToBoolean (viewPrivateItemXmlStr);
                        // Set after the conversion. <ViewPrivateItems>true</ViewPrivateItems> sets
                        // both properties to true, <ViewPrivateItems/> sets neither, and a value
                        // that fails to convert leaves ViewPrivateItemsSpecified as it was.
                        permissionData.ViewPrivateItemsSpecified = true;
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
