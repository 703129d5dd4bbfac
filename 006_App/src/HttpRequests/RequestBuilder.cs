/*
 * Builds header lists as plain strings and hands GET and POST requests to WebRequestHelper,
 * encoding text bodies as UTF-8. Each GET goes through GetWithHeaders and each POST through
 * SendRequest, which add their own headers before any caller-supplied ones. PostForm turns a
 * dictionary into a form body; the text posts substitute a default body when given null or empty
 * text.
 */
namespace HttpRequests
{
	using ResourceStrings;
	using Results;
	using WebRequests;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Web;

	internal class RequestBuilder
	{
		internal static FetchResult Get(Uri url)
		{
			return GetWithHeaders(url, null, null);
		}

		internal static FetchResult GetWithReferrer(Uri url, Uri referrer)
		{
			return GetWithHeaders(url, null, referrer);
		}

		internal static FetchResult GetWithHeaders(Uri url, List<string> addHeaders, Uri referrer)
		{
			List<string> headers = new List<string>();

			if (referrer != null)
			{
				// The referrer header is added only when a referrer is given; GET sends none
				// otherwise.
				headers.Add(StringTable.Get(16044) + referrer.AbsoluteUri);
			}
			headers.Add(StringTable.Get(16066) + url.Host);
			headers.Add(StringTable.Get(16082));

			if (addHeaders != null && addHeaders.Count > 0)
			{
				// Caller headers are appended after the built ones and are not checked for
				// duplicates.
				headers.AddRange(addHeaders);
			}

			return WebRequestHelper.FetchPageFull(url.AbsoluteUri, false, headers.ToArray(), Encoding.UTF8);
		}

		internal static FetchResult PostForm(Uri url, Dictionary<string, string> inputs, List<string> addHeaders, Uri referrer)
		{
			string formData = string.Empty;

			if (inputs != null && inputs.Count > 0)
			{
				foreach (KeyValuePair<string, string> input in inputs)
				{
					if (!string.IsNullOrEmpty(formData))
					{
						// Only values are URL-encoded, keys go in as given. Example: {a: "x y"}
						// yields a, the separator text, then "x+y". Pairs follow dictionary
						// enumeration order.
						formData = formData + StringTable.Get(16158) + input.Key + StringTable.Get(16164) + HttpUtility.UrlEncode(input.Value);
					}
					else
					{
						formData = input.Key + StringTable.Get(16164) + HttpUtility.UrlEncode(input.Value);
					}
				}
			}

			// Null or empty inputs give an empty payload.
			byte[] payload = Encoding.UTF8.GetBytes(formData);
			return SendRequest(url, payload, addHeaders, referrer, StringTable.Get(16170));
		}

		internal static FetchResult PostText(Uri url, string body)
		{
			if (string.IsNullOrEmpty(body))
			{
				body = StringTable.Get(16308);
			}

			byte[] payload = Encoding.UTF8.GetBytes(body);
			return SendRequest(url, payload, null, null, StringTable.Get(16316));
		}

		internal static FetchResult PostTextWithReferrer(Uri url, string body, Uri referrer)
		{
			if (string.IsNullOrEmpty(body))
			{
				body = StringTable.Get(16308);
			}

			byte[] payload = Encoding.UTF8.GetBytes(body);
			return SendRequest(url, payload, null, referrer, StringTable.Get(16316));
		}

		internal static FetchResult PostTextWithHeaders(Uri url, string body, List<string> addHeaders, Uri referrer)
		{
			if (string.IsNullOrEmpty(body))
			{
				body = StringTable.Get(16308);
			}

			byte[] payload = Encoding.UTF8.GetBytes(body);
			return SendRequest(url, payload, addHeaders, referrer, StringTable.Get(16316));
		}

		internal static FetchResult SendRequest(Uri url, byte[] payload, List<string> addHeaders, Uri referrer, string contentType)
		{
			List<string> headers = new List<string>();

			if (referrer != null)
			{
				headers.Add(StringTable.Get(16044) + referrer.AbsoluteUri);
			}
			else
			{
				// With no referrer, the target URL itself is sent as the referrer.
				headers.Add(StringTable.Get(16044) + url.AbsoluteUri);
			}
			headers.Add(StringTable.Get(16240) + contentType);
			headers.Add(StringTable.Get(16066) + url.Host);
			// The length is the UTF-8 byte count, not the character count; a null payload throws
			// here.
			headers.Add(StringTable.Get(16272) + payload.Length);
			headers.Add(StringTable.Get(16082));

			if (addHeaders != null && addHeaders.Count > 0)
			{
				headers.AddRange(addHeaders);
			}

			return WebRequestHelper.PostPayloadFull(url.AbsoluteUri, payload, contentType, headers.ToArray());
		}
	}
}
