/*
 * Builds a readable, Russian-labelled text summary of one certificate. The certificate is either
 * given directly or exported as the default certificate of a crypto provider that was initialised
 * with the given parameters. ExtractDefaultCertificateInfo writes one line per field, and the two
 * static aggregate functions fold key usages and CRL distribution points into tab-indented
 * sub-lines.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.aldalin.brasalor.Commons.Helpers.CommonObjects;
using com.aldalin.brasalor.Commons.Helpers.Objects;
using com.aldalin.brasalor.CryptoCore.Helpers.Extensions;
using com.aldalin.brasalor.CryptoCore.Principal;
using com.aldalin.brasalor.CryptoCore.Providers;
using com.aldalin.brasalor.Domain.Entities.Catalogs;
using Org.BouncyCastle.Security;

namespace com.aldalin.brasalor.CryptoCore.Helpers
{
	public class CryptoProviderInitializationInfo
	{
		private X509Certificate2 DefaultCertificate { get; set; }
		/// <summary>
		/// Each call appends one tab-indented, CRLF-terminated line for a distribution point to the
		/// running text.
		/// </summary>
		private static Func<string, string, string> X509CertificateDistributionPointsToStringFunc = (current, distributionPoint) => current + "\t- {0}\r\n".FillWith(distributionPoint);

		/// <summary>
		/// Works like the function above, but for key usages: each line shows the usage's
		/// description from CertificateKeyUsage, followed by the flag name in parentheses.
		/// </summary>
		private static Func<string, X509KeyUsageFlags, string> X509CertificateKeyUsageFunc =
			(current, x509KeyUsageFlags) => current +
			"\t- {0} ({1})\r\n".FillWith(CertificateKeyUsage.GetCertificateKeyUsage(x509KeyUsageFlags.ToString()).Description, x509KeyUsageFlags);

		public CryptoProviderInitializationInfo(CryptoParameters parameters)
		{
			// Initialises a new provider from the parameters only to export its default
			// certificate; the provider is not kept.
			DefaultCertificate = new CryptoProvider().Init(parameters).ExportDefaultCertificate();
		}

		public CryptoProviderInitializationInfo(X509Certificate2 x509Certificate)
		{
			DefaultCertificate = x509Certificate;
		}

		public string ExtractDefaultCertificateInfo()
		{
			StringBuilder info = new StringBuilder();
			
			// A missing certificate gives an empty string rather than an exception.
			if (DefaultCertificate.IsNull())
			{
				return info.ToString();
			}

			info.AddLine(@"Версия: V" + DefaultCertificate.Version);
			info.AddLine(@"Серийный номер: " + DefaultCertificate.SerialNumberFormatted());
			info.AddLine(@"Действителен с: " + DefaultCertificate.NotBefore.ToDateTimeString());
			info.AddLine(@"Действителен до: " + DefaultCertificate.NotAfter.ToDateTimeString());
			info.AddLine(@"Издатель: " + DefaultCertificate.GetNameInfo(X509NameType.SimpleName, true));
			info.AddLine(@"Получатель: " + DefaultCertificate.GetNameInfo(X509NameType.SimpleName, false));
			info.AddLine(@"Алгоритм подписи: " + DefaultCertificate.GetSignatureAlgorithm());
			info.AddLine(@"Отпечаток: " + DefaultCertificate.Thumbprint);
			info.AddLine(@"Subject Key Identifier: " + DefaultCertificate.ExtractSubjectKeyIdentifier());
			info.AddLine(@"Использование ключа: " + X509CertificateKeyUsageToString(DefaultCertificate.ExtractKeyUsages()));
			info.AddLine(@"Список точек отзыва CRL: " + X509CertificateDistributionPointsToString());

			return info.ToString();
		}

		private string X509CertificateDistributionPointsToString()
		{
			// Converts the certificate to a BouncyCastle certificate to read its CRL distribution
			// points. An empty list yields the empty seed string.
			return DotNetUtilities.FromX509Certificate(DefaultCertificate).GetCrlDistributionPoints()
				.Aggregate("", X509CertificateDistributionPointsToStringFunc);
		}

		private static string X509CertificateKeyUsageToString(X509KeyUsageFlags[] keyUsages)
		{
			// An empty array gives an empty string.
			if (keyUsages.IsEmpty())
			{
				return "";
			}

			return keyUsages.Aggregate("", X509CertificateKeyUsageFunc);
		}
	}
}
