/*
 * Turns fetched or supplied HTML and XML text into XmlDocument objects, and provides small helpers
 * that read trimmed text from XML and JSON nodes, cut text between markers, decode hex entities,
 * work with URLs and turn numeric timestamps into DateTime values. The HTML path crops the input
 * to a start and end marker pair from the string table, can rewrite tags through NormalizeTags,
 * and then hands the text to CreateXmlDocumentFromHtml. The XML path loads trimmed text into an
 * XmlDocument that has no resolver. The fetch-based entry points first call WebRequestHelper and
 * use the Location text of the returned FetchResult. The only shared state is two lazily built
 * MatchEvaluator delegates used by the entity decoders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

using JsonParsing;
using Results;
using WebRequests;

namespace HtmlXmlConversion
{
    static class HtmlXmlHelper
    {
        #region MatchEvaluator fields...
        /// <summary>
        /// Created on the first DecodeHexEntities call and reused on later calls, so the delegate
        /// wrapping DecodeHexEntity is built only once.
        /// </summary>
        private static MatchEvaluator hexEntityEvaluator;
        /// <summary>
        /// Same lazy pattern as hexEntityEvaluator, but set by DecodeHtmlEntities and wrapping
        /// DecodeHtmlHexEntity.
        /// </summary>
        private static MatchEvaluator htmlEntityEvaluator;
        #endregion

        #region ParseHtmlToXml(Object e) method...
        /// <summary>
        /// Entry point for full pages; it always asks for tag normalization.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ParseHtmlToXml(Object e)
        {
            return ConvertHtmlToXml(e, true);
        }
        #endregion

        #region ConvertHtmlToXml(Object e, Boolean normalizeTags) method...
        /// <summary>
        /// Crops the text to the span that starts at the first start marker and ends after the last
        /// end marker, adding an end marker if none exists. It can then normalize tags and re-wrap
        /// the text in the outer pair when the raw input had it. A non-string argument fails at the
        /// cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ConvertHtmlToXml(Object e, Boolean normalizeTags)
        {
            String value = (String)e;
            String endTag = ResourceStrings.StringTable.GetString(57908);

            // s is the first start marker and f the last end marker, both matched
            // case-insensitively. Using the last end marker keeps any nested or repeated content
            // between them.
            Int32 s = value.IndexOf(ResourceStrings.StringTable.GetString(57894), StringComparison.InvariantCultureIgnoreCase);
            Int32 f = value.LastIndexOf(endTag, StringComparison.InvariantCultureIgnoreCase);

            // Without an end marker, one is added so the crop below has an end point.
            if (f == -1)
            {
                Int32 x = value.LastIndexOf(ResourceStrings.StringTable.GetString(57926), StringComparison.InvariantCultureIgnoreCase);
                // The end marker goes just before the last fallback marker only if that marker
                // lies after the start marker. If s is -1, any fallback marker found counts. When
                // neither is found, x and s are both -1 and the marker is appended.
                if (x > s)
                {
                    value = value.Insert(x, endTag);
                }
                else
                {
                    value += endTag;
                }

                // f is searched again because the insert or append moved the text.
                f = value.LastIndexOf(endTag, StringComparison.InvariantCultureIgnoreCase);
            }

            // The crop is skipped when there is no start marker, and the full text is kept.
            // Example: s = 10, f = 80 and an end marker of length 7 give Substring(10, 77), which
            // keeps characters 10 through 86.
            if (s >= 0 && s < f)
            {
                value = value.Substring(s, f - s + endTag.Length);
            }

            if (normalizeTags)
            {
                value = NormalizeTags(value);
            }

            // The check uses the raw argument, not the cropped value, because the crop can cut
            // away the outer pair. If the raw text had that pair at both ends, it is put back
            // around the result.
            if (((String)e).StartsWith(ResourceStrings.StringTable.GetString(57944), StringComparison.InvariantCultureIgnoreCase)
                && ((String)e).EndsWith(ResourceStrings.StringTable.GetString(57960), StringComparison.InvariantCultureIgnoreCase))
            {
                value = String.Concat(ResourceStrings.StringTable.GetString(57944), value, ResourceStrings.StringTable.GetString(57960));
            }

            return WelsaRio.RenraDex.Utilities.Text.CreateXmlDocumentFromHtml(value);
        }
        #endregion

        #region ConvertHtmlFragmentToXml(Object e) method...
        /// <summary>
        /// Fragment counterpart of ParseHtmlToXml; it always normalizes tags.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ConvertHtmlFragmentToXml(Object e)
        {
            return ConvertHtmlFragmentToXmlWithFlag(e, true);
        }
        #endregion

        #region ConvertHtmlFragmentToXmlWithFlag(Object e, Boolean normalizeTags) method...
        /// <summary>
        /// Works like ConvertHtmlToXml step for step but crops to a different start and end marker
        /// pair. It shares the fallback marker and the outer re-wrapping pair.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ConvertHtmlFragmentToXmlWithFlag(Object e, Boolean normalizeTags)
        {
            String value = (String)e;
            String endTag = ResourceStrings.StringTable.GetString(57992);

            Int32 s = value.IndexOf(ResourceStrings.StringTable.GetString(57978), StringComparison.InvariantCultureIgnoreCase);
            Int32 f = value.LastIndexOf(endTag, StringComparison.InvariantCultureIgnoreCase);

            if (f == -1)
            {
                Int32 x = value.LastIndexOf(ResourceStrings.StringTable.GetString(57926), StringComparison.InvariantCultureIgnoreCase);
                if (x > s)
                {
                    value = value.Insert(x, endTag);
                }
                else
                {
                    value += endTag;
                }

                f = value.LastIndexOf(endTag, StringComparison.InvariantCultureIgnoreCase);
            }

            if (s >= 0 && s < f)
            {
                value = value.Substring(s, f - s + endTag.Length);
            }

            if (normalizeTags)
            {
                value = NormalizeTags(value);
            }

            if (((String)e).StartsWith(ResourceStrings.StringTable.GetString(57944), StringComparison.InvariantCultureIgnoreCase)
                && ((String)e).EndsWith(ResourceStrings.StringTable.GetString(57960), StringComparison.InvariantCultureIgnoreCase))
            {
                value = String.Concat(ResourceStrings.StringTable.GetString(57944), value, ResourceStrings.StringTable.GetString(57960));
            }

            return WelsaRio.RenraDex.Utilities.Text.CreateXmlDocumentFromHtml(value);
        }
        #endregion

        #region ConvertWrappedHtmlToXml(Object e) method...
        /// <summary>
        /// Fetches the page for e and parses the Location text of the result as full HTML with tags
        /// normalized.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ConvertWrappedHtmlToXml(Object e)
        {
            FetchResult result = WebRequestHelper.FetchPage(e);
            XmlDocument value = ParseHtmlToXml(result.Location);
            return value;
        }
        #endregion

        #region LoadXmlDocumentFromSource(Object e) method...
        /// <summary>
        /// Loads XML from a fetch that has caching turned off.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument LoadXmlDocumentFromSource(Object e)
        {
            return BuildXmlDocument(e, false);
        }
        #endregion

        #region BuildXmlDocument(Object e, Boolean useCache) method...
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument BuildXmlDocument(Object e, Boolean useCache)
        {
            // useCache is passed straight to FetchPageWithCache. Only the Location text of the
            // result is used.
            FetchResult result = WebRequestHelper.FetchPageWithCache(e, useCache);

            XmlDocument value = new XmlDocument();
            value.PreserveWhitespace = false;
            // With a null resolver, LoadXml does not fetch external DTDs or entities referenced by
            // the text.
            value.XmlResolver = null;
            // Trimming matters because whitespace before an XML declaration makes LoadXml reject
            // the text. Malformed XML makes LoadXml throw an XmlException, which this method does
            // not catch.
            value.LoadXml(result.Location.Trim());

            return value;
        }
        #endregion

        #region ParseXmlFromWrapper(Object e) method...
        /// <summary>
        /// Expects a FetchResult and parses its Location text as XML.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ParseXmlFromWrapper(Object e)
        {
            return ParseXmlString(((FetchResult)e).Location);
        }
        #endregion

        #region ParseXmlString(Object e) method...
        /// <summary>
        /// Same load settings as BuildXmlDocument, but for a string already in hand.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static XmlDocument ParseXmlString(Object e)
        {
            XmlDocument value = new XmlDocument();
            value.PreserveWhitespace = false;
            value.XmlResolver = null;
            value.LoadXml(((String)e).Trim());

            return value;
        }
        #endregion

        #region NormalizeTags(Object e) method...
        /// <summary>
        /// Runs two rounds of string-table replacements. It then self-closes tags only if the
        /// second round changed nothing, and ends with one last replacement. All matching here is
        /// ordinal and case-sensitive.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String NormalizeTags(Object e)
        {
            String value = (String)e;
            String tag = ResourceStrings.StringTable.GetString(58010);

            // Three variants are folded into one tag text, so the later steps only need to look
            // for that single form.
            value = value.Replace(ResourceStrings.StringTable.GetString(58038), tag)
                .Replace(ResourceStrings.StringTable.GetString(58054), tag)
                .Replace(ResourceStrings.StringTable.GetString(58070), tag);

            // A second group of three variants is folded into one replacement text. The result is
            // kept apart from value so the two can be compared.
            String replaced = value.Replace(ResourceStrings.StringTable.GetString(58086), ResourceStrings.StringTable.GetString(58102))
                .Replace(ResourceStrings.StringTable.GetString(58130), ResourceStrings.StringTable.GetString(58102))
                .Replace(ResourceStrings.StringTable.GetString(58146), ResourceStrings.StringTable.GetString(58102));

            // The self-closing pass below runs only when none of the second-round variants
            // appeared.
            Boolean unchanged = value == replaced;
            value = replaced;

            if (unchanged)
            {
                // Walks each occurrence of the tag text from left to right.
                Int32 s = value.IndexOf(tag);
                while (s >= 0)
                {
                    // Finds the closing marker after this tag occurrence, searching from the tag's
                    // own index.
                    Int32 f = value.IndexOf(ResourceStrings.StringTable.GetString(58162), s);
                    // A marker is inserted before the closer unless the character before it is
                    // already '/'. Example: a tag at 10 and a closer at 25 with a non-slash at 24
                    // get the insert at 25.
                    if (f > 0 && value[f - 1] != '/')
                    {
                        value = value.Insert(f, ResourceStrings.StringTable.GetString(58168));
                    }

                    // The next tag search starts at the closer position, so text already handled
                    // is not scanned again.
                    s = value.IndexOf(tag, f);
                }
            }

            // Final single replacement, applied whether or not the self-closing pass ran.
            value = value.Replace(ResourceStrings.StringTable.GetString(58176), ResourceStrings.StringTable.GetString(58196));

            return value;
        }
        #endregion

        #region HasNonEmptyText(Object e) method...
        /// <summary>
        /// True only for a non-null node whose InnerText has a character that is not whitespace. A
        /// node with text "  " gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasNonEmptyText(Object e)
        {
            if (e == null)
            {
                return false;
            }

            // Empty text is rejected before Trim is called on it.
            if (String.IsNullOrEmpty(((XmlNode)e).InnerText))
            {
                return false;
            }

            return !String.IsNullOrEmpty(((XmlNode)e).InnerText.Trim());
        }
        #endregion

        #region HasNonEmptyAttribute(Object e, Object name) method...
        /// <summary>
        /// True only when the node has the named attribute and its value contains a character that
        /// is not whitespace. A null node or an empty name gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasNonEmptyAttribute(Object e, Object name)
        {
            if (e == null || String.IsNullOrEmpty((String)name))
            {
                return false;
            }

            // The XmlAttributeCollection indexer returns null when the attribute is missing, and
            // the next check handles that case.
            XmlAttribute attribute = ((XmlNode)e).Attributes[(String)name];
            if (attribute == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(attribute.Value))
            {
                return false;
            }

            return !String.IsNullOrEmpty(attribute.Value.Trim());
        }
        #endregion

        #region GetTrimmedInnerText(Object e) method...
        /// <summary>
        /// Gives the trimmed inner text, or an empty string for null, empty or whitespace-only
        /// nodes, so callers never get null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String GetTrimmedInnerText(Object e)
        {
            String value = String.Empty;

            if (HasNonEmptyText(e))
            {
                value = ((XmlNode)e).InnerText.Trim();
            }

            return value;
        }
        #endregion

        #region GetTrimmedAttribute(Object e, Object name) method...
        /// <summary>
        /// Gives the trimmed attribute value, or an empty string under the same rules as
        /// HasNonEmptyAttribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String GetTrimmedAttribute(Object e, Object name)
        {
            String value = String.Empty;

            if (HasNonEmptyAttribute(e, name))
            {
                value = ((XmlNode)e).Attributes[(String)name].Value.Trim();
            }

            return value;
        }
        #endregion

        #region GetTrimmedInnerTextByXPath(Object e, Object xpath) method...
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String GetTrimmedInnerTextByXPath(Object e, Object xpath)
        {
            // SelectSingleNode returns null when nothing matches. GetTrimmedInnerText then yields
            // an empty string instead of throwing.
            XmlNode node = ((XmlNode)e).SelectSingleNode((String)xpath);
            return GetTrimmedInnerText(node);
        }
        #endregion

        #region GetTrimmedAttributeByXPath(Object e, Object name, Object xpath) method...
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String GetTrimmedAttributeByXPath(Object e, Object name, Object xpath)
        {
            // As in GetTrimmedInnerTextByXPath, a miss becomes an empty string through
            // GetTrimmedAttribute.
            XmlNode node = ((XmlNode)e).SelectSingleNode((String)xpath);
            return GetTrimmedAttribute(node, name);
        }
        #endregion

        #region HasNonEmptyRecordText(Object e, Object key) method...
        /// <summary>
        /// JSON counterpart of HasNonEmptyAttribute. It checks the StringValue of the named member
        /// and rejects a missing member or text made only of whitespace.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasNonEmptyRecordText(Object e, Object key)
        {
            if (e == null || String.IsNullOrEmpty((String)key))
            {
                return false;
            }

            JsonNode member = ((JsonNode)e).GetMember((String)key);
            if (member == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(member.StringValue))
            {
                return false;
            }

            return !String.IsNullOrEmpty(member.StringValue.Trim());
        }
        #endregion

        #region HasNumericValue(Object e, Object key) method...
        /// <summary>
        /// True when the named member exists and its NumberValue is not NaN, so NaN is treated as
        /// "no number".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasNumericValue(Object e, Object key)
        {
            if (e == null || String.IsNullOrEmpty((String)key))
            {
                return false;
            }

            JsonNode member = ((JsonNode)e).GetMember((String)key);
            if (member == null)
            {
                return false;
            }

            return !Double.IsNaN(member.NumberValue);
        }
        #endregion

        #region HasNonNullRecordValue(Object e, Object key) method...
        /// <summary>
        /// Stricter than HasNonNullRecord, because the member must exist and its Value must also be
        /// non-null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasNonNullRecordValue(Object e, Object key)
        {
            if (e == null || String.IsNullOrEmpty((String)key))
            {
                return false;
            }

            JsonNode member = ((JsonNode)e).GetMember((String)key);
            if (member == null)
            {
                return false;
            }

            return member.Value != null;
        }
        #endregion

        #region HasNonNullRecord(Object e, Object key) method...
        /// <summary>
        /// Only checks that GetMember finds the key; the member's value is not inspected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasNonNullRecord(Object e, Object key)
        {
            if (e == null || String.IsNullOrEmpty((String)key))
            {
                return false;
            }

            return ((JsonNode)e).GetMember((String)key) != null;
        }
        #endregion

        #region HasKeyInTable(Object e, Object key) method...
        /// <summary>
        /// Looks the key up in the Hashtable that CopyMembers returns instead of calling GetMember,
        /// and treats a null table as a miss.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean HasKeyInTable(Object e, Object key)
        {
            if (e == null || String.IsNullOrEmpty((String)key))
            {
                return false;
            }

            Hashtable table = ((JsonNode)e).CopyMembers();
            if (table == null)
            {
                return false;
            }

            return table.ContainsKey(key);
        }
        #endregion

        #region ExtractBetween(Object e, Object start, Object end) method...
        /// <summary>
        /// Case-insensitive form of ExtractBetweenWithComparison using the invariant culture.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String ExtractBetween(Object e, Object start, Object end)
        {
            return ExtractBetweenWithComparison(e, start, end, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        #region ExtractBetweenWithComparison(Object e, Object start, Object end, StringComparison comparison) method...
        /// <summary>
        /// Returns the text between the first start marker and the first end marker that follows
        /// it. If any argument is empty or either marker is missing, it returns an empty string,
        /// never null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String ExtractBetweenWithComparison(Object e, Object start, Object end, StringComparison comparison)
        {
            String value = String.Empty;

            if (String.IsNullOrEmpty((String)e) || String.IsNullOrEmpty((String)start) || String.IsNullOrEmpty((String)end))
            {
                return value;
            }

            Int32 s = ((String)e).IndexOf((String)start, comparison);
            if (s < 0)
            {
                return value;
            }

            // The search for the end marker starts after the whole start marker, so a marker that
            // serves as both start and end is not matched by itself. Example: "a[b]c" with "[" and
            // "]" gives s = 2, f = 3 and the result "b".
            s += ((String)start).Length;

            Int32 f = ((String)e).IndexOf((String)end, s, comparison);
            if (f < 0)
            {
                return value;
            }

            value = ((String)e).Substring(s, f - s);

            return value;
        }
        #endregion

        #region DecodeHexEntities(Object e) method...
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String DecodeHexEntities(Object e)
        {
            String value = (String)e;

            // The pattern comes from the string table and is compiled again on each call; only the
            // evaluator is cached.
            Regex regex1 = new Regex(ResourceStrings.StringTable.GetString(58294));

            if (hexEntityEvaluator == null)
            {
                hexEntityEvaluator = new MatchEvaluator(DecodeHexEntity);
            }

            // Each regex match is replaced with the single character that DecodeHexEntity parses
            // from it.
            value = regex1.Replace(value, hexEntityEvaluator);

            return value;
        }
        #endregion

        #region DecodeHtmlEntities(Object e) method...
        /// <summary>
        /// Swaps one string for a placeholder, decodes hex matches, and then swaps the placeholder
        /// for a third string. The first string is therefore hidden while the regex runs and cannot
        /// take part in any match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String DecodeHtmlEntities(Object e)
        {
            String value = ((String)e).Replace(ResourceStrings.StringTable.GetString(27044), ResourceStrings.StringTable.GetString(58392));

            Regex regex1 = new Regex(ResourceStrings.StringTable.GetString(58294));

            if (htmlEntityEvaluator == null)
            {
                htmlEntityEvaluator = new MatchEvaluator(DecodeHtmlHexEntity);
            }

            value = regex1.Replace(value, htmlEntityEvaluator);

            // Runs after decoding so that characters produced by the regex are not affected by
            // this swap.
            value = value.Replace(ResourceStrings.StringTable.GetString(58392), ResourceStrings.StringTable.GetString(20064));

            return value;
        }
        #endregion

        #region ParseUrlQuery methods...
        /// <summary>
        /// Parses the query of e without unescaping it first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NameValueCollection ParseUrlQuery(Object e)
        {
            return ParseUrlQueryCore(e, false);
        }
        #endregion

        #region ParseUrlQueryCore method...
        /// <summary>
        /// Resolves e against a fixed base from the string table and returns its query parameters.
        /// An empty collection comes back when there is no query or when any step throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NameValueCollection ParseUrlQueryCore(Object e, Boolean unescape)
        {
            NameValueCollection value = new NameValueCollection();

            try
            {
                String uri = ResolveUrl(ResourceStrings.StringTable.GetString(58398), e);

                if (unescape == true)
                {
                    // With unescape set, percent escapes are decoded before parsing, so an escaped
                    // '?' (%3F) becomes a real query separator.
                    uri = Uri.UnescapeDataString(uri);
                }

                // A relative Uri throws when Query is read, and the catch below turns that into an
                // empty collection.
                Uri absoluteInstanceUri = new Uri(uri, UriKind.RelativeOrAbsolute);

                if (!(String.IsNullOrEmpty(absoluteInstanceUri.Query)))
                {
                    value = HttpUtility.ParseQueryString(absoluteInstanceUri.Query);
                }
            }
            catch
            {
                // Every failure in resolving, parsing or reading the query gives a fresh, empty
                // collection.
                value = new NameValueCollection();
            }
            return value;
        }
        #endregion

        #region GetUrlSegments method.
        /// <summary>
        /// Resolves e against the same fixed base as ParseUrlQueryCore and returns the path
        /// segments with their slashes removed. Any failure gives an empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<String> GetUrlSegments(Object e)
        {
            List<String> value = new List<String>();

            try
            {
                String href = ResolveUrl(ResourceStrings.StringTable.GetString(58398), e);
                Uri absoluteInstanceUri = new Uri(href, UriKind.RelativeOrAbsolute);
                value.AddRange(absoluteInstanceUri.Segments);
            }
            catch
            {
                value = new List<String>();
            }

            // Trim the Leading and Trailing Slashes off...
            for (Int32 i = 0; i < value.Count; i++)
            {
                // Uri.Segments keeps the slashes. For example, a path of /a/b gives "/", "a/" and
                // "b", which become "", "a" and "b", so the first entry is usually empty.
                value[i] = value[i].Trim('/');
            }

            return value;
        }
        #endregion

        #region SetUrlQueryParameter methods...
        /// <summary>
        /// Sets one query parameter on an absolute URL and rebuilds the URL from scheme, authority,
        /// path and the updated query. Empty inputs or any parse failure return the original
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String SetUrlQueryParameter(Object urlContext, Object parameterKey, Object parameterValue)
        {
            String context = (String)urlContext;

            if (String.IsNullOrEmpty((String)urlContext) || String.IsNullOrEmpty((String)parameterKey) || String.IsNullOrEmpty((String)parameterValue))
            {
                return context;
            }

            try
            {
                Uri instanceUri = new Uri((String)urlContext, UriKind.RelativeOrAbsolute);
                NameValueCollection queryCollection = HttpUtility.ParseQueryString(instanceUri.Query);
                // The indexer replaces every existing value for the key, and adds the key when it
                // is absent.
                queryCollection[(String)parameterKey] = (String)parameterValue;
                // The collection from ParseQueryString formats through ToString as URL-encoded
                // key=value pairs joined by '&'.
                context = String.Format(ResourceStrings.StringTable.GetString(58444), instanceUri.Scheme, Uri.SchemeDelimiter, instanceUri.Authority, instanceUri.AbsolutePath, queryCollection);
            }
            catch
            {
                // Reading parts of a relative Uri throws, so a relative input comes back
                // unchanged.
                context = (String)urlContext;
            }

            return context;
        }
        #endregion

        #region ResolveUrl definition.
        /// <summary>
        /// Makes url absolute against baseUri. Either one being empty gives an empty string. Input
        /// that already starts with the absolute prefix is kept, and a url that repeats the base's
        /// host part gets only the prefix added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String ResolveUrl(Object baseUri, Object url)
        {
            String value = String.Empty;

            if (String.IsNullOrEmpty((String)url) || String.IsNullOrEmpty((String)baseUri))
            {
                return value.Trim();
            }

            value = ((String)url).Trim();

            // A url whose index 1 holds the start of this string-table marker is returned trimmed,
            // with no resolving.
            if (value.IndexOf(ResourceStrings.StringTable.GetString(58548)) == 1)
            {
                return value.Trim();
            }

            // The base test ignores case, but the url test uses the default culture-sensitive,
            // case-sensitive StartsWith.
            if (((String)baseUri).StartsWith(ResourceStrings.StringTable.GetString(58556), StringComparison.InvariantCultureIgnoreCase)
                && !value.StartsWith(ResourceStrings.StringTable.GetString(58556)))
            {
                // Leading slashes and colons are removed so the url can be compared with the base
                // after the base's prefix is stripped in the same way.
                String currentPath = value.TrimStart('/', ':');
                String currentBase = (String)baseUri;

                String prefix = ResourceStrings.StringTable.GetString(58556);
                // Picks the second prefix when the base starts with it, so the matching length is
                // removed from the base below.
                if (currentBase.StartsWith(ResourceStrings.StringTable.GetString(58568), StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = ResourceStrings.StringTable.GetString(58568);
                }

                currentBase = currentBase.Remove(0, prefix.Length).TrimStart('/', ':');

                // When the url already begins with the base's remainder (ignoring case), it is
                // treated as host-qualified and only gets the prefix added.
                if (currentPath.StartsWith(currentBase, StringComparison.InvariantCultureIgnoreCase))
                {
                    value = String.Format(ResourceStrings.StringTable.GetString(58582), prefix, currentPath);
                }
            }

            // Anything still lacking the absolute prefix is joined to the base. Trimming one
            // side's trailing '/' and the other's leading '/' leaves a single join point, so "b/"
            // and "/c" are joined as b and c.
            if (!value.StartsWith(ResourceStrings.StringTable.GetString(58556)))
            {
                value = String.Format(ResourceStrings.StringTable.GetString(58604), ((String)baseUri).Trim().TrimEnd('/'), value.Trim().TrimStart('/'));
            }

            return value.Trim();
        }
        #endregion

        #region Noop(Object e) method...
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Noop(Object e)
        {
        }
        #endregion

        #region ConvertTimestampToLocal methods...

        /// <summary>
        /// Converts a numeric timestamp that counts from the epoch given by GetEpoch and returns
        /// local time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime ConvertTimestampToLocal(double e)
        {
            return ConvertTimestampToLocalCore(e, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime ConvertTimestampToLocalCore(double e, Boolean milliseconds)
        {
            DateTime value = AppEnvironment.AccountFlags.GetEpoch();

            // Values above Int32.MaxValue (2,147,483,647) are read as milliseconds and smaller
            // ones as seconds. For example, 1,700,000,000 adds seconds and 1,700,000,000,000 adds
            // milliseconds.
            if (e > Int32.MaxValue)
            {
                value = value.AddMilliseconds(e);
            }
            else
            {
                value = value.AddSeconds(e);
            }

            // What ToLocalTime returns depends on the Kind of the DateTime that GetEpoch returns.
            return value.ToLocalTime();
        }
        #endregion

        #region ParseTimestamp methods...
        /// <summary>
        /// Parses a timestamp string using the default flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime ParseTimestamp(Object e)
        {
            return ParseTimestampCore(e, false);
        }
        #endregion

        #region ParseTimestampCore methods...
        /// <summary>
        /// Returns the raw GetEpoch value for empty or non-numeric text, without converting it to
        /// local time. Parsed numbers go through ConvertTimestampToLocal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime ParseTimestampCore(Object e, Boolean milliseconds)
        {
            DateTime dt = AppEnvironment.AccountFlags.GetEpoch();
            Double double_e = 0.0;

            if (String.IsNullOrEmpty((String)e))
            {
                return dt;
            }

            // Double.TryParse uses the current culture, so the decimal separator it accepts
            // follows the thread's culture settings.
            if (!Double.TryParse((String)e, out double_e))
            {
                return dt;
            }

            dt = ConvertTimestampToLocal(double_e);

            return dt;
        }
        #endregion

        #region DecodeHexEntity definition.
        /// <summary>
        /// Skips the first two characters of the match and parses the rest as hexadecimal, then
        /// returns that code as one character. A match ending in 41 gives 0x41 = 65, which is 'A'.
        /// Text the regex lets through that is not valid hex makes Int32.Parse throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String DecodeHexEntity(Match m)
        {
            return ((Char)Int32.Parse(m.Value.Substring(2), NumberStyles.HexNumber)).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region DecodeHtmlHexEntity definition.
        /// <summary>
        /// Same parsing as DecodeHexEntity. Its own delegate is cached in htmlEntityEvaluator for
        /// DecodeHtmlEntities.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String DecodeHtmlHexEntity(Match m)
        {
            return ((Char)Int32.Parse(m.Value.Substring(2), NumberStyles.HexNumber)).ToString(CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
