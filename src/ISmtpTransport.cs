/*
 * Defines the contract a transport uses to report whether its connection is secure, to expose its
 * SSL settings and to take certificate-validation events, plus two generic internal callback
 * delegates.
 */
using System;
using AlsaVia;
using AlsaVia.Net;

internal interface ISmtpTransport
{
	#region Properties
	bool IsSecure { get; }


	SslSettings SslSettings { get; }
	#endregion

	void ValidateCertificate(SslCertificateValidationEventArgs e);
}


internal delegate void AsyncCompletedCallback<T>(T e) where T : System.ComponentModel.AsyncCompletedEventArgs;
internal delegate void EventCallback<T>(T e) where T : EventArgs;
