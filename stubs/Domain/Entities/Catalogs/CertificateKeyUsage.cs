// Stand-in for the maker's Domain library: only the members this library calls.
using System.Collections.Generic;

namespace com.aldalin.brasalor.Domain.Entities.Catalogs
{
	public class CertificateKeyUsage
	{
		private static readonly Dictionary<string, string> Descriptions = new Dictionary<string, string>
		{
			{ "DigitalSignature", @"Цифровая подпись" },
			{ "NonRepudiation", @"Неотрекаемость" },
			{ "KeyEncipherment", @"Шифрование ключей" },
			{ "DataEncipherment", @"Шифрование данных" },
			{ "KeyAgreement", @"Согласование ключей" },
			{ "KeyCertSign", @"Подпись сертификатов" },
			{ "CrlSign", @"Подпись списков отзыва" },
			{ "EncipherOnly", @"Только шифрование" },
			{ "DecipherOnly", @"Только расшифрование" },
		};

		public string Description { get; private set; }

		public static CertificateKeyUsage GetCertificateKeyUsage(string name)
		{
			return new CertificateKeyUsage { Description = Descriptions[name] };
		}
	}
}
