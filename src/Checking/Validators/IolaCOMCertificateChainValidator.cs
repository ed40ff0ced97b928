/*
 * Runs the Kalkan chain check, then reads the issuer, revocation and expiry verdicts from the
 * step-by-step execution log that check left in validationResult. Validate must run before any
 * Check method, because the parser holds the log only after it. A check that the acceptable codes
 * make unnecessary answers OK without looking at the log.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Helpers;

namespace com.aldalin.brasalor.CryptoCore.Checking.Validators
{
	public class IolaCOMCertificateChainValidator : KalkanCertificateChainValidator
	{
		/// <summary>
		/// Protected so subclasses can refill it from their own log before the Check methods read
		/// it.
		/// </summary>
		protected readonly ValidateDocExecutionLogParser executionLogParser = new ValidateDocExecutionLogParser();

		public override void Validate(X509Certificate2 certificate, DateTime dateTimeContext)
		{
			base.Validate(certificate, dateTimeContext);

			executionLogParser.Parse(validationResult.ExecutionLog);
		}

		public override ItemCheckingResult CheckIssuerValid()
		{
			return DoesNeedCheckIssuer() ? executionLogParser.GetIssuerValid() : new ItemCheckingResult(StatusCodes.OK);
		}

		public override ItemCheckingResult CheckRevocationValid()
		{
			return DoesNeedCheckRevocation() ? executionLogParser.GetRevocationValid() : new ItemCheckingResult(StatusCodes.OK);
		}

		public override ItemCheckingResult CheckExpirationValid()
		{
			return DoesNeedCheckExpiration() ? executionLogParser.GetExpirationValid() : new ItemCheckingResult(StatusCodes.OK);
		}
	}
}
