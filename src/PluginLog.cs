/*
 * Supplies fixed values that the plugin shares: a release number, several name strings, a folder
 * name, a file extension and a reference date. Every string property except Extension decodes a
 * literal byte table with UTF-8 on each read. Each access therefore allocates a new array and a
 * new string, so results should be compared by value.
 */
using System;
using System.Text;

namespace MelveVo.Plugin.Misc.CMSManager
{
	public static class PluginLog
	{
		#region const		
		
		/// <summary>
		/// A const is copied into every referencing assembly when that assembly is compiled, so a
		/// change here takes effect there only after those assemblies are rebuilt.
		/// </summary>
		public const int ReleaseVersion = 109;
		#endregion const
		#region Log		

		public static string SystemName
		{
			// The tables behind SystemName through SystemName2All begin with the same run of bytes
			// and differ only in their final bytes.
			get { return Encoding.UTF8.GetString(new byte[] { 39, 00, 48, 00, 27, 00, 12, 00, 48, 00, 39, 00, 52, 00, 27, 00, 48, 00, 01, 00, 46, 00, 29, 00, 44, 00, 36, 00, 34, 00, 34, 00, 33, 00, 36, 00, 37, 00, 27, 00, 48, 00, 14, 00, 21, 00, 07, 00, 33, 00, 00, 00, 46, 00, 34, 00, 42, 00, 36, 00, 37, 00, 04, 00, 29, 00, 37, 00, 35, 00 }); }
		}

		public static string SystemName2
		{
			get { return Encoding.UTF8.GetString(new byte[] { 39, 00, 48, 00, 27, 00, 12, 00, 48, 00, 39, 00, 52, 00, 27, 00, 48, 00, 01, 00, 46, 00, 29, 00, 44, 00, 36, 00, 34, 00, 34, 00, 33, 00, 36, 00, 37, 00, 27, 00, 48, 00, 14, 00, 21, 00, 07, 00, 33, 00, 00, 00, 46, 00, 34, 00, 42, 00, 36, 00, 37, 00, 11, 00, 29, 00, 49, 00, 30, 00, 38, 00, 36, 00, 39, 00 }); }
		}

		public static string SystemName3
		{
			get { return Encoding.UTF8.GetString(new byte[] { 39, 00, 48, 00, 27, 00, 12, 00, 48, 00, 39, 00, 52, 00, 27, 00, 48, 00, 01, 00, 46, 00, 29, 00, 44, 00, 36, 00, 34, 00, 34, 00, 33, 00, 36, 00, 37, 00, 27, 00, 48, 00, 14, 00, 21, 00, 07, 00, 33, 00, 00, 00, 46, 00, 34, 00, 42, 00, 36, 00, 37, 00, 08, 00, 29, 00, 39, 00, 42, 00 }); }
		}

		public static string SystemName2All
		{
			get { return Encoding.UTF8.GetString(new byte[] { 39, 00, 48, 00, 27, 00, 12, 00, 48, 00, 39, 00, 52, 00, 27, 00, 48, 00, 01, 00, 46, 00, 29, 00, 44, 00, 36, 00, 34, 00, 34, 00, 33, 00, 36, 00, 37, 00, 27, 00, 48, 00, 14, 00, 21, 00, 07, 00, 33, 00, 00, 00, 46, 00, 34, 00, 42, 00, 36, 00, 37, 00, 27, 00, 29, 00, 36, 00, 46, 00, 35, 00, 27, 00, 26, 00, 31, 00, 32, 00, 29, 00, 46, 00, 29, 00, 32, 00, 39, 00 }); }
		}

		public static string Folder
		{
			get { return Encoding.UTF8.GetString(new byte[] { 33, 00, 47, 00, 37, 00, 26, 00, 28, 00, 49, 00, 36, 00, 37, 00, 00, 00 }); }
		}

		public static string Extension => ".html";
		#endregion Log
		
		public static DateTime NopCommerceReleaseDate
		{
			// A new value is created on every read, with Kind Unspecified and a time of midnight.
			get { return new DateTime(2025, 10, 20); }
		}
	}
}
