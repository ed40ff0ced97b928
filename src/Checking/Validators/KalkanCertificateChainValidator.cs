/*
 * Chain validator for the Kalkan provider. Validate asks the crypto provider to verify the
 * certificate once and keeps the result. Revocation is read from that stored result, expiration
 * and key usage are checked directly on the certificate, and the issuer check always passes.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Helpers.Extensions;

namespace com.aldalin.brasalor.CryptoCore.Checking.Validators
{
	public class KalkanCertificateChainValidator : CertificateChainValidator
	{
		protected CertificateValidationResult validationResult;

		public override void Validate(X509Certificate2 certificate, DateTime dateTimeContext)
		{
			base.Validate(certificate, dateTimeContext);

			// Use must have set CryptoProvider before this runs. validationResult stays null until
			// this runs, so CheckRevocationValid must be called after it.
			validationResult = CryptoProvider.VerifyCertificate(Certificate, dateTimeContext);
		}

		public override ItemCheckingResult CheckIssuerValid()
		{
			return new ItemCheckingResult(StatusCodes.OK);
		}

		public override ItemCheckingResult CheckRevocationValid()
		{
			if (DoesNeedCheckRevocation() && validationResult.ErrorCode == 50)
			{
				return new ItemCheckingResult(StatusCodes.FAILED, 50,
					@"На момент подписания документа сертификат был отозван");
			}

			return new ItemCheckingResult(StatusCodes.OK);
		}

		public override ItemCheckingResult CheckExpirationValid()
		{
			// The bounds are inclusive: a DateTimeContext equal to NotAfter passes, and one tick
			// later fails with code 40.
			if (DoesNeedCheckExpiration() && (DateTimeContext < Certificate.NotBefore || DateTimeContext > Certificate.NotAfter))
			{
				return new ItemCheckingResult(StatusCodes.FAILED, 40,
					@"На момент подписания документа срок действия сертификата истек или не наступил");
			}

			return new ItemCheckingResult(StatusCodes.OK);
		}

		public override ItemCheckingResult CheckAuthorityValid()
		{
			if (DoesNeedCheckAuthority() && Certificate.DoesNotHasUsageFlag(X509KeyUsageFlags.DigitalSignature))
			{
				return new ItemCheckingResult(StatusCodes.FAILED, 31, @"Сертификат не предназначено для подписи");
			}

			return new ItemCheckingResult(StatusCodes.OK);
		}
	}
}
