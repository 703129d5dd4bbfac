/*
 * Wraps a string-keyed dictionary of boxed values and adds typed TryGet methods that read a value
 * and convert it where a second stored form is allowed. Each TryGet method looks the key up once,
 * tests the boxed value's runtime type, and either casts, converts or writes the type's default
 * value. Their bool result comes only from the lookup. So a key that exists but holds a value of
 * another type returns true with the default value. Every other member passes straight through to
 * the inner dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace App.Properties {
    /// <summary>可按类型读取设置项的设置字典。</summary>
    public class PlistDictionary : IDictionary<String, Object> {
        /// <summary>存储设置项的字典。</summary>
        private Dictionary<String, Object> dictionary;

        public PlistDictionary() {
            // The default comparer is used, so keys are matched ordinally and case-sensitively,
            // and a null key throws.
            dictionary = new Dictionary<String, Object>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(string key, Object value) {
            // Throws on a duplicate key, unlike the indexer setter, which replaces the existing
            // value.
            dictionary.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsKey(string key) {
            return dictionary.ContainsKey(key);
        }

        public ICollection<String> Keys {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // This is the inner dictionary's live key collection, so later additions and
                // removals show through it.
                return dictionary.Keys;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(string key) {
            return dictionary.Remove(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetList(string key, out List<Object> value) {
            Object o;
            bool s;

            // The lookup result is assigned inside the condition, and && skips the type test when
            // the key is missing. s therefore keeps the lookup result even when the type test
            // fails.
            if(!((s = dictionary.TryGetValue(key, out o)) && (o is List<Object>))) {
                value = null;
            }
            else {
                value = (List<Object>) o;
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetDictionary(string key, out PlistDictionary value) {
            Object o;
            bool s;

            if(!((s = dictionary.TryGetValue(key, out o)) && (o is PlistDictionary))) {
                value = null;
            }
            else {
                value = (PlistDictionary) o;
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetBool(string key, out bool value) {
            Object o;
            bool s;

            // Unboxing needs the exact type, so only a stored bool is accepted; other values give
            // false.
            if(!((s = dictionary.TryGetValue(key, out o)) && (o is bool))) {
                value = false;
                return s;
            }

            value = (bool) o;
            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetTimeSpan(string key, out TimeSpan value) {
            Object o;
            bool s;

            // Two stored forms are accepted: a TimeSpan as it is, or an int counted in
            // milliseconds.
            if(!((s = dictionary.TryGetValue(key, out o)) &&
                 (o is TimeSpan ||
                 o is int))) {
                value = default(TimeSpan);
                return s;
            }

            if(o is TimeSpan) {
                value = (TimeSpan) o;
            }
            else {
                // For example, a stored int 1500 gives a TimeSpan of 1.5 seconds, and a negative
                // int gives a negative span.
                value = TimeSpan.FromMilliseconds((int) o);
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetDateTime(string key, out DateTime value) {
            Object o;
            bool s;

            // Two stored forms are accepted: a DateTime as it is, or a long counted in seconds
            // from a fixed epoch.
            if(!((s = dictionary.TryGetValue(key, out o)) &&
                 (o is DateTime ||
                 o is long))) {
                value = default(DateTime);
                return s;
            }

            if(o is DateTime) {
                value = (DateTime) o;
            }
            else {
                // The epoch has DateTimeKind.Unspecified, and so does the result. A stored 86400
                // gives one day after it. AddSeconds throws if the sum falls outside DateTime's
                // range.
                DateTime epoch = new DateTime(1904, 1, 1);

                value = epoch.AddSeconds((long) o);
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetLong(string key, out long value) {
            Object o;
            bool s;

            // An int is widened, so a stored int 42 gives 42L. Other numeric types, such as short
            // or double, fall through to 0.
            if(!((s = dictionary.TryGetValue(key, out o)) &&
                 (o is long ||
                 o is int))) {
                value = 0;
                return s;
            }

            if(o is int) {
                value = (int) o;
            }
            else {
                value = (long) o;
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetInt(string key, out int value) {
            Object o;
            bool s;

            // A stored long is not narrowed: it fails the int test and gives 0, even when it fits.
            if(!((s = dictionary.TryGetValue(key, out o)) && (o is int))) {
                value = 0;
            }
            else {
                value = (int) o;
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetString(string key, out String value) {
            Object o;
            bool s;

            if(!((s = dictionary.TryGetValue(key, out o)) && (o is string))) {
                value = null;
            }
            else {
                value = (String) o;
            }

            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetValue(string key, out Object value) {
            var result = dictionary.TryGetValue(key, out value);

            return result;
        }

        public ICollection<Object> Values {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return dictionary.Values;
            }
        }

        public Object this[String key] {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Throws KeyNotFoundException for a missing key. The setter adds a missing key or
                // overwrites an existing one.
                return dictionary[key];
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                dictionary[key] = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(KeyValuePair<String, Object> item) {
            ((ICollection<KeyValuePair<String, Object>>) dictionary).Add(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear() {
            ((ICollection<KeyValuePair<String, Object>>) dictionary).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(KeyValuePair<String, Object> item) {
            // Matches only when the key exists and the stored value equals the item's value under
            // the default equality comparer. For plain objects that means the same reference.
            return ((ICollection<KeyValuePair<String, Object>>) dictionary).Contains(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(KeyValuePair<String, Object>[] array, int arrayIndex) {
            ((ICollection<KeyValuePair<String, Object>>) dictionary).CopyTo(array, arrayIndex);
        }

        public int Count {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return dictionary.Count;
            }
        }

        public bool IsReadOnly {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(KeyValuePair<String, Object> item) {
            // Removes the entry only when both the key and the value match, using the same rule as
            // Contains.
            return ((ICollection<KeyValuePair<String, Object>>) dictionary).Remove(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<KeyValuePair<String, Object>> GetEnumerator() {
            return ((IEnumerable<KeyValuePair<String, Object>>) dictionary).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable) dictionary).GetEnumerator();
        }
    }
}
