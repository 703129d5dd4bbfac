/*
 * Holds IPv4 addresses and ranges as 32-bit values grouped by prefix length, and answers whether
 * an address falls in any stored group. Text addresses are parsed to uint, and arbitrary ranges
 * are split into aligned power-of-two blocks, each filed in the entry for its prefix. A sorted
 * list of touched entry indexes drives lookup, reset and printing, so untouched prefixes are
 * skipped.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace AddressRanges
{
    class AddressRangeTable
    {
        /// <summary>
        /// Built on the first call to GetDefaultTable and returned by every later call.
        /// </summary>
        static AddressRangeTable defaultTable;
        readonly ArrayList entries;
        /// <summary>
        /// Maps each mask to its prefix length; masks grow with prefix, so key order matches prefix
        /// order.
        /// </summary>
        readonly SortedList prefixByMask;
        /// <summary>
        /// Indexes (prefix minus one) of entries that received data, kept ascending and without
        /// duplicates.
        /// </summary>
        readonly ArrayList usedEntries;

        /// <summary>One entry for each prefix length 1..32, and each prefix's mask.</summary>
        public AddressRangeTable()
        {
            entries = new ArrayList();
            prefixByMask = new SortedList();
            usedEntries = new ArrayList();
            for (int prefix = 1; prefix <= 32; prefix++)
            {
                // For prefix 1 this gives 0x80000000; for prefix 32 the shift is zero, giving
                // 0xFFFFFFFF.
                uint mask = 0xFFFFFFFF << (32 - prefix);
                entries.Add(new RangeModel.RangeEntry(mask));
                prefixByMask[mask] = prefix;
            }
        }

        public static AddressRangeTable GetDefaultTable()
        {
            AddressRangeTable table;

            if (defaultTable == null)
            {
                table = new AddressRangeTable();
                table.InsertAddress(ResourceStrings.StringTable.Get(25298));
                table.InsertAddress(ResourceStrings.StringTable.Get(16754));

                table.AddRange(ResourceStrings.StringTable.Get(25316), ResourceStrings.StringTable.Get(25336));
                table.AddRange(ResourceStrings.StringTable.Get(25368), ResourceStrings.StringTable.Get(25394));
                table.AddRange(ResourceStrings.StringTable.Get(25428), ResourceStrings.StringTable.Get(25452));
                table.AddRange(ResourceStrings.StringTable.Get(25484), ResourceStrings.StringTable.Get(25510));

                defaultTable = table;
            }

            return defaultTable;
        }

        /// <summary>
        /// Packs dotted octets big-endian into one uint; any input without exactly four parts
        /// yields 0, and a non-numeric part makes Convert.ToInt32 throw.
        /// </summary>
        static uint ParseAddress(object address)
        {
            uint result = 0;
            string[] parts = ((string)address).Split('.');

            if (parts.Length == 4)
            {
                result = (uint)(Convert.ToInt32(parts[0], CultureInfo.InvariantCulture) << 24);
                result += (uint)(Convert.ToInt32(parts[1], CultureInfo.InvariantCulture) << 16);
                result += (uint)(Convert.ToInt32(parts[2], CultureInfo.InvariantCulture) << 8);
                result += (uint)Convert.ToInt32(parts[3], CultureInfo.InvariantCulture);
                return result;
            }
            return result;
        }

        public void InsertAddress(string address)
        {
            InsertBits(ParseAddress(address));
        }

        /// <summary>
        /// Entry 31 is the /32 entry, so a single address is stored as a full-length prefix.
        /// </summary>
        public void InsertBits(uint address)
        {
            ((RangeModel.RangeEntry)entries[31]).xDo47npaOV(address);
            if (usedEntries.Contains(31) == true)
            {
                return;
            }
            else
            {
                usedEntries.Add(31);
            }
            usedEntries.Sort();
        }

        public void AddNetwork(string address, string mask)
        {
            AddMaskedAddress(ParseAddress(address), ParseAddress(mask));
        }

        /// <summary>
        /// A mask that is not one of the 32 contiguous prefix masks finds no entry and is silently
        /// ignored; host bits are cleared before storing.
        /// </summary>
        public void AddMaskedAddress(uint address, uint mask)
        {
            object prefix;

            prefix = prefixByMask[mask];
            if (prefix != null)
            {
                ((RangeModel.RangeEntry)entries[(int)prefix - 1]).xDo47npaOV(address & mask);
                if (usedEntries.Contains((int)prefix - 1) == false)
                {
                    usedEntries.Add((int)prefix - 1);
                    usedEntries.Sort();
                }
            }
        }

        /// <summary>
        /// A prefix outside 1..32 makes IndexOfValue return -1, and GetKey then throws.
        /// </summary>
        public void AssignRangeByIndex(string address, int prefix)
        {
            AddMaskedAddress(ParseAddress(address), (uint)prefixByMask.GetKey(prefixByMask.IndexOfValue(prefix)));
        }

        public void AddRange(string first, string last)
        {
            SplitRange(ParseAddress(first), ParseAddress(last));
        }

        /// <summary>
        /// Covers start..end with aligned blocks, recursing on the unaligned head and the leftover
        /// tail. Example: 5..20 picks an 8-block (/29), aligns to 8, recurses on 5..7 (giving 5 as
        /// /32 and 6 as /31), adds 8 as /29, then recurses on 16..20.
        /// </summary>
        public void SplitRange(uint start, uint end)
        {
            uint swap;
            uint span;
            int prefix;
            uint blockSize;
            uint mask;
            uint blockStart;

            if (start > end)
            {
                swap = start;
                start = end;
                end = swap;
            }

            if (start == end)
            {
                InsertBits(start);
                return;
            }

            span = end - start;

            prefix = 1;
            blockSize = 0x80000000;
            // Small spans start at /24 so the loop below needs fewer halvings.
            if (span < 256)
            {
                prefix = 24;
                blockSize = 256;
            }

            // Halves until the block fits inside the span, so the block is the largest power of
            // two not above end minus start.
            while (blockSize > span)
            {
                blockSize >>= 1;
                prefix++;
            }

            mask = (uint)prefixByMask.GetKey(prefixByMask.IndexOfValue(prefix));
            blockStart = start & mask;
            // Rounds start up to the next block boundary when it is not already aligned.
            if (blockStart < start)
            {
                blockStart += blockSize;
            }

            if (blockStart > start)
            {
                SplitRange(start, blockStart - 1);
                start = blockStart;
            }

            if (start == end)
            {
                InsertBits(start);
                return;
            }

            // Adds the aligned block only if it ends within the range; otherwise the remainder is
            // split again.
            if (blockStart + (blockSize - 1) <= end)
            {
                AddMaskedAddress(blockStart, mask);
                if (blockStart + (blockSize - 1) == end)
                {
                    return;
                }
                start = blockStart + blockSize;
            }

            if (start == end)
            {
                InsertBits(end);
                return;
            }

            if (start < end)
            {
                SplitRange(start, end);
            }
        }

        public bool ContainsAddress(string address)
        {
            return MatchesAnyEntry(ParseAddress(address));
        }

        /// <summary>
        /// Tests used entries in ascending prefix order and stops at the first one whose SX440iORWE
        /// reports a match.
        /// </summary>
        public bool MatchesAnyEntry(uint address)
        {
            bool found = false;

            for (int i = 0; i < usedEntries.Count; i++)
            {
                found = ((RangeModel.RangeEntry)entries[(int)usedEntries[i]]).SX440iORWE(address);
                if (found == true) break;
            }

            return found;
        }

        /// <summary>
        /// Calls LNH43Q78Dh on each used entry; the 32 entries stay allocated for reuse.
        /// </summary>
        public void ResetEntries()
        {
            foreach (int i in usedEntries)
            {
                ((RangeModel.RangeEntry)entries[i]).LNH43Q78Dh();
            }

            usedEntries.Clear();
        }

        /// <summary>
        /// Each used entry is written as its prefix length in brackets followed by the entry's own
        /// text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            foreach (int i in usedEntries)
            {
                builder.Append("[").Append(i + 1).Append("]");
                builder.Append(((RangeModel.RangeEntry)entries[i]).ToString());
            }

            return builder.ToString();
        }
    }
}
