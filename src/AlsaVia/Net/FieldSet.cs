/*
 * Collects field kinds in the order given and turns them into a list of property paths for a
 * request. Duplicates are kept, kinds at or above 33554432 are dropped, and Flag maps to an
 * extended property instead of an unindexed field.
 */
using System.Collections.Generic;
using AlsaVia.Exchange;

namespace AlsaVia.Net
{
	internal class FieldSet
	{
		private List<FieldUriKind> fields;

		internal List<FieldUriKind> Fields
		{
			get
			{
				return this.fields;
			}
		}

		public FieldSet(FieldUriKind field, params FieldUriKind[] moreFields)
		{
			this.fields = new List<FieldUriKind>();
			this.AddFields(field, moreFields);
		}

		public void AddFields(FieldUriKind field, params FieldUriKind[] moreFields)
		{
			this.fields.Add(field);
			// A caller can pass null explicitly for the params array, so it is checked before
			// AddRange.
			if (moreFields != null)
			{
				this.fields.AddRange(moreFields);
			}
		}

		internal List<PropertyPath> ToFieldUris()
		{
			UnindexedFieldPropertyPath unindexedFieldPropertyPath;
			ExtendedPropertyPath extendedPropertyPath;
			List<PropertyPath> propertyPaths = new List<PropertyPath>();
			foreach (FieldUriKind field in this.fields)
			{
				if ((int)field >= 33554432)
				{
					continue;
				}
				if (field != FieldUriKind.Flag)
				{
					unindexedFieldPropertyPath = new UnindexedFieldPropertyPath()
					{
						FieldUri = (UnindexedFieldURIType)field
					};
					propertyPaths.Add(unindexedFieldPropertyPath);
				}
				else
				{
					extendedPropertyPath = MsExchangeFlag.GetFlagProperty();
					propertyPaths.Add(extendedPropertyPath);
				}
			}
			return propertyPaths;
		}
	}
}
