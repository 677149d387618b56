/*
 * Builds restriction objects for Exchange item searches. Small factories create a field path, a
 * text value or a single comparison, and the other helpers put these together into compound
 * filters. Substring tests are ContainsFilter instances in Substring mode, category tests are
 * built through CreateIsEqualTo and CreateIsNotEqualTo, and a date search becomes an AndFilter
 * over two bounds on one field. Every value is carried as a string, so booleans, importance and
 * dates are converted to text first.
 */
using System;
using System.Globalization;
using AlsaVia.Exchange;

namespace AlsaVia.Net
{
    static class FilterBuilder
    {
        internal const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// Produces two substring tests on the same field, one ignoring case and one also ignoring
        /// non-spacing characters, grouped under a GetItemResponse.
        /// </summary>
        internal static FilterBase CreateCaseInsensitiveContainsFilter(string queryString, UnindexedFieldURIType unindexedFieldUri)
        {
            ContainsFilter isSubstringRestriction =
                CreateIsSubstringRestriction(queryString, ContainmentComparisonType.IgnoreCase, unindexedFieldUri);

            ContainsFilter isEqualRestriction =
                CreateIsSubstringRestriction(
                    queryString,
                    ContainmentComparisonType.IgnoreCaseAndNonSpacingCharacters,
                    unindexedFieldUri);

            GetItemResponse restriction = new GetItemResponse();
            restriction.Filters = new FilterBase[] { isSubstringRestriction, isEqualRestriction };

            return restriction;
        }

        /// <summary>
        /// Uses the query text as the value and itemCategories as the target. The NotContains
        /// variant below differs only in calling CreateIsNotEqualTo.
        /// </summary>
        internal static FilterBase CreateCategoriesContainsFilter(string queryString)
        {
            ContainsValue value = CreateStringValue(queryString);
            FilterBase restriction = CreateIsEqualTo(CreateFieldUri(UnindexedFieldURIType.itemCategories), value);

            return restriction;
        }

        internal static FilterBase CreateCategoriesNotContainsFilter(string queryString)
        {
            ContainsValue value = CreateStringValue(queryString);
            FilterBase restriction = CreateIsNotEqualTo(CreateFieldUri(UnindexedFieldURIType.itemCategories), value);

            return restriction;
        }

        /// <summary>
        /// With no extended field, the single filter on fieldURI is returned as it is. Otherwise a
        /// second substring test with the same text on the extended field is added, and both are
        /// grouped under a GetItemResponse.
        /// </summary>
        internal static FilterBase CreateContainsFilterWithFallback(
            string queryString,
            UnindexedFieldURIType fieldURI,
            UnindexedFieldURIType? fieldExtendedURI)
        {
            ContainsFilter isSubstringRestriction = CreateIgnoreCaseContainsExpression(queryString);
            isSubstringRestriction.Property = CreateFieldUri(fieldURI);

            if (!fieldExtendedURI.HasValue)
            {
                return isSubstringRestriction;
            }

            ContainsFilter isSubstringRestrictionExtended = CreateIgnoreCaseContainsExpression(queryString);
            isSubstringRestrictionExtended.Mode = ContainmentModeType.Substring;
            isSubstringRestrictionExtended.Property = CreateFieldUri(fieldExtendedURI.Value);

            GetItemResponse restriction = new GetItemResponse();
            restriction.Filters = new FilterBase[] { isSubstringRestriction, isSubstringRestrictionExtended };

            return restriction;
        }

        /// <summary>
        /// Leaves Property unset, so callers must assign the field before using the filter, as
        /// CreateContainsFilterWithFallback does.
        /// </summary>
        internal static ContainsFilter CreateIgnoreCaseContainsExpression(string queryString)
        {
            ContainsFilter restriction = new ContainsFilter();
            restriction.Constant = new ContainsValue { Value = queryString };
            restriction.Comparison = ContainmentComparisonType.IgnoreCase;
            restriction.IsComparisonSet = true;
            restriction.Mode = ContainmentModeType.Substring;
            restriction.IsModeSet = true;

            return restriction;
        }

