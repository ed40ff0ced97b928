/*
 * Checks a signed XML container in two stages. First the XML signature is checked against the key
 * in its embedded certificate. Then the certificate chain is checked through a validator that
 * CertificateChainValidatorFactory picks for the provider's parameters. A failed first stage
 * returns a single code 10 item; otherwise the result holds an OK item followed by the four chain
 * checks in a fixed order.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using com.aldalin.brasalor.Commons.Helpers.Objects;
using com.aldalin.brasalor.CryptoCore.Checking;
using com.aldalin.brasalor.CryptoCore.Checking.Validators;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Providers;
using com.aldalin.brasalor.CryptoCore.XmlContainers;

namespace com.aldalin.brasalor.CryptoCore.Core
{
	public class CryptoCore : ICryptoCore
	{
		public CryptoCore(ICryptoProvider cryptoProvider)
		{
			CryptoProvider = cryptoProvider;
		}

		public ICryptoProvider CryptoProvider { get; private set; }

		public SignatureCheckingResult CheckSignedContainer(SignedXmlDocument signedDocument, int[] acceptableCodes)
		{
			SignatureCheckingResult result = new SignatureCheckingResult();
			X509Certificate2 certificate = signedDocument.ExtractSignatureCertificate();

			// A missing certificate and a bad signature both end here, before any chain check
			// runs.
			if (certificate.IsNull() || !IsSignatureValid(signedDocument.ToXmlDocument(), certificate))
			{
				result.Items.Add(new ItemCheckingResult(StatusCodes.FAILED, 10, @"Подпись документа не верна"));

				return result;
			}

			CertificateChainValidator validator = new CertificateChainValidatorFactory(CryptoProvider.Parameters)
				.GetValidatorFor(certificate).Use(CryptoProvider).AccordingTo(acceptableCodes);
			// The chain is judged at the signing time recorded in the document, or at the current
			// time when it has none.
			validator.Validate(certificate, signedDocument.GetSignatureDateTimeContext() ?? DateTime.Now);

			result.Items.AddRange(new[] { new ItemCheckingResult(StatusCodes.OK), validator.CheckIssuerValid(),
				validator.CheckRevocationValid(), validator.CheckExpirationValid(), validator.CheckAuthorityValid() });

			return result;
		}

		private static bool IsSignatureValid(XmlDocument document, X509Certificate2 certificate)
		{
			SignedXml signedXml = new SignedXml(document);
			// Only the first ds:Signature element in the document is verified.
			signedXml.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);

			// Only RSA keys are tried; for any other key type, such as GOST, this is null and the
			// signature counts as invalid.
			RSA publicKey = certificate.GetRSAPublicKey();

			return publicKey != null && signedXml.CheckSignature(publicKey);
		}
	}
}
