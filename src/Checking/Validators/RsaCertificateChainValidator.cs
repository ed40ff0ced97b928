/*
 * Checks the chain with the platform's X509Chain instead of the provider. Its status flags are
 * turned into the same five-step log that the inherited Check methods parse.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using static com.aldalin.brasalor.CryptoCore.Helpers.ValidateDocExecutionLogParser;

namespace com.aldalin.brasalor.CryptoCore.Checking.Validators
{
	// Writes the platform chain's statuses as the execution log that IolaCOM's validator reads.
	public class RsaCertificateChainValidator : IolaCOMCertificateChainValidator
	{
		public override void Validate(X509Certificate2 certificate, DateTime dateTimeContext)
		{
			// base.Validate is not called, so the certificate and the time are stored here.
			Certificate = certificate;
			DateTimeContext = dateTimeContext;

			using (X509Chain chain = new X509Chain())
			{
				chain.ChainPolicy.VerificationTime = dateTimeContext;
				// Offline mode uses only locally cached revocation data; missing data shows up as
				// OfflineRevocation or RevocationStatusUnknown and fails the CRL reading step.
				chain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
				chain.Build(certificate);
				// ChainStatus can list several entries; ORing them gives one mask, which is
				// NoError when the list is empty.
				X509ChainStatusFlags status = chain.ChainStatus.Aggregate(X509ChainStatusFlags.NoError, (flags, element) => flags | element.Status);

				// Each step fails only when its own flags are set; for example, a mask of Revoked
				// | NotTimeValid logs OK, OK, FAILED, OK, FAILED.
				executionLogParser.Parse(string.Join("\r\n",
					LogLine(BuildCertificatesChain, status & (X509ChainStatusFlags.UntrustedRoot | X509ChainStatusFlags.PartialChain)),
					LogLine(VerifySignaturesInCertificateChain, status & X509ChainStatusFlags.NotSignatureValid),
					LogLine(CheckExpiringInCertificateChain, status & X509ChainStatusFlags.NotTimeValid),
					LogLine(ReadFullCrl, status & (X509ChainStatusFlags.RevocationStatusUnknown | X509ChainStatusFlags.OfflineRevocation)),
					LogLine(SeekCheckingCertificateInCrlData, status & X509ChainStatusFlags.Revoked)));
			}
		}

		private static string LogLine(string step, X509ChainStatusFlags failures)
		{
			return step + (failures == 0 ? " - OK" : " - FAILED");
		}
	}
}
