/*
 * Each read builds a new code 30 item, so changing its Status never affects another caller.
 */
namespace com.aldalin.brasalor.CryptoCore.EDocument.Checker
{
	public static class ItemCheckingResultTemplates
	{
		public static ItemCheckingResult X509ChainBuildFailed
		{
			get { return new ItemCheckingResult(StatusCodes.FAILED, 30, @"Не удалось построить цепочку сертификатов"); }
		}
	}
}
