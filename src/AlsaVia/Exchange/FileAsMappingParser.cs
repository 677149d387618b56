/*
 * Maps a name-ordering label onto FileAsMappingType through one static switch. Labels are compound
 * words matched exactly and case-sensitively, and anything unlisted throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to FileAsMappingType enums
    internal class FileAsMappingParser
    {
        public FileAsMappingParser() { }

        /// <summary>
        /// Input is used unchanged, so surrounding spaces make even a listed label fail.
        /// </summary>
        public static FileAsMappingType ParseFileAsMapping(string value)
        {
            switch (value)
            {
                // "None" and "Empty" are two distinct labels that return different members, so
                // neither stands in for the other.
                case "None":
                    return FileAsMappingType.None;
                // Word order and the Comma or Space marker both matter: "LastCommaFirst",
                // "LastFirst" and "LastSpaceFirst" are three separate members, and
                // "FirstCommaLast" matches nothing.
                case "LastCommaFirst":
                    return FileAsMappingType.LastCommaFirst;
                case "FirstSpaceLast":
                    return FileAsMappingType.FirstSpaceLast;
                case "Company":
                    return FileAsMappingType.Company;
                // Longer labels do not match by prefix, so "LastCommaFirstCompany" only returns
                // LastCommaFirstCompany, never LastCommaFirst.
                case "LastCommaFirstCompany":
                    return FileAsMappingType.LastCommaFirstCompany;
                case "CompanyLastFirst":
                    return FileAsMappingType.CompanyLastFirst;
                case "LastFirst":
                    return FileAsMappingType.LastFirst;
                case "LastFirstCompany":
                    return FileAsMappingType.LastFirstCompany;
                case "CompanyLastCommaFirst":
                    return FileAsMappingType.CompanyLastCommaFirst;
                case "LastFirstSuffix":
                    return FileAsMappingType.LastFirstSuffix;
                case "LastSpaceFirstCompany":
                    return FileAsMappingType.LastSpaceFirstCompany;
                case "CompanyLastSpaceFirst":
                    return FileAsMappingType.CompanyLastSpaceFirst;
                case "LastSpaceFirst":
                    return FileAsMappingType.LastSpaceFirst;
                case "DisplayName":
                    return FileAsMappingType.DisplayName;
                case "FirstName":
                    return FileAsMappingType.FirstName;
                case "LastFirstMiddleSuffix":
                    return FileAsMappingType.LastFirstMiddleSuffix;
                case "LastName":
                    return FileAsMappingType.LastName;
                case "Empty":
                    return FileAsMappingType.Empty;
                default:
                    // Null input also arrives here, printed as empty quotes.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'FileAsMappingType'.", value));
            }
        }
    }
}
