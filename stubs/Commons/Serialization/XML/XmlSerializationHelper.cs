// Stand-in for the maker's Commons library: only the members this library calls.
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace com.aldalin.brasalor.Commons.Serialization.XML
{
	public class XmlSerializationHelper<T>
	{
		public string Serialize(T value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
				{
					new XmlSerializer(typeof(T)).Serialize(writer, value);
				}

				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
	}
}
