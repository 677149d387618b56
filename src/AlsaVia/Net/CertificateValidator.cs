/*
 * Decides whether a server's TLS certificate is accepted, and remembers the last leaf certificate
 * that ended as UserKnownAccepted so that the same certificate is accepted at once next time.
 * Otherwise the accept-all setting is checked first, then the host's validation handler. When
 * neither gives an answer, the fallback validator decides, or the verifier in the host's SSL
 * settings if no fallback was passed.
 */
using AlsaVia.Security;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
#pragma warning disable CS1591
namespace AlsaVia.Net;
internal class CertificateValidator : IServerCertificateValidator
{
  private readonly ISslSettingsHost sslSettingsHost;
  private readonly IServerCertificateValidator fallbackValidator;
  /// <summary>
  /// Dash-separated hex of the leaf certificate's raw data; null until a certificate is accepted,
  /// then overwritten by each later accepted one, so only one is remembered.
  /// </summary>
  private string acceptedCertificateData;

  public CertificateValidator(ISslSettingsHost host, IServerCertificateValidator validator)
  {
    this.sslSettingsHost = host;
    this.fallbackValidator = validator;
  }

  public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
  {
    string str = BitConverter.ToString(certificateChain.LeafCertificate.GetRawCertData());
    TlsCertificateAcceptance tlsCertificateAcceptance;
    if (this.acceptedCertificateData != null && this.acceptedCertificateData == str)
    {
      tlsCertificateAcceptance = TlsCertificateAcceptance.UserKnownAccepted;
    }
    else
    {
      TlsCertificateAcceptance? nullable = new TlsCertificateAcceptance?();
      if (this.sslSettingsHost.SslSettings.SslAcceptAllCertificates)
      {
        nullable = new TlsCertificateAcceptance?(TlsCertificateAcceptance.UserKnownAccepted);
      }
      else if (this.sslSettingsHost.HasCertificateValidationHandler)
      {
        CertificateValidator.CertificateAcceptanceEventArgs e = new CertificateValidator.CertificateAcceptanceEventArgs(socket, commonName, certificateChain);
        this.sslSettingsHost.OnCertificateValidation(e);
        // A handler that leaves Result unset yields null, which passes the decision on to the
        // fallback below.
        nullable = e.AcceptanceDecision;
      }
      if (!nullable.HasValue)
        nullable = this.fallbackValidator == null ? new TlsCertificateAcceptance?(this.sslSettingsHost.SslSettings.SslServerCertificateVerifier.Verify(socket, commonName, certificateChain)) : new TlsCertificateAcceptance?(this.fallbackValidator.Verify(socket, commonName, certificateChain));
      // Other results are not cached, so such certificates go through the full check on every
      // call.
      if (nullable.Value == TlsCertificateAcceptance.UserKnownAccepted)
        this.acceptedCertificateData = str;
      tlsCertificateAcceptance = nullable.Value;
    }
    return tlsCertificateAcceptance;
  }

  private class CertificateAcceptanceEventArgs : SslCertificateValidationEventArgs
  {
    public CertificateAcceptanceEventArgs(TlsSocket socket, string commonName, SysCertificateChain certificateChain) 
      : base(socket, commonName, certificateChain)
    {
    }

    public TlsCertificateAcceptance? AcceptanceDecision => this.Result;
  }
}
