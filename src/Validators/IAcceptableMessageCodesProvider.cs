/*
 * Supplies the codes a caller accepts; null means every check runs and nothing is accepted.
 */
namespace com.aldalin.brasalor.CryptoCore.Validators
{
	public interface IAcceptableMessageCodesProvider
	{
		int[] GetAcceptableCodes();
	}
}
