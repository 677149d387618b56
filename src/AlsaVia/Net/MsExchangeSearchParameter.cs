using System;
using AlsaVia.Exchange;
using System.Collections.Generic;
using System.Globalization;

namespace AlsaVia.Net
{
    /// <summary>
    /// Helper object for setup Microsoft Exchange &amp; 365 search query.
    /// </summary>
    public class MsExchangeSearchParameter
    {
        /// <summary>
        /// Always set by the private constructor; every public factory builds a new instance, so
        /// combining parameters never alters the ones passed in.
        /// </summary>
        private readonly FilterBase searchExpression;

        private MsExchangeSearchParameter(FilterBase expression)
        {
            searchExpression = expression;
        }

        internal FilterBase SearchExpression
        {
            get
            {
                return searchExpression;
            }
        }

        /// <summary>
        /// Performs a boolean AND operation on a set of search parameters.
        /// </summary>
        /// <param name="parameters">
        /// The search parameters to combine into a single AND expression.
        /// </param>
        /// <returns>
        /// A new AND search parameter that is a combination of the specified search parameters.
        /// </returns>
        public static MsExchangeSearchParameter And(params MsExchangeSearchParameter[] parameters)
        {
            // Null entries are dropped first, so And(a, null) behaves like And(a); an array with
            // only nulls still throws.
            parameters = NormalizeParameters(parameters);
            // A single remaining parameter is returned as is rather than wrapped, so And(a) and a
            // share the same expression object.
            if (parameters.Length == 1)
            {
                return parameters[0];
            }
            AndFilter andFilter = new AndFilter();
            // Child expressions are shared by reference, not copied; a later LowerCaseBodies on
            // the combined parameter also changes the children.
            andFilter.Filters = GetExpressions(parameters);
            return Create(andFilter);
        }

        /// <summary>
        /// Performs a boolean OR operation on a set of search parameters.
        /// </summary>
        /// <param name="parameters">
        /// The search parameters  to combine into a single OR expression.
        /// </param>
        /// <returns>
        /// A new OR search parameter that combines the specified search parameters.
        /// </returns>
        public static MsExchangeSearchParameter Or(params MsExchangeSearchParameter[] parameters)
        {
            // Same normalisation as And: nulls removed, empty result throws, one survivor returned
            // unwrapped.
            parameters = NormalizeParameters(parameters);
            if (parameters.Length == 1)
            {
                return parameters[0];
            }
            // This type is used as the OR node here; its Filters get the child expressions in
            // argument order.
            GetItemResponse orFilter = new GetItemResponse();
            orFilter.Filters = GetExpressions(parameters);
            return Create(orFilter);
        }

        /// <summary>
        /// Performs a boolean NOT operation on a search parameter
        /// </summary>
        /// <param name="parameter">
        /// The search parameter to negate.
        /// </param>
        /// <returns>
        /// A new parameter representing the NOT of the specified search parameter.
        /// </returns>
        public static MsExchangeSearchParameter Not(MsExchangeSearchParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            NotFilter notFilter = new NotFilter();
            // The inner expression is shared, so negating the same parameter twice wraps one
            // object in two NotFilter nodes.
            notFilter.Filter = parameter.searchExpression;
            return Create(notFilter);
        }

        /// <summary>
        /// Returns a search parameter that matches messages that arrived on the specified date.
        /// </summary>
        public static MsExchangeSearchParameter Arrived(DateTime on)
        {
            // Dates before 1970 are rejected; the time of day is passed on and handling of it is
            // left to CreateDateRangeFilter.
            if (on.Year < 1970)
            {
                throw ArgumentErrors.ArgumentOutOfRange("on", on, "Argument is out of range of valid values.");
            }
            FilterBase message = FilterBuilder.CreateDateRangeFilter(on, UnindexedFieldURIType.itemDateTimeReceived);
            return Create(message);
        }