        static ContainsFilter CreateIsSubstringRestriction(
            string queryString,
            ContainmentComparisonType containmentComparisonType,
            UnindexedFieldURIType unindexedFieldUri)
        {
            ContainsFilter restriction = new ContainsFilter();
            restriction.Constant = new ContainsValue { Value = queryString };
            restriction.Comparison = containmentComparisonType;
            restriction.IsComparisonSet = true;
            restriction.Mode = ContainmentModeType.Substring;
            restriction.IsModeSet = true;
            restriction.Property = CreateFieldUri(unindexedFieldUri);

            return restriction;
        }

        /// <summary>
        /// Wraps the value in a new PayloadHolder and sets the field as Target. CreateIsNotEqualTo
        /// builds the same shape with ArchiveItemOperation.
        /// </summary>
        internal static CreateItemOperation CreateIsEqualTo(PropertyPath property, ContainsValue value)
        {
            CreateItemOperation restriction = new CreateItemOperation();
            restriction.Payload = new PayloadHolder();
            restriction.Payload.Content = value;
            restriction.Target = property;

            return restriction;
        }

        internal static FilterBase CreateIsNotEqualTo(PropertyPath property, ContainsValue value)
        {
            ArchiveItemOperation restriction = new ArchiveItemOperation();
            restriction.Payload = new PayloadHolder();
            restriction.Payload.Content = value;
            restriction.Target = property;

            return restriction;
        }

        internal static UnindexedFieldPropertyPath CreateFieldUri(UnindexedFieldURIType unindexedFieldUri)
        {
            return new UnindexedFieldPropertyPath { FieldUri = unindexedFieldUri };
        }

        internal static ContainsValue CreateStringValue(string valueString)
        {
            return new ContainsValue { Value = valueString };
        }

        internal static ContainsValue CreateBooleanValue(bool value)
        {
            // The lower-case literals are written out because bool.ToString yields "True" and
            // "False".
            return new ContainsValue { Value = value ? "true" : "false" };
        }

        internal static ContainsValue CreateImportanceValue(MsExchangeItemImportance importance)
        {
            // Uses the enum member name as the value text, so renaming a member of
            // MsExchangeItemImportance changes what is sent.
            return new ContainsValue { Value = importance.ToString() };
        }

        /// <summary>
        /// Covers the whole calendar day that contains value, because .Date drops the time before
        /// either bound is built. The first bound is that day's midnight and the second is the next
        /// midnight, both in the clock of value's Kind. A time late in the day and a time just
        /// after its midnight therefore give the same pair of bounds.
        /// </summary>
        internal static FilterBase CreateDateRangeFilter(
            DateTime value,
            UnindexedFieldURIType unindexedFieldUri)
        {
            MoveItemOperation isGreaterThanOrEqual = new MoveItemOperation();
            isGreaterThanOrEqual.Target = CreateFieldUri(unindexedFieldUri);
            isGreaterThanOrEqual.Payload = new PayloadHolder();
            isGreaterThanOrEqual.Payload.Content = CreateDateValue(value.Date);

            DeleteItemOperation isLessThan = new DeleteItemOperation();
            isLessThan.Target = CreateFieldUri(unindexedFieldUri);
            isLessThan.Payload = new PayloadHolder();
            isLessThan.Payload.Content = CreateDateValue(value.Date.AddDays(1));

            AndFilter restriction = new AndFilter();
            restriction.Filters = new FilterBase[] { isGreaterThanOrEqual, isLessThan };

            return restriction;
        }

        /// <summary>
        /// Converts to UTC before formatting so the literal Z in DateTimeFormat holds.
        /// ToUniversalTime treats an Unspecified kind as local time and leaves a UTC value
        /// unchanged.
        /// </summary>
        internal static ContainsValue CreateDateValue(DateTime d)
        {
            return new ContainsValue { Value = d.ToUniversalTime().ToString(DateTimeFormat, CultureInfo.InvariantCulture) };
        }
    }
}
