/*
 * Display settings for an item: a shape name, three body type values, many include and allow
 * switches, a charset, a length cap and extra property paths.
 */
namespace AlsaVia.Exchange
{
    internal class ItemDisplayOptions
    {
        public DefaultShapeNamesType ShapeName;
		public bool                              IncludeBody;
		public bool                              IncludeHeaders;
        public BodyTypeResponseType          BodyType;
		public bool                             IncludeAttachments;
        public BodyTypeResponseType          PreviewBodyType;
		public bool                             IncludePreview;
        /// <summary>
        /// BodyType, PreviewBodyType and FallbackBodyType are separate fields; nothing here makes
        /// one depend on another.
        /// </summary>
        public BodyTypeResponseType          FallbackBodyType;
		public bool                             IncludeInline;
		public bool                             Truncate;
		public bool                             Sanitize;
		public bool                             ShowQuoted;
		public bool                             ShowSignature;
		public string                           Charset;
		public bool                              AllowRemote;
		public bool                             AllowScripts;
		public bool                             AllowImages;
		public bool                             AllowLinks;
		/// <summary>
		/// Starts at 0; nothing in this class checks or applies the cap.
		/// </summary>
		public int                              MaxLength;
		public bool                             Compact;
		public PropertyPath[] Items;
    }
}
