/*
 * Checks provider settings; CryptoProvider uses one only for IolaCOM.
 */
namespace com.aldalin.brasalor.CryptoCore.Principal
{
	public interface ICryptoParametersValidator
	{
		void Validate(CryptoParameters parameters);
	}
}
