// Stand-in for the maker's Commons library: only the members this library calls.
using System;
using System.Xml;

namespace com.aldalin.brasalor.Commons.Helpers.Objects
{
	public static class ObjectExtensions
	{
		public static bool IsNull(this object value)
		{
			return value == null;
		}

		public static bool NotFound(this object value)
		{
			return value == null;
		}

		public static bool IsEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static bool IsEmpty(this Array value)
		{
			return value == null || value.Length == 0;
		}

		public static bool IsEmpty(this XmlDocument value)
		{
			return value == null || value.DocumentElement == null;
		}
	}
}
