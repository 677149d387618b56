/*
 * Groups body-related switches with a body type and a list of extra property paths; every bool
 * starts false and Items starts null.
 */
namespace AlsaVia.Exchange
{
    internal class BodyOptions
    {
		public bool                      IncludeHtml;
		public bool                      IncludeText;
        public BodyTypeResponseType BodyType;
		public bool                      Truncate;
		public bool                      IncludeInline;
		public bool                      RemoveSignature;
        public PropertyPath[] Items;
    }
}
