/*
 * Extension methods that read the algorithm, key usages, serial number, key identifier and CRL
 * locations from platform and BouncyCastle certificates. A missing extension gives an empty result
 * rather than null.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using com.aldalin.brasalor.Commons.Helpers.Objects;
using Org.BouncyCastle.Asn1.X509;
using BouncyCastleCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace com.aldalin.brasalor.CryptoCore.Helpers.Extensions
{
	public static class CertificateExtensions
	{
		public static bool IsGostSignatureAlgorithm(this X509Certificate2 certificate)
		{
			string algorithmOid = certificate.SignatureAlgorithm.Value;

			// The prefix includes its trailing dot, so an OID such as 1.2.6430.1 does not match.
			return algorithmOid.StartsWith("1.2.643.") || algorithmOid.StartsWith("1.2.398.");
		}

		public static X509KeyUsageFlags[] ExtractKeyUsages(this X509Certificate2 certificate)
		{
			X509KeyUsageExtension extension = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();

			// With no key usage extension the array is empty, so DoesNotHasUsageFlag is then true
			// for every flag.
			if (extension.IsNull())
			{
				return new X509KeyUsageFlags[0];
			}

			// Lists each defined flag except None whose bits are set; for example,
			// DigitalSignature | KeyCertSign yields those two flags.
			return Enum.GetValues<X509KeyUsageFlags>()
				.Where(flag => flag != X509KeyUsageFlags.None && extension.KeyUsages.HasFlag(flag)).ToArray();
		}

		public static bool DoesNotHasUsageFlag(this X509Certificate2 certificate, X509KeyUsageFlags flag)
		{
			return !certificate.ExtractKeyUsages().Contains(flag);
		}

		public static string SerialNumberFormatted(this X509Certificate2 certificate)
		{
			// SerialNumberBytes is big-endian, so serial 0x01A2 prints as "01 A2".
			return string.Join(" ", certificate.SerialNumberBytes.ToArray().Select(serialByte => serialByte.ToString("X2")));
		}

		public static string GetSignatureAlgorithm(this X509Certificate2 certificate)
		{
			// FriendlyName is null for OIDs the platform does not know, and the dotted OID is
			// shown instead.
			return certificate.SignatureAlgorithm.FriendlyName ?? certificate.SignatureAlgorithm.Value;
		}

		public static string ExtractSubjectKeyIdentifier(this X509Certificate2 certificate)
		{
			return certificate.Extensions.OfType<X509SubjectKeyIdentifierExtension>()
				.Select(extension => extension.SubjectKeyIdentifier).FirstOrDefault() ?? "";
		}

		public static string[] GetCrlDistributionPoints(this BouncyCastleCertificate certificate)
		{
			CrlDistPoint crlDistPoint = CrlDistPoint.FromExtensions(certificate.CertificateStructure.TbsCertificate.Extensions);

			// Reads only full-name distribution points and keeps only their URI names; a
			// certificate without the extension gives an empty array.
			return (crlDistPoint?.GetDistributionPoints() ?? new DistributionPoint[0])
				.Where(point => point.DistributionPointName?.Type == DistributionPointName.FullName)
				.SelectMany(point => GeneralNames.GetInstance(point.DistributionPointName.Name).GetNames())
				.Where(name => name.TagNo == GeneralName.UniformResourceIdentifier)
				.Select(name => name.Name.ToString()).ToArray();
		}
	}
}