        /// <summary>
        /// Returns a search parameter that matches messages that arrived within the specified date range.
        /// </summary>
        /// <param name="since">
        /// Matches messages arrived on or later than this date. Parameter can be empty.
        /// </param>
        /// <param name="before">
        /// Matches messages arrived on or earlier than this date. Parameter can be empty.
        /// </param>
        public static MsExchangeSearchParameter Arrived(DateTime? since, DateTime? before)
        {
            // Each bound is optional, but a range with neither bound would match everything, so
            // that case throws.
            if (!since.HasValue && !before.HasValue)
            {
                throw new ArgumentException("At least one date must have a value.");
            }
            // Equal bounds are allowed; only before earlier than since is an error, reported
            // against "since".
            if ((since.HasValue && before.HasValue) &&
                (before.GetValueOrDefault() < since.GetValueOrDefault()))
            {
                throw new ArgumentException("Lower bound is greater that upper bound.", "since");
            }
            FilterBase message = null;
            // MoveItemOperation serves as the lower bound and DeleteItemOperation as the upper
            // bound; Sent uses the same pair.
            MoveItemOperation lowerBound = null;
            DeleteItemOperation upperBound = null;
            // One field path object is shared by both bound nodes.
            UnindexedFieldPropertyPath fieldUri = FilterBuilder.CreateFieldUri(UnindexedFieldURIType.itemDateTimeReceived);
            if (since.HasValue)
            {
                lowerBound = new MoveItemOperation();
                lowerBound.Target = fieldUri;
                lowerBound.Payload = new PayloadHolder();
                lowerBound.Payload.Content = FilterBuilder.CreateDateValue(since.Value);
                // With only since given, the lower bound alone is the result; a later upper bound
                // overwrites it.
                message = lowerBound;
            }
            if (before.HasValue)
            {
                upperBound = new DeleteItemOperation();
                upperBound.Target = fieldUri;
                upperBound.Payload = new PayloadHolder();
                upperBound.Payload.Content = FilterBuilder.CreateDateValue(before.Value);
                message = upperBound;
            }
            // With both bounds, the two nodes are joined under AND, lower bound first.
            if ((upperBound != null) && (lowerBound != null))
            {
                AndFilter bothBounds = new AndFilter();
                bothBounds.Filters = new FilterBase[] { lowerBound, upperBound };
                message = bothBounds;
            }
            return Create(message);
        }

        /// <summary>
        /// Returns a search parameter that matches messages that were sent on the specified date.
        /// </summary>
        public static MsExchangeSearchParameter Sent(DateTime on)
        {
            // Same 1970 lower limit as Arrived(DateTime), but on the sent time field.
            if (on.Year < 1970)
            {
                throw ArgumentErrors.ArgumentOutOfRange("on", on, "Argument is out of range of valid values.");
            }
            FilterBase message = FilterBuilder.CreateDateRangeFilter(on, UnindexedFieldURIType.itemDateTimeSent);
            return Create(message);
        }

        /// <summary>
        /// Returns a search parameter that matches messages that were sent within the specified date range.
        /// </summary>
        /// <param name="since">
        /// Matches messages sent on or later than this date. Parameter can be empty.
        /// </param>
        /// <param name="before">
        /// Matches messages sent on or earlier than this date. Parameter can be empty.
        /// </param>
        public static MsExchangeSearchParameter Sent(DateTime? since, DateTime? before)
        {
            // Same rules as Arrived(since, before): at least one bound, and before must not
            // precede since.
            if (!since.HasValue && !before.HasValue)
            {
                throw new ArgumentException("At least one date must have a value.");
            }
            if ((since.HasValue && before.HasValue) &&
                (before.GetValueOrDefault() < since.GetValueOrDefault()))
            {
                throw new ArgumentException("Lower bound is greater that upper bound.", "since");
            }
            FilterBase message = null;
            MoveItemOperation lowerBound = null;
            DeleteItemOperation upperBound = null;
            UnindexedFieldPropertyPath fieldUri = FilterBuilder.CreateFieldUri(UnindexedFieldURIType.itemDateTimeSent);
            if (since.HasValue)
            {
                lowerBound = new MoveItemOperation();
                lowerBound.Target = fieldUri;
                lowerBound.Payload = new PayloadHolder();
                lowerBound.Payload.Content = FilterBuilder.CreateDateValue(since.Value);
                message = lowerBound;
            }
            if (before.HasValue)
            {
                upperBound = new DeleteItemOperation();
                upperBound.Target = fieldUri;
                upperBound.Payload = new PayloadHolder();
                upperBound.Payload.Content = FilterBuilder.CreateDateValue(before.Value);
                message = upperBound;
            }
            // Checks the inputs rather than the nodes as Arrived does; the result is the same
            // because each node exists exactly when its input has a value.
            if (since.HasValue && before.HasValue)
            {
                AndFilter bothBounds = new AndFilter();
                bothBounds.Filters = new FilterBase[] { lowerBound, upperBound };
                message = bothBounds;
            }
            return Create(message);
        }

