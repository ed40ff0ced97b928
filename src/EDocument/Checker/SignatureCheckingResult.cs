/*
 * Collects check items and judges them against acceptable codes, where a null list accepts
 * nothing. CorrectWithAcceptableCodes turns accepted FAILED items into WARNING in place and
 * returns the same object. IsNotAcceptable stays true while any FAILED item has a code not in the
 * list. The text forms join every item that is not OK as "code: message", separated by CRLF or by
 * <br/>.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.aldalin.brasalor.CryptoCore.EDocument.Checker
{
	public class SignatureCheckingResult
	{
		public List<ItemCheckingResult> Items { get; } = new List<ItemCheckingResult>();

		public SignatureCheckingResult CorrectWithAcceptableCodes(int[] acceptableCodes)
		{
			foreach (ItemCheckingResult item in Items.Where(item => item.Status == StatusCodes.FAILED && IsAcceptable(acceptableCodes, item.Code)))
			{
				item.Status = StatusCodes.WARNING;
			}

			return this;
		}

		public bool IsNotAcceptable(int[] acceptableCodes)
		{
			return Items.Any(item => item.Status == StatusCodes.FAILED && !IsAcceptable(acceptableCodes, item.Code));
		}

		public override string ToString()
		{
			return JoinNotOkItems("\r\n");
		}

		public string ToStringHTML()
		{
			return JoinNotOkItems("<br/>");
		}

		private string JoinNotOkItems(string separator)
		{
			return string.Join(separator, Items.Where(item => item.Status != StatusCodes.OK));
		}

		private static bool IsAcceptable(int[] acceptableCodes, int code)
		{
			return acceptableCodes != null && acceptableCodes.Contains(code);
		}
	}
}
