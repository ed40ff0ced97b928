/*
 * Signs and checks with keys and certificates kept as files in one keystore folder. Init must run
 * first: it stores the parameters and loads the default PFX, which SignXml signs with and
 * ExportDefaultCertificate returns. VerifyCertificate looks for the issuer among the folder's .cer
 * files and for its CRL among the .crl files. It reports five steps in the log format that
 * ValidateDocExecutionLogParser reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Principal;
using com.aldalin.brasalor.CryptoCore.Principal.IolaCOM;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using static com.aldalin.brasalor.CryptoCore.Helpers.ValidateDocExecutionLogParser;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace com.aldalin.brasalor.CryptoCore.Providers
{
	public class CryptoProvider : ICryptoProvider
	{
		private X509Certificate2 defaultCertificate;

		public CryptoParameters Parameters { get; private set; }

		public ICryptoProvider Init(CryptoParameters parameters)
		{
			// Only the IolaCOM provider name has its parameters checked; every other name goes
			// straight to loading.
			if (parameters.Provider == "IolaCOM")
			{
				new IolaCOMCryptoParametersValidator().Validate(parameters);
			}

			Parameters = parameters;
			// The parameters object is stored by reference, so later changes to it are seen
			// through Parameters.
			defaultCertificate = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(parameters.KeystorePath, parameters.DefaultKeyUID + ".pfx"), parameters.DefaultPIN);

			return this;
		}

		public X509Certificate2 ExportDefaultCertificate()
		{
			return defaultCertificate;
		}

		public string SignXml(string xml)
		{
			XmlDocument document = new XmlDocument { PreserveWhitespace = true };
			document.LoadXml(xml);

			// An empty URI references the whole document, and the enveloped transform leaves the
			// Signature element out of the digest, so the signature can be appended inside the
			// signed root.
			Reference reference = new Reference("");
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());

			SignedXml signedXml = new SignedXml(document) { SigningKey = defaultCertificate.GetRSAPrivateKey(), KeyInfo = new KeyInfo() };
			signedXml.AddReference(reference);
			signedXml.KeyInfo.AddClause(new KeyInfoX509Data(defaultCertificate));
			signedXml.ComputeSignature();

			document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));

			return document.OuterXml;
		}

		public CertificateValidationResult VerifyCertificate(X509Certificate2 certificate, DateTime dateTimeContext)
		{
			X509Certificate checkingCertificate = DotNetUtilities.FromX509Certificate(certificate);
			DateTime checkingTime = dateTimeContext.ToUniversalTime();

			X509Certificate issuer = ReadKeystore("*.cer", data => new X509CertificateParser().ReadCertificate(data))
				.FirstOrDefault(candidate => candidate.SubjectDN.Equivalent(checkingCertificate.IssuerDN));
			// A CRL counts only if its issuer matches and its signature verifies with the issuer's
			// key; without an issuer there is no CRL.
			X509Crl crl = issuer == null ? null : ReadKeystore("*.crl", data => new X509CrlParser().ReadCrl(data))
				.FirstOrDefault(candidate => candidate.IssuerDN.Equivalent(issuer.SubjectDN) && IsVerified(() => candidate.Verify(issuer.GetPublicKey())));
			// A revocation dated after the checking time still passes the last step, so signatures
			// made before the revocation stay valid.
			X509CrlEntry revocation = crl?.GetRevokedCertificate(checkingCertificate.SerialNumber);

			(string Step, bool Passed, int Code)[] steps =
			{
				(BuildCertificatesChain, issuer != null, 20),
				(VerifySignaturesInCertificateChain, issuer != null && IsVerified(() => checkingCertificate.Verify(issuer.GetPublicKey())), 21),
				(CheckExpiringInCertificateChain, checkingCertificate.IsValid(checkingTime), 40),
				(ReadFullCrl, crl != null, 51),
				(SeekCheckingCertificateInCrlData, revocation == null || revocation.RevocationDate > checkingTime, 50),
			};

			// ErrorCode is the code of the first failed step in the listed order, or 0 when all
			// pass. A certificate revoked yesterday by the keystore's CRL gets 50. A self-signed
			// certificate with no matching .cer gets 20, although its signature and CRL steps fail
			// too.
			return new CertificateValidationResult
			{
				ErrorCode = steps.Where(step => !step.Passed).Select(step => step.Code).FirstOrDefault(),
				ExecutionLog = string.Join("\r\n", steps.Select(step => step.Step + (step.Passed ? " - OK" : " - FAILED"))),
			};
		}

		private IEnumerable<T> ReadKeystore<T>(string searchPattern, Func<byte[], T> read)
		{
			// Each file is read only when it is enumerated, so FirstOrDefault stops reading at the
			// first match.
			return Directory.GetFiles(Parameters.KeystorePath, searchPattern).Select(file => read(File.ReadAllBytes(file)));
		}

		/// <summary>
		/// Any exception thrown by the verification, for example from a wrong key, counts as a
		/// failed check.
		/// </summary>
		private static bool IsVerified(Action verify)
		{
			try
			{
				verify();

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
