/*
 * Defines six player condition values, each a shared static instance holding an integer code from
 * 0 to 5, built on the TEnum base in the style of a typed enum. findByValue maps a wire integer
 * back to its shared instance, and findByName maps a name from the string table to one. Both
 * return null when nothing matches, so callers must check the result before use.
 */
using System;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer
{
    [Serializable]
    public class SimplePlayerCondition : WelroDex.castlib.AmazonFireTV.Transport.TEnum {
        public static SimplePlayerCondition GOOD = new SimplePlayerCondition(0);
        public static SimplePlayerCondition WARN_BANDWIDTH = new SimplePlayerCondition(1);
        public static SimplePlayerCondition WARN_CONTENT = new SimplePlayerCondition(2);
        public static SimplePlayerCondition ERROR_CONTENT = new SimplePlayerCondition(3);
        public static SimplePlayerCondition ERROR_CHANNEL = new SimplePlayerCondition(4);
        public static SimplePlayerCondition ERROR_UNKNOWN = new SimplePlayerCondition(5);
        /// <summary>
        /// Integer code used on the wire; fixed at construction and read back through GetValue.
        /// </summary>
        private int value;

        public int GetValue() {
            return value;
        }

        /// <summary>
        /// Private, so the six static fields are the only instances this class creates, and code
        /// elsewhere can compare conditions by reference.
        /// </summary>
        private SimplePlayerCondition(int value) {
            this.value = value;
        }

        /// <summary>
        /// For example, 3 gives ERROR_CONTENT, while -1 or 6 gives null rather than throwing.
        /// </summary>
        public static SimplePlayerCondition findByValue(int value) {
            switch (value) {
            case 0:
                return GOOD;
            case 1:
                return WARN_BANDWIDTH;
            case 2:
                return WARN_CONTENT;
            case 3:
                return ERROR_CONTENT;
            case 4:
                return ERROR_CHANNEL;
            case 5:
                return ERROR_UNKNOWN;
            default:
                return null;
            }
        }

        /// <summary>
        /// Tests the six table entries in order with case-sensitive string Equals; a null or
        /// unmatched name matches none and returns null.
        /// </summary>
        public static SimplePlayerCondition findByName(string name) {
            if (Localization.StringTable.Get(52362).Equals(name)) {
                return GOOD;
            }
            if (Localization.StringTable.Get(52374).Equals(name)) {
                return WARN_BANDWIDTH;
            }
            if (Localization.StringTable.Get(52406).Equals(name)) {
                return WARN_CONTENT;
            }
            if (Localization.StringTable.Get(52434).Equals(name)) {
                return ERROR_CONTENT;
            }
            if (Localization.StringTable.Get(52464).Equals(name)) {
                return ERROR_CHANNEL;
            }
            if (Localization.StringTable.Get(52494).Equals(name)) {
                return ERROR_UNKNOWN;
            }
            return null;
        }
    }
}
