/*
 * Bundles a ResponseBase with an OofConfiguration, an audience and an enabled switch; Audience is
 * stored apart from Settings.ExternalAudience and nothing here keeps them equal.
 */
namespace AlsaVia.Exchange
{
    internal class OutOfOfficeWrapper
    {
        public ResponseBase                                Response;
        public OofConfiguration Settings;
        public ExternalAudience                                 Audience;
        public bool                          IsEnabled;
    }
}
