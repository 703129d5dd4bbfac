/*
 * Lists three player error kinds as shared instances with integer codes 0 to 2, and maps a wire
 * code or a table name back to the matching instance. SimplePlayerException reads its error field
 * through findByValue, so any code outside 0 to 2 becomes null there.
 */
using System;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer
{
    public class SimplePlayerError : WelroDex.castlib.AmazonFireTV.Transport.TEnum {
        public static SimplePlayerError ILLEGAL_ARGUMENT = new SimplePlayerError(0);
        public static SimplePlayerError ILLEGAL_STATE = new SimplePlayerError(1);
        public static SimplePlayerError UNKNOWN = new SimplePlayerError(2);
        private int value;

        public int GetValue() {
            return value;
        }

        private SimplePlayerError(int value) {
            this.value = value;
        }

        /// <summary>
        /// For example, 1 gives ILLEGAL_STATE; negative or larger codes return null instead of
        /// throwing.
        /// </summary>
        public static SimplePlayerError findByValue(int value) {
            switch (value) {
            case 0:
                return ILLEGAL_ARGUMENT;
            case 1:
                return ILLEGAL_STATE;
            case 2:
                return UNKNOWN;
            default:
                return null;
            }
        }

        /// <summary>
        /// Tests three table entries in order with case-sensitive string Equals; a null or
        /// unmatched name returns null.
        /// </summary>
        public static SimplePlayerError findByName(string name) {
            if (Localization.StringTable.Get(52524).Equals(name)) {
                return ILLEGAL_ARGUMENT;
            }
            if (Localization.StringTable.Get(52560).Equals(name)) {
                return ILLEGAL_STATE;
            }
            if (Localization.StringTable.Get(9662).Equals(name)) {
                return UNKNOWN;
            }
            return null;
        }
    }
}
