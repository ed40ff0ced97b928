/*
 * Wraps signed XML text and parses it again, keeping whitespace, on every call. Text that is not
 * well-formed gives a null document, so the lookups return null and DoesNotHaveXmlDeclaration
 * returns true instead of throwing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace com.aldalin.brasalor.CryptoCore.XmlContainers
{
	public class SignedXmlDocument
	{
		private readonly string xml;

		public SignedXmlDocument(string xml)
		{
			this.xml = xml;
		}

		public XmlDocument ToXmlDocument()
		{
			XmlDocument document = new XmlDocument { PreserveWhitespace = true };

			try
			{
				document.LoadXml(xml);

				return document;
			}
			catch (XmlException)
			{
				return null;
			}
		}

		public bool DoesNotHaveXmlDeclaration()
		{
			return !(ToXmlDocument()?.FirstChild is XmlDeclaration);
		}

		public DateTime? GetSignatureDateTimeContext()
		{
			XmlNode signingDateTime = FindElement("SigningDateTime", "");

			// Local mode converts the stored value to local time before it is used as the time for
			// the chain check.
			return signingDateTime == null ? (DateTime?)null : XmlConvert.ToDateTime(signingDateTime.InnerText, XmlDateTimeSerializationMode.Local);
		}

		public X509Certificate2 ExtractSignatureCertificate()
		{
			XmlNode certificate = FindElement("X509Certificate", SignedXml.XmlDsigNamespaceUrl);

			return certificate == null ? null : X509CertificateLoader.LoadCertificate(Convert.FromBase64String(certificate.InnerText));
		}

		private XmlNode FindElement(string localName, string namespaceUri)
		{
			// The first matching element in document order wins; when there is none, the node
			// list's indexer yields null.
			return ToXmlDocument()?.GetElementsByTagName(localName, namespaceUri)[0];
		}
	}
}
