using System.Collections.Generic;
using System.Text;

namespace RangeModel
{
    /// <summary>The networks of one prefix length: addresses already masked to it.</summary>
    internal class RangeEntry
    {
        private readonly uint mask;

        private readonly List<uint> networks = new List<uint>();

        internal RangeEntry(uint mask)
        {
            this.mask = mask;
        }

        internal void xDo47npaOV(uint network)
        {
            if (!networks.Contains(network))
            {
                networks.Add(network);
            }
        }

        /// <summary>Whether the address lies in one of the networks.</summary>
        internal bool SX440iORWE(uint address)
        {
            return networks.Contains(address & mask);
        }

        internal void LNH43Q78Dh()
        {
            networks.Clear();
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (uint network in networks)
            {
                text.Append(' ').Append(network >> 24).Append('.').Append((network >> 16) & 255).Append('.').Append((network >> 8) & 255).Append('.').Append(network & 255);
            }
            return text.ToString();
        }
    }
}
