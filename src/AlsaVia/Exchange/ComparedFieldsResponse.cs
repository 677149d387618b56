/*
 * Adds two FieldName arrays to the inherited Choices; each array is null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class ComparedFieldsResponse : ResponseMessageContainer
    {
       public FieldName[] Fields;
       public FieldName[] ExtraFields;
    }
}