        /// <summary>
        /// Returns a message size search parameter.
        /// </summary>
        /// <param name="min">Lower bound. Parameter can be empty.</param>
        /// <param name="max">Upper bound. Parameter can be empty.</param>
        public static MsExchangeSearchParameter Size(long? min, long? max)
        {
            // Bounds are in the units of the item size field; at least one must be given and
            // neither may be negative.
            if (!min.HasValue && !max.HasValue)
            {
                throw new ArgumentException("At least one bound have to have a value.");
            }
            if (min.HasValue && min.GetValueOrDefault() < 0L)
            {
                throw ArgumentErrors.ArgumentOutOfRange("min", min, "Argument is out of range of valid values.");
            }
            if (max.HasValue && max.GetValueOrDefault() < 0L)
            {
                throw ArgumentErrors.ArgumentOutOfRange("max", max, "Argument is out of range of valid values.");
            }
            // min equal to max is allowed and matches a single size; only min greater than max
            // throws.
            if ((min.HasValue && max.HasValue) &&
                (min.GetValueOrDefault() > max.GetValueOrDefault()))
            {
                throw new ArgumentException("Lower bound is greater that upper bound.", "min");
            }
            FilterBase message = null;
            MoveItemOperation lowerBound = null;
            // Unlike the date ranges, the upper bound here uses UpdateItemOperation.
            UpdateItemOperation upperBound = null;
            UnindexedFieldPropertyPath fieldUri = FilterBuilder.CreateFieldUri(UnindexedFieldURIType.itemSize);
            if (min.HasValue)
            {
                lowerBound = new MoveItemOperation();
                lowerBound.Target = fieldUri;
                lowerBound.Payload = new PayloadHolder();
                // The size is sent as text using the current culture's ToString, e.g. 2048 becomes
                // "2048".
                lowerBound.Payload.Content = FilterBuilder.CreateStringValue(min.Value.ToString());
                message = lowerBound;
            }
            if (max.HasValue)
            {
                upperBound = new UpdateItemOperation();
                upperBound.Target = fieldUri;
                upperBound.Payload = new PayloadHolder();
                upperBound.Payload.Content = FilterBuilder.CreateStringValue(max.Value.ToString());
                message = upperBound;
            }
            // With both bounds set, the result is an AND of lower then upper, e.g. Size(1024,
            // 4096).
            if (min.HasValue && max.HasValue)
            {
                AndFilter bothBounds = new AndFilter();
                bothBounds.Filters = new FilterBase[] { lowerBound, upperBound };
                message = bothBounds;
            }
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the subject field with the specified substring.
        /// </summary>
        public static MsExchangeSearchParameter Subject(string substring)
        {
            if (substring == null)
            {
                throw new ArgumentNullException("substring");
            }
            if (substring.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "substring");
            }
            // Case-insensitive substring match on the subject only.
            FilterBase message = FilterBuilder.CreateCaseInsensitiveContainsFilter(substring, UnindexedFieldURIType.itemSubject);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the body, subject, sender, torecipients and cc recipients fields with the specified substring.
        /// </summary>
        public static MsExchangeSearchParameter FullText(string substring)
        {
            // Checked here so a null or empty string fails with this method's argument name before
            // any sub-builder runs.
            if (substring == null)
            {
                throw new ArgumentNullException("substring");
            }
            if (substring.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "substring");
            }
            MsExchangeSearchParameter ewsSearchParameter = Body(substring);
            MsExchangeSearchParameter ewsSearchParameter2 = Subject(substring);
            MsExchangeSearchParameter ewsSearchParameter3 = From(substring);
            MsExchangeSearchParameter ewsSearchParameter4 = To(substring);
            MsExchangeSearchParameter ewsSearchParameter5 = Category(substring);
            MsExchangeSearchParameter ewsSearchParameter6 = Cc(substring);
            MsExchangeSearchParameter ewsSearchParameter7 = Sender(substring);
            // The result is one OR over seven fields, subject first and body last; each
            // sub-builder also checks the string again.
            return Or(new MsExchangeSearchParameter[] { ewsSearchParameter2, ewsSearchParameter3, ewsSearchParameter4, ewsSearchParameter6, ewsSearchParameter7, ewsSearchParameter5, ewsSearchParameter });
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the body field with the specified substring.
        /// </summary>
        public static MsExchangeSearchParameter Body(string substring)
        {
            if (substring == null)
            {
                throw new ArgumentNullException("substring");
            }
            if (substring.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "substring");
            }
            // Body matching uses the same case-insensitive contains; LowerCaseBodies can later
            // lower-case this constant for a given culture.
            FilterBase message = FilterBuilder.CreateCaseInsensitiveContainsFilter(substring, UnindexedFieldURIType.itemBody);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the sender field with the specified address.
        /// </summary>
        public static MsExchangeSearchParameter From(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            if (address.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "address");
            }
            // No fallback field is given for the From address; To and Cc pass a display-field
            // fallback.
            FilterBase message = FilterBuilder.CreateContainsFilterWithFallback(address, UnindexedFieldURIType.messageFrom, null);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the To recipient field with the specified address.
        /// </summary>
        public static MsExchangeSearchParameter To(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            if (address.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "address");
            }
            // Recipient searches also give the display To field as a fallback.
            FilterBase message = FilterBuilder.CreateContainsFilterWithFallback(address, UnindexedFieldURIType.messageToRecipients, UnindexedFieldURIType.itemDisplayTo);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the Cc recipient field with the specified address.
        /// </summary>
        public static MsExchangeSearchParameter Cc(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            if (address.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "address");
            }
            FilterBase message = FilterBuilder.CreateContainsFilterWithFallback(address, UnindexedFieldURIType.messageCcRecipients, UnindexedFieldURIType.itemDisplayCc);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the Sender field with the specified address.
        /// </summary>
        public static MsExchangeSearchParameter Sender(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            if (address.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "address");
            }
            FilterBase message = FilterBuilder.CreateContainsFilterWithFallback(address, UnindexedFieldURIType.messageSender, null);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value in the categories field with the specified category.
        /// </summary>
        public static MsExchangeSearchParameter Category(string category)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }
            if (category.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "category");
            }
            FilterBase message = FilterBuilder.CreateCategoriesContainsFilter(category);
            return Create(message);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the categories field without the specified category.
        /// </summary>
        public static MsExchangeSearchParameter NotCategory(string category)
        {
            // Argument checks come from Category, so null or empty throws before negation.
            MsExchangeSearchParameter ewsSearchParameter = Category(category);
            return Not(ewsSearchParameter);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the Sender field without the specified address.
        /// </summary>
        public static MsExchangeSearchParameter NotFrom(string address)
        {
            MsExchangeSearchParameter ewsSearchParameter = From(address);
            return Not(ewsSearchParameter);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the To recipient field without the specified address.
        /// </summary>
        public static MsExchangeSearchParameter NotTo(string address)
        {
            MsExchangeSearchParameter ewsSearchParameter = To(address);
            return Not(ewsSearchParameter);
        }

        /// <summary>
        /// Constructs a search string that searches on the value 
        /// in the Cc recipient field without the specified address.
        /// </summary>
        public static MsExchangeSearchParameter NotCc(string address)
        {
            MsExchangeSearchParameter ewsSearchParameter = Cc(address);
            return Not(ewsSearchParameter);
        }

        /// <summary>
        /// Any status other than None becomes an equality test on the flag property with the
        /// mapped status text.
        /// </summary>
        public static MsExchangeSearchParameter HasFlag(MsExchangeFlagStatus flagStatus)
        {
            ExtendedPropertyPath flagProperty = MsExchangeFlag.BuildFlagDefinition();
            ContainsValue flagValue = new ContainsValue();
            if (flagStatus != MsExchangeFlagStatus.None)
            {
                flagValue.Value = ExchangeEnumMapper.ToFlagStatusString(flagStatus);
                return Create(FilterBuilder.CreateIsEqualTo(flagProperty, flagValue));
            }
            // None is built as NOT (property exists), so items whose flag property was never
            // set also match.
            SingleItemRequest flagExists = new SingleItemRequest();
            flagExists.Item = flagProperty;
            NotFilter notFilter = new NotFilter();
            notFilter.Filter = flagExists;
            return Create(notFilter);
        }

        /// <summary>
        /// Constructs a search string that searches on the "IsRead" 
        /// message field for the specified Boolean value.
        /// </summary>
        /// <param name="value"></param>
        public static MsExchangeSearchParameter IsRead(bool value)
        {
            UnindexedFieldPropertyPath fieldUri = FilterBuilder.CreateFieldUri(UnindexedFieldURIType.messageIsRead);
            ContainsValue constant = FilterBuilder.CreateBooleanValue(value);
            return Create(FilterBuilder.CreateIsEqualTo(fieldUri, constant));
        }

        public static MsExchangeSearchParameter IsDraft(bool value)
        {
            ContainsValue constant = FilterBuilder.CreateBooleanValue(value);
            UnindexedFieldPropertyPath fieldUri = FilterBuilder.CreateFieldUri(UnindexedFieldURIType.itemIsDraft);
            return Create(FilterBuilder.CreateIsEqualTo(fieldUri, constant));
        }

        public static MsExchangeSearchParameter Importance(MsExchangeItemImportance importance)
        {
            ContainsValue constant = FilterBuilder.CreateImportanceValue(importance);
            UnindexedFieldPropertyPath fieldUri = FilterBuilder.CreateFieldUri(UnindexedFieldURIType.itemImportance);
            return Create(FilterBuilder.CreateIsEqualTo(fieldUri, constant));
        }

        /// <summary>
        /// Changes the expression tree in place; parameters that share sub-expressions see the
        /// change as well.
        /// </summary>
        internal void LowerCaseBodies(CultureInfo culture)
        {
            LowerCaseBodies(culture, searchExpression);
        }

        private void LowerCaseBodies(CultureInfo culture, FilterBase filter)
        {
            // The walk goes into composite and NOT nodes so that nested body filters are reached
            // at any depth.
            if (filter is CompositeFilter)
            {
                FilterBase[] arr = ((CompositeFilter)filter).Filters;
                foreach (FilterBase current in arr)
                {
                    LowerCaseBodies(culture, current);
                }
            }
            NotFilter notFilter = filter as NotFilter;
            if (notFilter != null)
            {
                LowerCaseBodies(culture, notFilter.Filter);
            }
            ContainsFilter containsFilter = filter as ContainsFilter;
            if (containsFilter != null)
            {
                UnindexedFieldPropertyPath fieldPath = containsFilter.Property as UnindexedFieldPropertyPath;
                if (fieldPath == null)
                {
                    // Contains filters on extended properties have no field URI and are left
                    // unchanged.
                    return;
                }
                // Only body constants are lowered; subject and address constants keep their case.
                if (fieldPath.FieldUri == UnindexedFieldURIType.itemBody)
                {
                    containsFilter.Constant.Value = containsFilter.Constant.Value.ToLower(culture);
                }
            }
        }

        private static MsExchangeSearchParameter[] NormalizeParameters(MsExchangeSearchParameter[] parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            // The array is copied only when it holds a null, so the usual case avoids allocating.
            if (Array.IndexOf(parameters, null, 0, parameters.Length) >= 0)
            {
                List<MsExchangeSearchParameter> list = new List<MsExchangeSearchParameter>();
                foreach (MsExchangeSearchParameter current in parameters)
                {
                    if (current != null)
                    {
                        list.Add(current);
                    }
                }
                parameters = list.ToArray();
            }
            if (parameters.Length == 0)
            {
                throw new ArgumentException("At least one search parameter must be specified.", "parameters");
            }
            return parameters;
        }

        private static MsExchangeSearchParameter Create(FilterBase expression)
        {
            return new MsExchangeSearchParameter(expression);
        }

        private static FilterBase[] GetExpressions(IEnumerable<MsExchangeSearchParameter> parameters)
        {
            List<FilterBase> list = new List<FilterBase>();
            foreach (MsExchangeSearchParameter current in parameters)
            {
                list.Add(current.searchExpression);
            }
            return list.ToArray();
        }
    }
}
