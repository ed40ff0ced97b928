/*
 * Lets callers check a signed container without depending on the concrete CryptoCore; the provider
 * stays reachable through the property.
 */
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Providers;
using com.aldalin.brasalor.CryptoCore.XmlContainers;

namespace com.aldalin.brasalor.CryptoCore.Core
{
	public interface ICryptoCore
	{
		ICryptoProvider CryptoProvider { get; }

		SignatureCheckingResult CheckSignedContainer(SignedXmlDocument signedDocument, int[] acceptableCodes);
	}
}
