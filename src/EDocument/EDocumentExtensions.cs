/*
 * Wraps report bytes into an e-document XML string through EDocumentCreator and returns that
 * string encoded as bytes. The overload without an encoding uses UTF-8.
 */
using System.Text;
using com.aldalin.brasalor.Commons.Helpers.CommonObjects;

namespace com.aldalin.brasalor.CryptoCore.EDocument
{
	public static class EDocumentExtensions
	{
		public static byte[] ConvertToEdocFile(this byte[] reportData, string fileName, Encoding encoding)
		{
			string eDocumentEncodedXml = new EDocumentCreator().CreateEDocument(reportData, fileName);

			return eDocumentEncodedXml.GetBytes(encoding);
		}

		public static byte[] ConvertToEdocFile(this byte[] reportData, string fileName)
		{
			return reportData.ConvertToEdocFile(fileName, Encoding.UTF8);
		}
	}
}
