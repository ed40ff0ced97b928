/*
 * One check outcome. The status-only constructor leaves Code at 0 and Message null, so ToString
 * gives "0: ". Only Status can change afterwards, which lets results be downgraded to warnings.
 */
namespace com.aldalin.brasalor.CryptoCore.EDocument.Checker
{
	public class ItemCheckingResult
	{
		public ItemCheckingResult(string status)
		{
			Status = status;
		}

		public ItemCheckingResult(string status, int code, string message) : this(status)
		{
			Code = code;
			Message = message;
		}

		public string Status { get; set; }
		public int Code { get; private set; }
		public string Message { get; private set; }

		public override string ToString()
		{
			return Code + ": " + Message;
		}
	}
}
