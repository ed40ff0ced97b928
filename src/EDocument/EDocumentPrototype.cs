/*
 * The XML payload of an e-document. XmlSerializer writes Content as base64, so bytes 1, 2, 3
 * become AQID. SetSigningDateTime returns the same instance for chaining.
 */
using System;

namespace com.aldalin.brasalor.CryptoCore.EDocument
{
	[Serializable]
	public class EDocumentPrototype
	{
		public string FileName { get; set; }
		public byte[] Content { get; set; }
		public DateTime SigningDateTime { get; set; }

		public EDocumentPrototype SetSigningDateTime(DateTime signingDateTime)
		{
			SigningDateTime = signingDateTime;

			return this;
		}
	}
}
