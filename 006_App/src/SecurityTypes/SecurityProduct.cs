/*
 * Holds one security product's category, name and status and turns them into a single display
 * line. ToString joins the category text, the name and the status text, placing a looked-up string
 * from ResourceStrings.StringTable after each. The private getters map each enum value to its
 * table entry and fall back to an empty string. The fields are assembly-visible, so Status can
 * also be changed after construction.
 */
using System.Runtime.CompilerServices;

namespace SecurityTypes
{
    internal class SecurityProduct
    {
        private string type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Antivirus shares AntiVirus's value, so it takes the same case; any other value
                // gives an empty string.
                switch (Category)
                {
                    case SecurityProduct.ProductCategory.AntiVirus:
                        return ResourceStrings.StringTable.GetString(215656);
                    case SecurityProduct.ProductCategory.Firewall:
                        return ResourceStrings.StringTable.GetString(215678);
                    default:
                        return string.Empty;
                }
            }
        }

        private string StatusText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Aliases share values, so Enabled and UpToDate show the On text, Unknown shows
                // the Snoozed text and NotAvailable shows the Expired text.
                switch (Status)
                {
                    case SecurityProduct.ProductStatus.On:
                    case SecurityProduct.ProductStatus.UpToDate:
                        return ResourceStrings.StringTable.GetString(36098);
                    case SecurityProduct.ProductStatus.Off:
                        return ResourceStrings.StringTable.GetString(36878);
                    case SecurityProduct.ProductStatus.Snoozed:
                        return ResourceStrings.StringTable.GetString(1622);
                    case SecurityProduct.ProductStatus.Expired:
                        return ResourceStrings.StringTable.GetString(70818);
                    default:
                        return string.Empty;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Each of the three values is followed by its own separator string. A null Name or
            // empty text adds nothing, because string.Concat treats null elements as empty.
            return string.Concat(new string[]
            {
                type,
                ResourceStrings.StringTable.GetString(7474),
                Name,
                ResourceStrings.StringTable.GetString(70542),
                StatusText,
                ResourceStrings.StringTable.GetString(16840)
            });
        }

        internal enum ProductCategory
        {
            AntiVirus,
            Firewall,
            /// <summary>
            /// Has the same underlying value, 0, as AntiVirus, so the two cannot be told apart at
            /// run time.
            /// </summary>
            Antivirus = AntiVirus
        }

        /// <summary>The scanner names the same states Enabled, Disabled, Unknown and NotAvailable; UpToDate counts as on.</summary>
        internal enum ProductStatus
        {
            On,
            Off,
            Snoozed,
            Expired,
            UpToDate,
            Enabled = On,
            Disabled = Off,
            Unknown = Snoozed,
            NotAvailable = Expired
        }

        /// <summary>
        /// Stores the arguments unchecked, so a null name is kept as given.
        /// </summary>
        internal SecurityProduct(SecurityProduct.ProductCategory category, string name, SecurityProduct.ProductStatus status)
        {
            Category = category;
            Name = name;
            Status = status;
        }

        internal SecurityProduct.ProductCategory Category;

        internal string Name;

        internal SecurityProduct.ProductStatus Status;

        /// <summary>
        /// Reads and writes the Status field itself, so a change through either one shows up in
        /// StatusText.
        /// </summary>
        internal SecurityProduct.ProductStatus NAIDDHLgGO8
        {
            get { return Status; }
            set { Status = value; }
        }
    }
}
