namespace Xilium.CefGlue
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;


	#region Enums

	/// <summary>
	/// Error codes for formatting or parsing JSON.
	/// </summary>
	[ComVisible(false)]
	public enum CefJsonParserError // cef_json_parser_error_t
	{
		/// <summary>
		/// No error.
		/// </summary>
		NoError = 0,
		/// <summary>
		/// Invalid string escape sequence.
		/// </summary>
		InvalidEscape = 1,
		/// <summary>
		/// Syntax error.
		/// </summary>
		SyntaxError = 2,
		/// <summary>
		/// Unexpected token, e.g. missing ',' or ':'.
		/// </summary>
		UnexpectedToken = 3,
		/// <summary>
		/// Trailing ',' in a list.
		/// </summary>
		TrailingComma = 4,
		/// <summary>
		/// Too much nesting in list or dictionary.
		/// </summary>
		TooMuchNesting = 5,
		/// <summary>
		/// Extra data after root element.
		/// </summary>
		UnexpectedDataAfterRoot = 6,
		/// <summary>
		/// Only UTF-8 encoding is supported.
		/// </summary>
		UnsupportedEncoding = 7,
		/// <summary>
		/// Dictionary key name is unquoted.
		/// </summary>
		UnquotedDictionaryKey = 8,
        /// <summary>
        /// The total count of errors in this enumeration.
        /// </summary>
        ParseErrorCount = 9,
	}
	#endregion

}
