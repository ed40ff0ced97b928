/*
 * Settings for CryptoProvider.Init, which opens KeystorePath/DefaultKeyUID.pfx with DefaultPIN.
 */
namespace com.aldalin.brasalor.CryptoCore.Principal
{
	public class CryptoParameters
	{
		public string Provider { get; set; }
		public string KeystorePath { get; set; }
		public string DefaultKeyUID { get; set; }
		public string DefaultPIN { get; set; }
		public bool UseCSPToVerifyData { get; set; }
	}
}
