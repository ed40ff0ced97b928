/*
 * Serializes the bytes and the file name into unsigned EDocumentPrototype XML; SigningDateTime
 * keeps its DateTime default.
 */
using com.aldalin.brasalor.Commons.Serialization.XML;

namespace com.aldalin.brasalor.CryptoCore.EDocument
{
	public class EDocumentCreator
	{
		public string CreateEDocument(byte[] reportData, string fileName)
		{
			EDocumentPrototype prototype = new EDocumentPrototype { FileName = fileName, Content = reportData };

			return new XmlSerializationHelper<EDocumentPrototype>().Serialize(prototype);
		}
	}
}
