/*
 * What the core needs from a provider: its settings, the default certificate, XML signing, and a
 * chain verdict for a certificate at a given time.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Principal;

namespace com.aldalin.brasalor.CryptoCore.Providers
{
	public interface ICryptoProvider
	{
		CryptoParameters Parameters { get; }

		X509Certificate2 ExportDefaultCertificate();

		string SignXml(string xml);

		CertificateValidationResult VerifyCertificate(X509Certificate2 certificate, DateTime dateTimeContext);
	}
}
