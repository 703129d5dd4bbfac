/*
 * Supplies two text values, each read from Localization.StringTable by a fixed numeric key on
 * every access, one through a static method and one through a static property.
 */
using System.Runtime.CompilerServices;
namespace CastStrings {
    internal class CastConstants {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CastConstants() {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal static string DeviceLabel() {
            return Localization.StringTable.Get(64288);
        }
        internal static string RenraDex {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return Localization.StringTable.Get(64268);
            }
        }
    }
}
