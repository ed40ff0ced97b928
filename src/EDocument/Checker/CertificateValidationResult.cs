/*
 * A provider's chain verdict: the code of the first failing step, with one log line per step.
 */
namespace com.aldalin.brasalor.CryptoCore.EDocument.Checker
{
	public class CertificateValidationResult
	{
		public int ErrorCode { get; set; }
		public string ExecutionLog { get; set; }
	}
}
