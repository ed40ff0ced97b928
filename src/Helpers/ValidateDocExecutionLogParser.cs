/*
 * Reads the text log of a certificate validation run and turns it into checking results. Parse
 * splits the log into lines, finds which known step each line names, and keeps the text after the
 * step name as that step's status. The Get methods then map failed steps to chain, issuer,
 * expiration and revocation results. Parse must run first, and each call replaces what the
 * previous call stored.
 */
using System;
using System.Collections.Generic;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;

namespace com.aldalin.brasalor.CryptoCore.Helpers
{
	public class ValidateDocExecutionLogParser
	{
		public const string CheckCertificateAndTime = @"check certificate and time";
		public const string PreapareCheckingCertificate = @"prepare checking certificate";
		public const string CheckCertificateStructure = @"check certificate structure";
		public const string BuildCertificatesChain = @"build certificates chain";
		public const string CheckExpiringInCertificateChain = @"check expiring in certificate chain";
		public const string VerifySignaturesInCertificateChain = @"verify signatures in certificate chain";
		public const string ReadFullCrl = @"read full crl";
		public const string BuildCertificatesChainForFullCrl = @"build certificates chain for full crl";
		public const string RootCertificateForFullCrlAndCheckingCertificateMustBeOne = @"root certificate for full crl and checking certificate must be one";
		public const string CheckFullCrlSignatures = @"check full crl signatures";
		public const string CheckCertificatesChainInFullCrl = @"check certificates chain in full crl";
		public const string SeekCheckingCertificateInCrlData = @"seek checking certificate in crl data";
		public const string ValidationSuccess = @"OK";


		/// <summary>
		/// Maps a step name to the status text last parsed for it. A step absent from the log has
		/// no entry.
		/// </summary>
		readonly Dictionary<string, string> chainEngineStatuses = new Dictionary<string, string>();

		/// <summary>
		/// Order matters because a line stops at its first matching step. "build certificates chain
		/// for full crl" contains "build certificates chain", so the longer name is listed first to
		/// keep full-CRL lines from being filed under the chain step.
		/// </summary>
		private static readonly string[] ExecutionSteps = new[]
		{
			CheckCertificateAndTime,
			PreapareCheckingCertificate,
			CheckCertificateStructure,
			BuildCertificatesChainForFullCrl,
			BuildCertificatesChain,
			CheckExpiringInCertificateChain,
			VerifySignaturesInCertificateChain,
			ReadFullCrl,
			RootCertificateForFullCrlAndCheckingCertificateMustBeOne,
			CheckFullCrlSignatures,
			CheckCertificatesChainInFullCrl,
			SeekCheckingCertificateInCrlData,
		};

		public void Parse(string stringToParse)
		{
			chainEngineStatuses.Clear();

			// Splits only on CRLF, so a log with bare LF line endings stays one line.
			string[] logLines = stringToParse.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);

			foreach (string executionLine in logLines)
			{
				foreach (string executionStep in ExecutionSteps)
				{
					int executionStepIndex = executionLine.IndexOf(executionStep, StringComparison.OrdinalIgnoreCase);

					if (executionStepIndex <= -1)
						continue;

					// Example: "Check certificate structure - OK" matches at index 0 regardless of
					// case. The remainder " - OK" has its leading spaces and dashes trimmed,
					// leaving "OK".
					string validationStatus = executionLine.Substring(executionStepIndex + executionStep.Length);
					validationStatus = validationStatus.TrimStart(new[]{' ', '-'}).Replace("\r", "").Replace("\n", "");

					// A step seen on several lines keeps the status from the last one.
					chainEngineStatuses[executionStep] = validationStatus;

					break;
				}
			}
		}

		public ItemCheckingResult GetX509ChainValid()
		{
			if (IsFailedStatus(CheckCertificateAndTime) ||
				IsFailedStatus(PreapareCheckingCertificate) ||
				IsFailedStatus(CheckCertificateStructure))
			{
				return ItemCheckingResultTemplates.X509ChainBuildFailed;
			}

			return new ItemCheckingResult(ValidationSuccess);
		}

		public ItemCheckingResult GetIssuerValid()
		{
			if (IsFailedStatus(BuildCertificatesChain))
			{
				return new ItemCheckingResult(StatusCodes.WARNING, 20, @"Не смогли найти доверенного корневого сертификата");
			}

			if(IsFailedStatus(VerifySignaturesInCertificateChain))
			{
				return new ItemCheckingResult(StatusCodes.FAILED, 21, @"Подпись сертификата признана не валидной");
			}

			return new ItemCheckingResult(ValidationSuccess);
		}

		public ItemCheckingResult GetExpirationValid()
		{
			if(IsFailedStatus(CheckExpiringInCertificateChain))
			{
				return new ItemCheckingResult(StatusCodes.FAILED, 40, @"На момент подписания документа срок действия сертификата истек или не наступил");
			}

			return new ItemCheckingResult(ValidationSuccess);
		}

		/// <summary>
		/// A certificate found in the CRL is reported as a failure before any CRL-processing
		/// trouble is reported as a warning.
		/// </summary>
		public ItemCheckingResult GetRevocationValid()
		{
			if(IsFailedStatus(SeekCheckingCertificateInCrlData))
			{
				return new ItemCheckingResult(StatusCodes.FAILED, 50, @"На момент подписания документа сертификат был отозван");
			}

			if(IsFailedStatus(ReadFullCrl) ||
				IsFailedStatus(BuildCertificatesChainForFullCrl) ||
				IsFailedStatus(RootCertificateForFullCrlAndCheckingCertificateMustBeOne) ||
				IsFailedStatus(CheckFullCrlSignatures) ||
				IsFailedStatus(CheckCertificatesChainInFullCrl))
			{
				return new ItemCheckingResult(StatusCodes.WARNING, 51, @"Не смогли произвести проверку отзыва для сертификата");
			}
			
			return new ItemCheckingResult(ValidationSuccess);			
		}

		/// <summary>
		/// Any status other than exactly "OK" counts as failed. A step missing from the log counts
		/// as passed, so an empty log makes every Get method succeed.
		/// </summary>
		private bool IsFailedStatus(string executionStep)
		{
			if (chainEngineStatuses.ContainsKey(executionStep))
			{
				return chainEngineStatuses[executionStep] != ValidationSuccess;
			}

			return false;
		}

		public bool GetExecutionLogParsed()
		{
			return chainEngineStatuses.Count > 0;
		}
	}
}
