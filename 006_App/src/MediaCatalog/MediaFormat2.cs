/*
 * Holds a fixed table of media formats, built once by the static constructor, where each entry
 * pairs a name and a lookup key read from the string table with a content flag value. The first
 * entry is kept separately and exposed through MyMedia, and Find searches the whole table by key.
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MediaCatalog
{
	[Obfuscation(Exclude = false, Feature = "stringencryption")]
	internal partial class MediaFormat2
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static MediaFormat2()
		{
			// This instance is created first and then placed at the head of allFormats, so MyMedia
			// and a Find on its key return the same object.
			MediaFormat2.myMedia = new MediaFormat2(ResourceStrings.StringTable.GetString(1696), ResourceStrings.StringTable.GetString(1714), (ContentTypes.ContentFlag)1u);
			MediaFormat2.allFormats = new MediaFormat2[]
			{
				MediaFormat2.myMedia,
				new MediaFormat2(ResourceStrings.StringTable.GetString(1722), ResourceStrings.StringTable.GetString(1768), (ContentTypes.ContentFlag)2147483683u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(1776), ResourceStrings.StringTable.GetString(1836), (ContentTypes.ContentFlag)1073741859u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(1844), ResourceStrings.StringTable.GetString(1872), (ContentTypes.ContentFlag)7u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(1880), ResourceStrings.StringTable.GetString(1912), (ContentTypes.ContentFlag)47u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(1920), ResourceStrings.StringTable.GetString(1942), (ContentTypes.ContentFlag)63u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(1954), ResourceStrings.StringTable.GetString(1976), (ContentTypes.ContentFlag)64u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(1984), ResourceStrings.StringTable.GetString(2012), (ContentTypes.ContentFlag)192u),
				new MediaFormat2(ResourceStrings.StringTable.GetString(2024), ResourceStrings.StringTable.GetString(2046), (ContentTypes.ContentFlag)256u)
			};
		}

		internal MediaFormat2(string name, string key, ContentTypes.ContentFlag kind)
		{
			Name = name;
			Key = key;
			Kind = kind;
		}

		internal static MediaFormat2 MyMedia
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MediaFormat2.myMedia;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static MediaFormat2 Find(object key)
		{
			// Scans in array order, so if two entries share a key the earlier one is returned.
			foreach (MediaFormat2 format in MediaFormat2.allFormats)
			{
				// A non-string key throws InvalidCastException. A null key matches only an entry
				// whose Key is null, and string equality compares by value.
				if (format.Key == (string)key)
				{
					return format;
				}
			}
			// Unknown keys yield null, which callers must handle.
			return null;
		}

		private static MediaFormat2[] allFormats;

		private static MediaFormat2 myMedia;

		internal string Name;

		internal string Key;

		internal ContentTypes.ContentFlag Kind;
	}
}
