/*
 * Turns search-filter XML into filter and operand objects, with one reader class for each element
 * kind. Most readers come from a static GetInstance, which returns the instance already registered
 * in ElementObjectRegistry for that type and element name, or else builds one and registers it.
 * Each read method walks the current element's children and switches on LocalName. It passes each
 * recognized child's subtree to the matching reader's CreateAndRead and stores the result on the
 * object being filled, while unrecognized names go to UnknownExpressionReader. The And and Not
 * readers call back into the expression readers, so nesting depth follows the input.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Fallback reader that the switch statements below use to move past elements they have no case
    /// for.
    /// </summary>
    internal class UnknownExpressionReader : XmlElementObject
    {

        public UnknownExpressionReader(string elementName) : base(elementName) { }

        /// <summary>
        /// Lazy registry lookup: the first call for a given element name constructs and registers
        /// an instance, and later calls with the same name get that instance back from FindElement.
        /// The constructors below call this with a null name, so all of them share one instance.
        /// </summary>
        public static UnknownExpressionReader GetInstance(string elementName)
        {
            UnknownExpressionReader retVal = ElementObjectRegistry.FindElement<UnknownExpressionReader>(elementName);
            if (retVal == null)
            {
                retVal = new UnknownExpressionReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Moves the reader along with the same ReadUntilElement / AdvanceReader / CanReadElement
        /// loop as the other readers, but nothing from the visited nodes is stored on the filter
        /// passed in.
        /// </summary>
        public void SkipUnknown(XmlReader reader, FilterBase m_searchExpression)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }

    /// <summary>
    /// Collects a flat sequence of sibling filter expressions into a CompositeFilter, with one
    /// reader per expression kind; AndReader uses it for the children of an And element.
    /// </summary>
    internal class ExpressionListReader : XmlElementObject
    {
        /// <summary>
        /// Only the fallback reader is fixed at construction. Each field below is assigned in its
        /// switch case just before use, so it holds the last reader that case looked up.
        /// </summary>
        private UnknownExpressionReader unknownReader;
        private ExcludesReader excludesReader;
        private FolderBatchReader isNotEqualToReader;
        private IsLessThanOrEqualToReader isLessThanOrEqualToReader;
        private IsEqualToReader isEqualToReader;
        private ItemBatchReader isGreaterThanReader;
        private NotReader notReader;
        private ContactBatchReader orReader;
        private IsGreaterThanOrEqualToReader isGreaterThanOrEqualToReader;
        private IsLessThanReader isLessThanReader;
        private AndReader andReader;
        private ContainsReader containsReader;
        private ExistsReader existsReader;

        /// <summary>
        /// Child readers are fetched lazily inside ReadExpressions instead of here. AndReader's
        /// constructor already fetches this class, and GetInstance registers only after the
        /// constructor returns, so an eager AndReader lookup here would recurse without end.
        /// </summary>
        public ExpressionListReader(string elementName) : base(elementName)
        {
            this.unknownReader = UnknownExpressionReader.GetInstance(null);
        }

        public static ExpressionListReader GetInstance(string elementName)
        {
            ExpressionListReader retVal = ElementObjectRegistry.FindElement<ExpressionListReader>(elementName);
            if (retVal == null)
            {
                retVal = new ExpressionListReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Appends every recognized child expression to m_searchExpression.Filters. The list is
        /// rebuilt and written back as a new array once the loop ends, so Filters is replaced in a
        /// single assignment.
        /// </summary>
        public void ReadExpressions(XmlReader reader, CompositeFilter m_searchExpression)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			
			// Existing filters are copied first, so repeated calls on the same composite add to it
			// instead of overwriting it. For example, one existing filter plus Excludes and And
			// children gives a Filters array of three.
			List<FilterBase> l;
			if(m_searchExpression.Filters == null)
				l = new List<FilterBase>();
			else
				l = new List<FilterBase>(m_searchExpression.Filters);
			do
			{
				// Attribute nodes are let through as well as elements, so an attribute whose local
				// name matches a case is handled the same way as a child element.
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch(reader.LocalName)
					{
							case "Excludes":
							excludesReader = ExcludesReader.GetInstance("Excludes");
							// ReadSubtree limits the child reader to this element and its
							// descendants, so a nested reader cannot consume siblings that belong
							// to this loop.
							l.Add(excludesReader.CreateAndRead(reader.ReadSubtree()));
							// After the subtree read, the same element name is passed to
							// SkipAttributesOfElement before the loop advances, which keeps the
							// outer reader in step with the child that was just handled.
							SkipAttributesOfElement(reader, "Excludes");

							break;
							case "IsNotEqualTo":
							// IsNotEqualTo, IsGreaterThan and Or are fetched with GetCachedReader
							// from FolderBatchReader, ItemBatchReader and ContactBatchReader,
							// where the other cases use GetInstance on their own reader types.
							// Whatever CreateAndRead returns is still added to the list as a
							// FilterBase.
							isNotEqualToReader = FolderBatchReader.GetCachedReader("IsNotEqualTo");
							l.Add(isNotEqualToReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "IsNotEqualTo");

							break;
							case "IsLessThanOrEqualTo":
							isLessThanOrEqualToReader = IsLessThanOrEqualToReader.GetInstance("IsLessThanOrEqualTo");
							l.Add(isLessThanOrEqualToReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "IsLessThanOrEqualTo");

							break;
							case "IsEqualTo":
							isEqualToReader = IsEqualToReader.GetInstance("IsEqualTo");
							l.Add(isEqualToReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "IsEqualTo");

							break;
							case "IsGreaterThan":
							isGreaterThanReader = ItemBatchReader.GetCachedReader("IsGreaterThan");
							l.Add(isGreaterThanReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "IsGreaterThan");

							break;
							case "Not":
							notReader = NotReader.GetInstance("Not");
							l.Add(notReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "Not");

							break;
							case "Or":
							orReader = ContactBatchReader.GetCachedReader("Or");
							l.Add(orReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "Or");

							break;
							case "IsGreaterThanOrEqualTo":
							isGreaterThanOrEqualToReader = IsGreaterThanOrEqualToReader.GetInstance("IsGreaterThanOrEqualTo");
							l.Add(isGreaterThanOrEqualToReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "IsGreaterThanOrEqualTo");

							break;
							case "IsLessThan":
							isLessThanReader = IsLessThanReader.GetInstance("IsLessThan");
							l.Add(isLessThanReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "IsLessThan");

							break;
							case "And":
							andReader = AndReader.GetInstance("And");
							l.Add(andReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "And");

							break;
							case "Contains":
							containsReader = ContainsReader.GetInstance("Contains");
							l.Add(containsReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "Contains");

							break;
							case "Exists":
							existsReader = ExistsReader.GetInstance("Exists");
							l.Add(existsReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "Exists");

							break;
							// A SearchExpression wrapper adds nothing to the list. The loop simply
							// advances, so its inner elements are met on later iterations.
							case "SearchExpression":
							break;
							default:
							// Unrecognized names add nothing to the list; the shared fallback
							// reader moves past them.
							unknownReader.SkipUnknown(reader, m_searchExpression);
							break;
					}
				}
				// Advancing is conditional on HasElementName. Readers fetched with a null name,
				// such as the shared instance AndReader holds, may not take this step.
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
			// When no child matched and Filters was null, this stores a zero-length array, not
			// null.
			m_searchExpression.Filters = l.ToArray();
        }
    }

    /// <summary>
    /// Reads an And element into an AndFilter by passing its child expressions to the shared
    /// ExpressionListReader, so AndFilter must be usable as a CompositeFilter.
    /// </summary>
    internal class AndReader : ElementReader<AndFilter>
    {
        private ExpressionListReader expressionListReader;

        public AndReader(string elementName) : base(elementName)
        {
            // All AndReader instances share the list reader registered under a null name. That
            // reader keeps no per-call state apart from the reader fields it reassigns before each
            // use.
            this.expressionListReader = ExpressionListReader.GetInstance(null);
        }

        public static AndReader GetInstance(string elementName)
        {
            AndReader retVal = ElementObjectRegistry.FindElement<AndReader>(elementName);
            if (retVal == null)
            {
                retVal = new AndReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, AndFilter m_and)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// Each element child triggers a full ReadExpressions pass that appends to
					// m_and.Filters. If that call consumes several siblings, they all end up in
					// the same composite.
					expressionListReader.ReadExpressions(reader, m_and);
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads a Contains element: the property being tested, the constant to look for, and the
    /// optional containment mode and comparison settings.
    /// </summary>
    internal class ContainsReader : ElementReader<ContainsFilter>
    {
        private UnknownExpressionReader unknownReader;
        private PropertyIdentifierReader extendedFieldReader;
        private IndexedFieldReader indexedFieldReader;
        private UnindexedFieldReader fieldReader;
        private ConstantReader constantReader;

        public ContainsReader(string elementName) : base(elementName)
        {
            this.unknownReader = UnknownExpressionReader.GetInstance(null);
        }

        public static ContainsReader GetInstance(string elementName)
        {
            ContainsReader retVal = ElementObjectRegistry.FindElement<ContainsReader>(elementName);
            if (retVal == null)
            {
                retVal = new ContainsReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, ContainsFilter m_contains)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						// The three property cases all write to m_contains.Property, so if several
						// appear, the last one read wins. For example, FieldURI followed by
						// ExtendedFieldURI leaves the extended property.
						switch(reader.LocalName)
						{
								case "ExtendedFieldURI":
								extendedFieldReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
								m_contains.Property = extendedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "ExtendedFieldURI");

								break;
								case "IndexedFieldURI":
								indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
								m_contains.Property = indexedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IndexedFieldURI");

								break;
								case "FieldURI":
								fieldReader = UnindexedFieldReader.GetInstance("FieldURI");
								m_contains.Property = fieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "FieldURI");

								break;
								case "Constant":
								constantReader = ConstantReader.GetInstance("Constant");
								m_contains.Constant = constantReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Constant");

								break;
								case "ContainmentMode":
									// ReadContentAsString reads the current node's value. That is
									// why these two settings appear under the same node-type check
									// that lets attribute nodes through.
									string containmentModeCode = reader.ReadContentAsString();
									m_contains.Mode = ContainmentModeTypeParser.ParseContainmentModeType( containmentModeCode );
									// The flag records that a mode was actually read, so a parsed
									// value can be told apart from the type's default.
									m_contains.IsModeSet = true;
								break;
								case "ContainmentComparison":
									string containmentComparisonCode = reader.ReadContentAsString();
									// Handled like ContainmentMode: the string is parsed and
									// IsComparisonSet records that a value was present.
									m_contains.Comparison = ContainmentComparisonTypeParser.ParseContainmentComparisonType( containmentComparisonCode);
									m_contains.IsComparisonSet = true;
								break;
								default:
								// Names outside the six cases change nothing on m_contains and are
								// passed to the shared fallback reader.
								unknownReader.SkipUnknown(reader, m_contains);
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads a Constant element into a ContainsValue. FieldUriOrConstantReader uses it too, not
    /// only ContainsReader.
    /// </summary>
    internal class ConstantReader : ElementReader<ContainsValue>
    {

        public ConstantReader(string elementName) : base(elementName) { }

        public static ConstantReader GetInstance(string elementName)
        {
            ConstantReader retVal = ElementObjectRegistry.FindElement<ConstantReader>(elementName);
            if (retVal == null)
            {
                retVal = new ConstantReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, ContainsValue m_constant)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						switch(reader.LocalName)
						{
								// Value is the only name handled, with no default case, so other
								// names are passed over without the fallback reader. When Value
								// appears more than once, the last one read wins.
								case "Value":
								m_constant.Value = reader.ReadContentAsString();
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads a Not element into a NotFilter that holds exactly one inner filter. It covers the same
    /// expression kinds as ExpressionListReader, including Not itself.
    /// </summary>
    internal class NotReader : ElementReader<NotFilter>
    {
        private UnknownExpressionReader unknownReader;
        private IsEqualToReader isEqualToReader;
        private ContactBatchReader orReader;
        private ContainsReader containsReader;
        private AndReader andReader;
        private ItemBatchReader isGreaterThanReader;
        private NotReader notReader;
        private ExcludesReader excludesReader;
        private ExistsReader existsReader;
        private IsGreaterThanOrEqualToReader isGreaterThanOrEqualToReader;
        private IsLessThanReader isLessThanReader;
        private IsLessThanOrEqualToReader isLessThanOrEqualToReader;
        private FolderBatchReader isNotEqualToReader;

        public NotReader(string elementName) : base(elementName)
        {
            this.unknownReader = UnknownExpressionReader.GetInstance(null);
        }

        public static NotReader GetInstance(string elementName)
        {
            NotReader retVal = ElementObjectRegistry.FindElement<NotReader>(elementName);
            if (retVal == null)
            {
                retVal = new NotReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, NotFilter m_not)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						// Every case assigns m_not.Filter, so only one operand survives. For
						// example, IsEqualTo followed by Exists leaves the Exists result and drops
						// the first.
						switch(reader.LocalName)
						{
								case "IsEqualTo":
								isEqualToReader = IsEqualToReader.GetInstance("IsEqualTo");
								m_not.Filter = isEqualToReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IsEqualTo");

								break;
								case "Or":
								orReader = ContactBatchReader.GetCachedReader("Or");
								m_not.Filter = orReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Or");

								break;
								case "Contains":
								containsReader = ContainsReader.GetInstance("Contains");
								m_not.Filter = containsReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Contains");

								break;
								case "And":
								andReader = AndReader.GetInstance("And");
								m_not.Filter = andReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "And");

								break;
								case "IsGreaterThan":
								isGreaterThanReader = ItemBatchReader.GetCachedReader("IsGreaterThan");
								m_not.Filter = isGreaterThanReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IsGreaterThan");

								break;
								case "Not":
								// GetInstance("Not") can return this same registered instance, so
								// the nested read runs on this object. That nested call may
								// reassign the reader fields, but the outer call uses only the
								// CreateAndRead result it already holds, so the outer read is not
								// affected.
								notReader = GetInstance("Not");
								m_not.Filter = notReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Not");

								break;
								case "Excludes":
								excludesReader = ExcludesReader.GetInstance("Excludes");
								m_not.Filter = excludesReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Excludes");

								break;
								case "Exists":
								existsReader = ExistsReader.GetInstance("Exists");
								m_not.Filter = existsReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Exists");

								break;
								case "IsGreaterThanOrEqualTo":
								isGreaterThanOrEqualToReader = IsGreaterThanOrEqualToReader.GetInstance("IsGreaterThanOrEqualTo");
								m_not.Filter = isGreaterThanOrEqualToReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IsGreaterThanOrEqualTo");

								break;
								case "IsLessThan":
								isLessThanReader = IsLessThanReader.GetInstance("IsLessThan");
								m_not.Filter = isLessThanReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IsLessThan");

								break;
								case "IsLessThanOrEqualTo":
								isLessThanOrEqualToReader = IsLessThanOrEqualToReader.GetInstance("IsLessThanOrEqualTo");
								m_not.Filter = isLessThanOrEqualToReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IsLessThanOrEqualTo");

								break;
								case "IsNotEqualTo":
								isNotEqualToReader = FolderBatchReader.GetCachedReader("IsNotEqualTo");
								m_not.Filter = isNotEqualToReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IsNotEqualTo");

								break;
								// As in ExpressionListReader, a SearchExpression wrapper adds
								// nothing; its inner elements are read on later iterations.
								case "SearchExpression":
								break;
								default:
								unknownReader.SkipUnknown(reader, m_not);
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads an Excludes element, pairing a property reference with a Bitmask constant. The result
    /// type is ExistsFilter, the field names are Property and Constant, and ExistsReader below
    /// produces a different type.
    /// </summary>
    internal class ExcludesReader : ElementReader<ExistsFilter>
    {
        private UnknownExpressionReader unknownReader;
        private IndexedFieldReader indexedFieldReader;
        private UnindexedFieldReader fieldReader;
        private PropertyIdentifierReader extendedFieldReader;
        private BitmaskReader bitmaskReader;

        public ExcludesReader(string elementName) : base(elementName)
        {
            this.unknownReader = UnknownExpressionReader.GetInstance(null);
        }

        public static ExcludesReader GetInstance(string elementName)
        {
            ExcludesReader retVal = ElementObjectRegistry.FindElement<ExcludesReader>(elementName);
            if (retVal == null)
            {
                retVal = new ExcludesReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, ExistsFilter m_excludes)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						switch(reader.LocalName)
						{
								case "IndexedFieldURI":
								indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
								// The three URI cases share m_excludes.Property, so the last one
								// present wins.
								m_excludes.Property = indexedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IndexedFieldURI");

								break;
								case "FieldURI":
								fieldReader = UnindexedFieldReader.GetInstance("FieldURI");
								m_excludes.Property = fieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "FieldURI");

								break;
								case "ExtendedFieldURI":
								extendedFieldReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
								m_excludes.Property = extendedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "ExtendedFieldURI");

								break;
								// The bitmask is read by its own reader into an ExistsValue and
								// stored as the filter's Constant.
								case "Bitmask":
								bitmaskReader = BitmaskReader.GetInstance("Bitmask");
								m_excludes.Constant = bitmaskReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Bitmask");

								break;
								default:
								unknownReader.SkipUnknown(reader, m_excludes);
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads a Bitmask element into an ExistsValue. Like ConstantReader, it keeps only the last
    /// Value and quietly passes over every other name.
    /// </summary>
    internal class BitmaskReader : ElementReader<ExistsValue>
    {

        public BitmaskReader(string elementName) : base(elementName) { }

        public static BitmaskReader GetInstance(string elementName)
        {
            BitmaskReader retVal = ElementObjectRegistry.FindElement<BitmaskReader>(elementName);
            if (retVal == null)
            {
                retVal = new BitmaskReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, ExistsValue m_bitmask)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						switch(reader.LocalName)
						{
								case "Value":
								m_bitmask.Value = reader.ReadContentAsString();
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads an Exists element. Whichever field URI kind appears is stored in the Item of a
    /// SingleItemRequest; no constant is read.
    /// </summary>
    internal class ExistsReader : ElementReader<SingleItemRequest>
    {
        private UnknownExpressionReader unknownReader;
        private PropertyIdentifierReader extendedFieldReader;
        private UnindexedFieldReader fieldReader;
        private IndexedFieldReader indexedFieldReader;

        public ExistsReader(string elementName) : base(elementName)
        {
            this.unknownReader = UnknownExpressionReader.GetInstance(null);
        }

        public static ExistsReader GetInstance(string elementName)
        {
            ExistsReader retVal = ElementObjectRegistry.FindElement<ExistsReader>(elementName);
            if (retVal == null)
            {
                retVal = new ExistsReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, SingleItemRequest m_exists)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						switch(reader.LocalName)
						{
								case "ExtendedFieldURI":
								extendedFieldReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
								// Each case overwrites m_exists.Item, so with several URI children
								// only the last is kept.
								m_exists.Item = extendedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "ExtendedFieldURI");

								break;
								case "FieldURI":
								fieldReader = UnindexedFieldReader.GetInstance("FieldURI");
								m_exists.Item = fieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "FieldURI");

								break;
								case "IndexedFieldURI":
								indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
								m_exists.Item = indexedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IndexedFieldURI");

								break;
								default:
								// Unrecognized children leave m_exists as it is and are skipped
								// through the shared fallback reader.
								unknownReader.SkipUnknown(reader, m_exists);
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Shared operand reader for the comparison elements. It fills any ItemOperation with a
    /// left-hand field reference and a right-hand FieldURIOrConstant operand.
    /// </summary>
    internal class ComparisonOperandReader : XmlElementObject
    {
        private UnknownExpressionReader unknownReader;
        private UnindexedFieldReader fieldReader;
        private IndexedFieldReader indexedFieldReader;
        private PropertyIdentifierReader extendedFieldReader;
        private FieldUriOrConstantReader fieldUriOrConstantReader;

        public ComparisonOperandReader(string elementName) : base(elementName)
        {
            this.unknownReader = UnknownExpressionReader.GetInstance(null);
        }

        public static ComparisonOperandReader GetInstance(string elementName)
        {
            ComparisonOperandReader retVal = ElementObjectRegistry.FindElement<ComparisonOperandReader>(elementName);
            if (retVal == null)
            {
                retVal = new ComparisonOperandReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Field URI children go to Target and FieldURIOrConstant goes to Payload, so the two sides
        /// are filled independently and their order in the input does not matter. A repeated side
        /// keeps its last value.
        /// </summary>
        public void ReadOperand(XmlReader reader, ItemOperation m_extraction)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						switch(reader.LocalName)
						{
								case "FieldURI":
								fieldReader = UnindexedFieldReader.GetInstance("FieldURI");
								m_extraction.Target = fieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "FieldURI");

								break;
								case "IndexedFieldURI":
								indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
								m_extraction.Target = indexedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IndexedFieldURI");

								break;
								case "ExtendedFieldURI":
								extendedFieldReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
								m_extraction.Target = extendedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "ExtendedFieldURI");

								break;
								// The right-hand operand is read as a nested element whose own
								// reader decides whether it holds a field or a constant.
								case "FieldURIOrConstant":
								fieldUriOrConstantReader = FieldUriOrConstantReader.GetInstance("FieldURIOrConstant");
								m_extraction.Payload = fieldUriOrConstantReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "FieldURIOrConstant");

								break;
								default:
								unknownReader.SkipUnknown(reader, m_extraction);
								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads IsEqualTo into a CreateItemOperation, which must derive from ItemOperation to be
    /// passed to ReadOperand.
    /// </summary>
    internal class IsEqualToReader : ElementReader<CreateItemOperation>
    {
        private ComparisonOperandReader operandReader;

        public IsEqualToReader(string elementName) : base(elementName)
        {
            // Fetched under a null name, so IsEqualTo and the three comparison readers below all
            // share one ComparisonOperandReader instance.
            this.operandReader = ComparisonOperandReader.GetInstance(null);
        }

        public static IsEqualToReader GetInstance(string elementName)
        {
            IsEqualToReader retVal = ElementObjectRegistry.FindElement<IsEqualToReader>(elementName);
            if (retVal == null)
            {
                retVal = new IsEqualToReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, CreateItemOperation m_isEqualTo)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// Each element child starts a ReadOperand pass on the same operation object.
					// Because both sides are plain assignments, a later pass overwrites whatever
					// it reads again.
					operandReader.ReadOperand(reader, m_isEqualTo);
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads the right-hand side of a comparison into a PayloadHolder, whose single Content slot
    /// ends up holding the last field reference or constant read.
    /// </summary>
    internal class FieldUriOrConstantReader : ElementReader<PayloadHolder>
    {
        private PropertyIdentifierReader extendedFieldReader;
        private IndexedFieldReader indexedFieldReader;
        private UnindexedFieldReader fieldReader;
        private ConstantReader constantReader;

        public FieldUriOrConstantReader(string elementName) : base(elementName) { }

        public static FieldUriOrConstantReader GetInstance(string elementName)
        {
            FieldUriOrConstantReader retVal = ElementObjectRegistry.FindElement<FieldUriOrConstantReader>(elementName);
            if (retVal == null)
            {
                retVal = new FieldUriOrConstantReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, PayloadHolder m_fieldURIOrConstant)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
						switch(reader.LocalName)
						{
								// Path is accepted and ignored, and there is no default case, so
								// unknown names are not handed to the fallback reader. They are
								// passed over by the normal advance step.
								case "Path":
								break;
								case "ExtendedFieldURI":
								extendedFieldReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
								m_fieldURIOrConstant.Content = extendedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "ExtendedFieldURI");

								break;
								case "IndexedFieldURI":
								indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
								m_fieldURIOrConstant.Content = indexedFieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "IndexedFieldURI");

								break;
								case "FieldURI":
								fieldReader = UnindexedFieldReader.GetInstance("FieldURI");
								m_fieldURIOrConstant.Content = fieldReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "FieldURI");

								break;
								case "Constant":
								constantReader = ConstantReader.GetInstance("Constant");
								// A Constant here uses the same ConstantReader as Contains, so the
								// Content slot receives a ContainsValue.
								m_fieldURIOrConstant.Content = constantReader.CreateAndRead(reader.ReadSubtree());
								SkipAttributesOfElement(reader, "Constant");

								break;
						}
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads IsLessThanOrEqualTo into an UpdateItemOperation through the shared operand reader,
    /// following the same loop as IsEqualToReader.
    /// </summary>
    internal class IsLessThanOrEqualToReader : ElementReader<UpdateItemOperation>
    {
        private ComparisonOperandReader operandReader;

        public IsLessThanOrEqualToReader(string elementName) : base(elementName)
        {
            this.operandReader = ComparisonOperandReader.GetInstance(null);
        }

        public static IsLessThanOrEqualToReader GetInstance(string elementName)
        {
            IsLessThanOrEqualToReader retVal = ElementObjectRegistry.FindElement<IsLessThanOrEqualToReader>(elementName);
            if (retVal == null)
            {
                retVal = new IsLessThanOrEqualToReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, UpdateItemOperation m_isLessThanOrEqualTo)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// Everything below this element is handled by ReadOperand; this class adds no
					// parsing of its own.
					operandReader.ReadOperand(reader, m_isLessThanOrEqualTo);
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads IsLessThan into a DeleteItemOperation with the same delegation to
    /// ComparisonOperandReader.
    /// </summary>
    internal class IsLessThanReader : ElementReader<DeleteItemOperation>
    {
        private ComparisonOperandReader operandReader;

        public IsLessThanReader(string elementName) : base(elementName)
        {
            this.operandReader = ComparisonOperandReader.GetInstance(null);
        }

        public static IsLessThanReader GetInstance(string elementName)
        {
            IsLessThanReader retVal = ElementObjectRegistry.FindElement<IsLessThanReader>(elementName);
            if (retVal == null)
            {
                retVal = new IsLessThanReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, DeleteItemOperation m_isLessThan)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// Target and Payload come from the shared operand reader, so a change there
					// affects every comparison kind.
					operandReader.ReadOperand(reader, m_isLessThan);
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads IsGreaterThanOrEqualTo into a MoveItemOperation. IsGreaterThan is not handled here;
    /// ExpressionListReader and NotReader route it to ItemBatchReader instead.
    /// </summary>
    internal class IsGreaterThanOrEqualToReader : ElementReader<MoveItemOperation>
    {
        private ComparisonOperandReader operandReader;

        public IsGreaterThanOrEqualToReader(string elementName) : base(elementName)
        {
            this.operandReader = ComparisonOperandReader.GetInstance(null);
        }

        public static IsGreaterThanOrEqualToReader GetInstance(string elementName)
        {
            IsGreaterThanOrEqualToReader retVal = ElementObjectRegistry.FindElement<IsGreaterThanOrEqualToReader>(elementName);
            if (retVal == null)
            {
                retVal = new IsGreaterThanOrEqualToReader(elementName);
                ElementObjectRegistry.RegisterElement(retVal);
            }
            return retVal;
        }

        public override void ReadContent(XmlReader reader, MoveItemOperation m_isGreaterThanOrEqualTo)
        {
			if(ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if(reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// As with the other comparisons, each element child is handed to the shared
					// operand reader, which fills Target and Payload on the operation.
					operandReader.ReadOperand(reader, m_isGreaterThanOrEqualTo);
				}
				if(HasElementName)
					AdvanceReader(reader);
			}
			while(CanReadElement(reader));
        }
    }
}
