/*
 * Turns a prototype into a signed e-document. It stamps the current local time as the signing
 * time, serializes the stamped prototype to XML, and returns what the crypto provider's SignXml
 * makes of that XML.
 */
using System;
using com.aldalin.brasalor.CryptoCore.Providers;
using com.aldalin.brasalor.Commons.Serialization.XML;

namespace com.aldalin.brasalor.CryptoCore.EDocument.Factories
{
	public class EDocumentFactory
	{
		private readonly XmlSerializationHelper<EDocumentPrototype> prototypeSerializer;
		private readonly ICryptoProvider cryptoProvider;

		/// <summary>
		/// The public constructor chains to this one, so the serializer is always set.
		/// </summary>
		private EDocumentFactory()
		{
			prototypeSerializer = new XmlSerializationHelper<EDocumentPrototype>();
		}

		public EDocumentFactory(ICryptoProvider cryptoProvider) : this()
		{
			this.cryptoProvider = cryptoProvider;
		}

		public string Create(EDocumentPrototype eDocumentPrototype)
		{
			EDocumentPrototype signingPrototype = eDocumentPrototype.SetSigningDateTime(DateTime.Now);
			
			string prototypeXml = prototypeSerializer.Serialize(signingPrototype);

			return cryptoProvider.SignXml(prototypeXml);
		}
	}
}
