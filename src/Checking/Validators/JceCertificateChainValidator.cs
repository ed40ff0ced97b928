using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace com.aldalin.brasalor.CryptoCore.Checking.Validators
{
	// A JCE provider reports only ErrorCode, the code of the step that failed first: only that step of the log is read.
	public class JceCertificateChainValidator : IolaCOMCertificateChainValidator
	{
		public override void Validate(X509Certificate2 certificate, DateTime dateTimeContext)
		{
			base.Validate(certificate, dateTimeContext);

			executionLogParser.Parse(validationResult.ExecutionLog.Split("\r\n").FirstOrDefault(step => step.EndsWith(" - FAILED")) ?? "");
		}
	}
}
