// Stand-in for the maker's Commons library: only the members this library calls.
using System;
using System.Globalization;
using System.Text;

namespace com.aldalin.brasalor.Commons.Helpers.CommonObjects
{
	public static class CommonObjectExtensions
	{
		public static string FillWith(this string format, params object[] values)
		{
			return string.Format(format, values);
		}

		public static byte[] GetBytes(this string value, Encoding encoding)
		{
			return encoding.GetBytes(value);
		}

		public static string ToDateTimeString(this DateTime value)
		{
			return value.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static StringBuilder AddLine(this StringBuilder builder, string line)
		{
			return builder.Append(line).Append("\r\n");
		}
	}
}
