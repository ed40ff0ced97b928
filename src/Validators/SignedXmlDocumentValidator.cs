/*
 * Checks a signed XML document and records failures through the inherited Return method, using
 * codes 220 to 224. It checks that the XML parses and has a declaration. Only when the provider is
 * set to verify with the CSP does it also check that the signing time and signer certificate are
 * present. Last, it checks the signature against the acceptable message codes from the provider.
 */
using com.aldalin.brasalor.Commons.Helpers.Objects;
using com.aldalin.brasalor.Commons.Validation;
using com.aldalin.brasalor.CryptoCore.Core;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Helpers.Extensions;
using com.aldalin.brasalor.CryptoCore.XmlContainers;

namespace com.aldalin.brasalor.CryptoCore.Validators
{
	public class SignedXmlDocumentValidator : HasValidationResults
	{
		private ICryptoCore CryptoCore { get; set; }
		private IAcceptableMessageCodesProvider AcceptableMessageCodesProvider { get; set; }
		private bool IsHTMLReturnMode { get; set; }

		public SignedXmlDocumentValidator(ICryptoCore cryptoCore, IAcceptableMessageCodesProvider acceptableMessageCodesProvider)
		{
			CryptoCore = cryptoCore;
			AcceptableMessageCodesProvider = acceptableMessageCodesProvider;
			IsHTMLReturnMode = false;
		}

		/// <summary>
		/// Switches the failure details to HTML, joined with a line break tag instead of CRLF, and
		/// returns this for chaining.
		/// </summary>
		public SignedXmlDocumentValidator HTMLReturnMode()
		{
			IsHTMLReturnMode = true;

			return this;
		}

		public void Validate(SignedXmlDocument signedDocument)
		{
			if (signedDocument.ToXmlDocument().IsEmpty())
			{
				Return(220, @"Переданный XML не верно сформирован и не может быть распознан");
			}

			if (signedDocument.DoesNotHaveXmlDeclaration())
			{
				Return(221, @"Переданный XML не содержит заголовок");
			}

			if (CryptoCore.CryptoProvider.Parameters.UseCSPToVerifyData)
			{
				if (signedDocument.GetSignatureDateTimeContext().NotFound())
				{
					Return(222, @"В переданном XML не обнаружена информация о дате и времени подписания");
				}

				if (signedDocument.ExtractSignatureCertificate().NotFound())
				{
					Return(223, @"В переданном XML не обнаружена информация о сертификате подписчика");
				}
			}

			int[] acceptableCodes = AcceptableMessageCodesProvider.GetAcceptableCodes();

			// The same acceptable codes are passed to the check, to the correction of its result
			// and to the acceptability test below.
			SignatureCheckingResult signatureCheckingResult = CryptoCore.CheckSignedContainer(signedDocument, acceptableCodes)
				.CorrectWithAcceptableCodes(acceptableCodes);

			if (signatureCheckingResult.IsNotAcceptable(acceptableCodes))
			{
				string value = IsHTMLReturnMode
					? string.Format("Переданный XML не прошёл валидацию подписи.<br/>Подробности: {0}",
						signatureCheckingResult.ToStringHTML())
					: string.Format("Переданный XML не прошёл валидацию подписи.\r\nПодробности: {0}",
						signatureCheckingResult);

				Return(224, signatureCheckingResult, value);
			}
		}
	}
}
