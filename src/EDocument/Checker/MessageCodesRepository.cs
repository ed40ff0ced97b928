/*
 * Decides whether a check is needed. Null codes run every check, and a check is skipped only when
 * all of its codes are acceptable. For revocation, {50} still runs the check because 51 is
 * missing, while {50, 51} skips it.
 */
using System.Linq;

namespace com.aldalin.brasalor.CryptoCore.EDocument.Checker
{
	public static class MessageCodesRepository
	{
		public static bool DoesCheckIssuerValid(int[] acceptableCodes)
		{
			return DoesCheck(acceptableCodes, 20, 21);
		}

		public static bool DoesCheckRevocation(int[] acceptableCodes)
		{
			return DoesCheck(acceptableCodes, 50, 51);
		}

		public static bool DoesCheckExpirationValid(int[] acceptableCodes)
		{
			return DoesCheck(acceptableCodes, 40);
		}

		public static bool DoesCheckAuthorityValid(int[] acceptableCodes)
		{
			return DoesCheck(acceptableCodes, 31);
		}

		private static bool DoesCheck(int[] acceptableCodes, params int[] codes)
		{
			return acceptableCodes == null || codes.Any(code => !acceptableCodes.Contains(code));
		}
	}
}
