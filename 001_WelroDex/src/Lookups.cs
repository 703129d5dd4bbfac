/*
 * Holds five static string-to-int dictionaries shared program-wide; none has an initializer, so
 * each is null until assigned.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

internal class Lookups
{
    internal static Dictionary<string, int> KeyIndexes;
    internal static Dictionary<string, int> KeyCounts;
    internal static Dictionary<string, int> KeyOffsets;

    internal static Dictionary<string, int> KeyHashes;

    internal static Dictionary<string, int> KeyRanks;
}
