/*
 * Turns a query-style string into a Hashtable by running a case-insensitive regex over it. For
 * each match it stores one substitution result as the key and another as the value. A later match
 * with the same key overwrites the earlier one.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ResourceStrings;

namespace Query
{
	internal class QueryStringParser
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Hashtable ParseQueryString(object query)
		{
			Hashtable hashtable = new Hashtable();
			// Appends a table string before matching. A null input becomes just that string,
			// because concatenation treats null as empty.
			query = (string)query + StringTable.Get(16158);
			Regex regex = new Regex(StringTable.Get(238428), RegexOptions.IgnoreCase | RegexOptions.Compiled);
			IEnumerator enumerator = regex.Matches((string)query).GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current != null)
				{
					hashtable[((Match)enumerator.Current).Result(StringTable.Get(238496))] = ((Match)enumerator.Current).Result(StringTable.Get(238514));
				}
			}
			return hashtable;
		}
	}
}
