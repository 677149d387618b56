/// <summary>
/// Contract exposing SSL settings, whether a validation handler exists, and a hook that raises
/// certificate validation.
/// </summary>
internal interface ICertificateValidator
{
    bool HasValidationHandler
    {
        get;
    }
    void OnValidatingCertificate(AlsaVia.Net.SslCertificateValidationEventArgs e);
    AlsaVia.Net.SslSettings Settings
    {
        get;
    }
}
