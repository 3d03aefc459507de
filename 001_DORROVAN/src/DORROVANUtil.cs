/*
 * Reports the library version from the assembly metadata, which exception messages include, and
 * counts the named constants of an enum.
 */
using System;
using System.Reflection;


namespace DORROVAN {
	public static class DORROVANUtil {
		/// <summary>
		/// Obtains the DORROVAN version associated with this text
		/// </summary>
		public static string TextVer() {
			var ver = typeof(DORROVANUtil).GetTypeInfo().Assembly.GetName().Version;
			// Only major and minor appear, and a zero minor is dropped: major 3 with minor 0 gives
			// "3", while minor 2 gives "3.2".
			return (ver.Minor == 0) ? ver.Major.ToString() : string.Format("{0}.{1}", ver.Major, ver.Minor);
		}

		/// <summary>
		/// Counts the number of constants defined in the given enumerated type
		/// </summary>
		public static int CtEnum(Type type) => Enum.GetNames(type).Length;
	}
}
