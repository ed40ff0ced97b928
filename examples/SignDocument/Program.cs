/*
 * Takes the signing settings and a file path from the command line and signs the file's name and
 * bytes into an .edoc XML file beside it. It then reads that file back and validates it. Program
 * also supplies the acceptable message codes to the validator.
 */
using System;
using System.IO;
using com.aldalin.brasalor.Commons.Validation;
using com.aldalin.brasalor.CryptoCore.Core;
using com.aldalin.brasalor.CryptoCore.EDocument;
using com.aldalin.brasalor.CryptoCore.EDocument.Factories;
using com.aldalin.brasalor.CryptoCore.Helpers;
using com.aldalin.brasalor.CryptoCore.Principal;
using com.aldalin.brasalor.CryptoCore.Providers;
using com.aldalin.brasalor.CryptoCore.Validators;
using com.aldalin.brasalor.CryptoCore.XmlContainers;

namespace SignDocument
{
	// SignDocument <provider> <keystore folder> <key UID> <PIN> <file>: signs the file into <file>.edoc and validates that.
	public class Program : IAcceptableMessageCodesProvider
	{
		public static void Main(string[] args)
		{
			// Arguments are read by position; args[4] is both the input file and the stem of the
			// output name, and fewer than five arguments throws IndexOutOfRangeException here.
			CryptoParameters parameters = new CryptoParameters { Provider = args[0], KeystorePath = args[1], DefaultKeyUID = args[2], DefaultPIN = args[3] };
			Console.WriteLine(new CryptoProviderInitializationInfo(parameters).ExtractDefaultCertificateInfo());

			// Init loads the PFX named after the key UID from the keystore folder, so it must run
			// before EDocumentFactory uses the provider.
			ICryptoProvider provider = new CryptoProvider().Init(parameters);
			EDocumentPrototype prototype = new EDocumentPrototype { FileName = Path.GetFileName(args[4]), Content = File.ReadAllBytes(args[4]) };
			File.WriteAllText(args[4] + ".edoc", new EDocumentFactory(provider).Create(prototype));

			SignedXmlDocumentValidator validator = new SignedXmlDocumentValidator(new CryptoCore(provider), new Program());
			validator.Validate(new SignedXmlDocument(File.ReadAllText(args[4] + ".edoc")));

			foreach (ValidationResult result in validator.ValidationResults)
			{
				Console.WriteLine("{0}: {1}", result.Code, result.Message);
			}

			// With no results the confirmation message is printed; otherwise the listed results
			// are followed by an empty line.
			Console.WriteLine(validator.ValidationResults.Count == 0 ? @"Документ подписан, подпись верна" : "");
		}

		public int[] GetAcceptableCodes()
		{
			// Under MessageCodesRepository's rule a check is skipped only when all its codes are
			// listed, so {20, 51} skips none: the issuer check also needs 21, and the revocation
			// check also needs 50.
			return new[] { 20, 51 };
		}
	}
}
