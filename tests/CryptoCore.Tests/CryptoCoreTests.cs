/*
 * xUnit tests that build a keystore once and drive everything through it. The keystore holds
 * self-signed RSA containers and a GOST root with a CRL. The tests exercise the provider, the
 * chain validators, the execution log parser, e-document conversion and the signed-document
 * validator. Expected strings pin down the exact codes and messages each path produces.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.aldalin.brasalor.CryptoCore.Checking;
using com.aldalin.brasalor.CryptoCore.Checking.Validators;
using com.aldalin.brasalor.CryptoCore.Core;
using com.aldalin.brasalor.CryptoCore.EDocument;
using com.aldalin.brasalor.CryptoCore.EDocument.Factories;
using com.aldalin.brasalor.CryptoCore.Helpers;
using com.aldalin.brasalor.CryptoCore.Principal;
using com.aldalin.brasalor.CryptoCore.Providers;
using com.aldalin.brasalor.CryptoCore.Validators;
using com.aldalin.brasalor.CryptoCore.XmlContainers;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace CryptoCoreTests
{
	/// <summary>
	/// The class is its own acceptable codes provider and accepts nothing, so every check runs in
	/// the validation tests.
	/// </summary>
	public class CryptoCoreTests : IAcceptableMessageCodesProvider
	{
		// The keystore, made once: RSA key containers "signer" and "expired"; a GOST root, not for signing, whose CRL revokes GostRevoked.
		private static readonly string Keystore = Directory.CreateTempSubdirectory().FullName;
		/// <summary>
		/// Both GOST certificates carry the root's public key and are signed with its private key.
		/// GostRoot is self-issued as CN=1, so root.cer is the issuer found for both.
		/// </summary>
		private static readonly X509Certificate2 GostRoot, GostRevoked;

		/// <summary>
		/// Keystore is already set when this body runs, because static field initializers run
		/// before the static constructor.
		/// </summary>
		static CryptoCoreTests()
		{
			SaveRsaContainer("signer", 0);
			// The expired container was valid from two years ago until one year ago.
			SaveRsaContainer("expired", -2);

			ECKeyPairGenerator generator = new ECKeyPairGenerator("ECGOST3410");
			generator.Init(new ECKeyGenerationParameters(CryptoProObjectIdentifiers.GostR3410x2001CryptoProA, new SecureRandom()));
			AsymmetricCipherKeyPair root = generator.GenerateKeyPair();
			ISignatureFactory signature = new Asn1SignatureFactory("GOST3411WITHECGOST3410", root.Private);
			GostRoot = IssueGost(root.Public, signature, 1);
			GostRevoked = IssueGost(root.Public, signature, 2);
			File.WriteAllBytes(Path.Combine(Keystore, "root.cer"), GostRoot.RawData);

			X509V2CrlGenerator crl = new X509V2CrlGenerator();
			crl.SetIssuerDN(new X509Name("CN=1"));
			crl.SetThisUpdate(DateTime.UtcNow.AddDays(-1));
			// Serial 2 is GostRevoked, revoked as of a day ago. The CRL is signed with the root
			// key, so CryptoProvider accepts it for issuer CN=1.
			crl.AddCrlEntry(BigInteger.Two, DateTime.UtcNow.AddDays(-1), CrlReason.KeyCompromise);
			File.WriteAllBytes(Path.Combine(Keystore, "root.crl"), crl.Generate(signature).GetEncoded());
		}

		[Fact]
		public void CertificateInfoFillsEveryLine()
		{
			string info = new CryptoProviderInitializationInfo(Parameters("IolaCOM")).ExtractDefaultCertificateInfo();

			// Info built from the parameters must equal info built from the same certificate
			// loaded under another provider name.
			Assert.Equal(new CryptoProviderInitializationInfo(Provider("Kalkan").ExportDefaultCertificate()).ExtractDefaultCertificateInfo(), info);
			// The pattern expects the key usage and the CRL distribution point that
			// SaveRsaContainer put into the signer certificate.
			Assert.Matches("^Версия: V3\r\nСерийный номер: ([0-9A-F]{2} )+[0-9A-F]{2}\r\n(.+: .+\r\n){7}.+: \t- Цифровая подпись \\(DigitalSignature\\)\r\n\r\n.+: \t- http://crl.test/root.crl\r\n\r\n$", info);
		}

		[Theory]
		[InlineData("", "signer", "1234")]
		[InlineData("keystore", "", "1234")]
		[InlineData("keystore", "signer", null)]
		public void IolaCOMInitRequiresEveryParameter(string keystorePath, string keyUid, string pin)
		{
			CryptoParameters parameters = new CryptoParameters { Provider = "IolaCOM", KeystorePath = keystorePath, DefaultKeyUID = keyUid, DefaultPIN = pin };

			// Assert.Throws matches the exact type, so the validator must throw Exception itself
			// and not a subclass.
			Assert.StartsWith(@"В настройках системы не указан", Assert.Throws<Exception>(() => new CryptoProvider().Init(parameters)).Message);
		}

		[Fact]
		public void ReportConvertsToEdocFileInEncoding()
		{
			byte[] report = { 1, 2, 3 };
			// Decoded, the Unicode output must equal the UTF-8 output, and its declaration still
			// names utf-8.
			string xml = Encoding.Unicode.GetString(report.ConvertToEdocFile("report.pdf", Encoding.Unicode));

			Assert.Equal(xml, Encoding.UTF8.GetString(report.ConvertToEdocFile("report.pdf")));
			Assert.Matches("^<\\?xml version=\"1.0\" encoding=\"utf-8\"\\?><EDocumentPrototype .+<FileName>report.pdf</FileName><Content>AQID</Content>", xml);
		}

		[Theory]
		[InlineData("Kalkan")]
		[InlineData("IolaCOM")]
		[InlineData("KalkanJCE")]
		public void GostChainChecksFindRevocationAndAuthority(string providerName)
		{
			Func<X509Certificate2, int[], string> check = (certificate, acceptableCodes) =>
			{
				CertificateChainValidator validator = new CertificateChainValidatorFactory(Parameters(providerName))
					.GetValidatorFor(certificate).Use(Provider(providerName)).AccordingTo(acceptableCodes);
				validator.Validate(certificate, DateTime.Now);

				return string.Join(" ", validator.CheckIssuerValid().Code, validator.CheckRevocationValid().Code,
					validator.CheckExpirationValid().Code, validator.CheckAuthorityValid().Code);
			};

			// Accepting 51 alone still runs the revocation check, which finds serial 2 in the CRL
			// and reports 50.
			Assert.Equal("0 50 0 0", check(GostRevoked, new[] { 51 }));
			// The root is not revoked, but its key usage is KeyCertSign only; with null codes the
			// authority check reports 31.
			Assert.Equal("0 0 0 31", check(GostRoot, null));
			// Once every code of a check is accepted, the check is skipped and returns an OK item
			// with code 0.
			Assert.Equal("0 0 0 0", check(GostRevoked, new[] { 50, 51 }));
			Assert.Equal("0 0 0 0", check(GostRoot, new[] { 31 }));
		}

		[Fact]
		public void ExecutionLogParserReportsEachStep()
		{
			ValidateDocExecutionLogParser parser = new ValidateDocExecutionLogParser();
			parser.Parse("");
			Assert.False(parser.GetExecutionLogParsed());

			parser.Parse("build certificates chain - OK\r\nbuild certificates chain for full crl - OK");
			Assert.True(parser.GetExecutionLogParsed());
			Assert.Equal("OK OK", parser.GetIssuerValid().Status + " " + parser.GetRevocationValid().Status);

			// The issuer verdict now comes from the failed signature step (21), and the expiry
			// verdict from the failed expiry step (40).
			parser.Parse("verify signatures in certificate chain - FAILED\r\ncheck expiring in certificate chain - FAILED");
			Assert.Equal("21 40", parser.GetIssuerValid().Code + " " + parser.GetExpirationValid().Code);
		}

		[Fact]
		public void SignedEDocumentIsValidUntilItsContentChanges()
		{
			string xml = Sign("signer");

			Assert.Equal("", Validate(xml, false));
			Assert.Equal("224: Переданный XML не прошёл валидацию подписи.<br/>Подробности: 10: Подпись документа не верна",
				Validate(xml.Replace("<Content>AQID<", "<Content>AQIE<"), true));
			Assert.Contains("\r\n40: На момент подписания", Validate(Sign("expired"), false));
		}

		[Theory]
		[InlineData(false, "^220: .+ 221: .+ 224: ")]
		[InlineData(true, "^220: .+ 221: .+ 222: .+ 223: .+ 224: ")]
		public void TextThatIsNotXmlIsReported(bool useCSPToVerifyData, string results)
		{
			// Without an XML document the validator reports 220, 221 and 224; turning on
			// UseCSPToVerifyData adds 222 and 223.
			Assert.Matches(results, Validate("not xml", false, useCSPToVerifyData));
		}

		public int[] GetAcceptableCodes()
		{
			return null;
		}

		private static CryptoParameters Parameters(string provider, string keyUid = "signer")
		{
			return new CryptoParameters { Provider = provider, KeystorePath = Keystore, DefaultKeyUID = keyUid, DefaultPIN = "1234" };
		}

		private static ICryptoProvider Provider(string providerName, string keyUid = "signer")
		{
			return new CryptoProvider().Init(Parameters(providerName, keyUid));
		}

		private static string Sign(string keyUid)
		{
			// Signs through a provider named VipNetJCE, which Init does not validate; only the key
			// UID changes between calls.
			return new EDocumentFactory(Provider("VipNetJCE", keyUid)).Create(new EDocumentPrototype { FileName = "report.pdf", Content = new byte[] { 1, 2, 3 } });
		}

		private string Validate(string xml, bool htmlReturnMode, bool useCSPToVerifyData = false)
		{
			ICryptoProvider provider = Provider("IolaCOM");
			// Init kept this same parameters object, so the change reaches the provider after
			// loading.
			provider.Parameters.UseCSPToVerifyData = useCSPToVerifyData;
			SignedXmlDocumentValidator validator = new SignedXmlDocumentValidator(new CryptoCore(provider), this);
			(htmlReturnMode ? validator.HTMLReturnMode() : validator).Validate(new SignedXmlDocument(xml));

			return string.Join(" ", validator.ValidationResults.Select(result => result.Code + ": " + result.Message));
		}

		private static void SaveRsaContainer(string keyUid, int fromYear)
		{
			CertificateRequest request = new CertificateRequest("CN=" + keyUid, RSA.Create(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
			request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
			request.CertificateExtensions.Add(CertificateRevocationListBuilder.BuildCrlDistributionPointExtension(new[] { "http://crl.test/root.crl" }));
			// Validity runs from fromYear to fromYear + 1 years from now: 0 gives a current
			// certificate, and -2 one that ended a year ago.
			X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddYears(fromYear), DateTimeOffset.Now.AddYears(fromYear + 1));

			// The PFX is named after the key UID and protected with the PIN that Parameters
			// passes, which is what Init expects.
			File.WriteAllBytes(Path.Combine(Keystore, keyUid + ".pfx"), certificate.Export(X509ContentType.Pfx, "1234"));
		}

		private static X509Certificate2 IssueGost(AsymmetricKeyParameter publicKey, ISignatureFactory signature, int serial)
		{
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BigInteger.ValueOf(serial));
			generator.SetIssuerDN(new X509Name("CN=1"));
			generator.SetSubjectDN(new X509Name("CN=" + serial));
			generator.SetNotBefore(DateTime.UtcNow.AddDays(-10));
			generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
			generator.SetPublicKey(publicKey);
			// Serial 1 may only sign certificates; every other serial may only sign data.
			generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(serial == 1 ? KeyUsage.KeyCertSign : KeyUsage.DigitalSignature));

			return X509CertificateLoader.LoadCertificate(generator.Generate(signature).GetEncoded());
		}
	}
}
