/*
 * Holds one catalog video's metadata and turns it into display labels, sort keys, cache keys and
 * query parameters. Property setters clean incoming text by unescaping, decoding and trimming it,
 * so the label, index-letter and comparison helpers can read titles without more checks. Keys are
 * built by joining a prefix to a value through XmlHelper, and the effective key uses its own
 * prefix, falling back to the ordinary one when that is empty. Static comparers take untyped
 * objects, put nulls first, and can be chained to sort by series and then newest first. Static
 * text helpers normalize titles and fix capitalization, and the static constructor runs the
 * bootstrapper before reading the default label.
 */
using System;

using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;

namespace Media.Catalog
{
  partial class VideoItem : ContentBase
  {
    /// <summary>
    /// Set once, from the string table, by the static constructor.
    /// </summary>
    public static string DefaultLabel;
    string title;
    string cacheKey;
    string effectiveKey;
    string description;
    System.TimeSpan playbackPosition;
    DateTime createdAt;
    string normalizedId;
    string videoId;
    string keyPrefix;
    string effectiveKeyPrefix;
    string seriesTitle;
    /// <summary>
    /// The raw value may be negative: the SeriesSeason getter clamps it to zero, but GetSortOrder
    /// and BuildEpisodeLabel's check read this field directly.
    /// </summary>
    int seriesSeason;
    int seriesEpisode;
    /// <summary>
    /// Caller-supplied collection that BuildQueryParameters fills in place. Null makes it start
    /// from an empty collection.
    /// </summary>
    NameValueCollection extraParameters;
    bool isProtected;
    /// <summary>
    /// Zero means not yet computed, so GetSortOrder derives a value and caches it here.
    /// </summary>
    int sortOrder;
    System.TimeSpan advertisementsDuration;
    bool hasAdvertisements;
    bool isLive;
    uint version;

    public virtual string Title
    {
      get
      {
        return this.title;
      }
      set
      {
        title = value;
        // Turns regex-style escapes such as \n into real characters. If Unescape throws, on a
        // malformed escape or on null, the raw value is kept, and a null then becomes empty.
        try
        {
          title = System.Text.RegularExpressions.Regex.Unescape( title );
        }
        catch
        {
          title = value;
        }
        if ( title == null )
          title = string.Empty;
        title = title.Trim();
      }
    }

    public virtual string BuildEpisodeLabel()
    {
      string label;
      label = Title;
      // Reads the raw fields but formats the clamped properties, so the episode form is used only
      // when the season or episode is positive and a title exists.
      if ( HasTitle() && ( seriesSeason > 0 || seriesEpisode > 0 ) )
        label = string.Format( ResourceStrings.StringTable.GetString( 58816 ), SeriesSeason, SeriesEpisode, Title );
      return label;
    }

    public virtual string BuildFullTitle()
    {
      string fullTitle = BuildEpisodeLabel();
      // Wraps the episode label with the series name only when one is set. Otherwise the result is
      // the same as BuildEpisodeLabel.
      if ( !string.IsNullOrEmpty( SeriesTitle ) )
        fullTitle = string.Format( ResourceStrings.StringTable.GetString(58860), SeriesTitle, fullTitle );
      return fullTitle;
    }

    public virtual string GetIndexLetter()
    {
      string letter;
      char firstChar;
      // Fallback used when there is no title or the normalized title is blank.
      letter = ResourceStrings.StringTable.GetString( 58882 );
      if ( HasTitle() )
      {
        string normalized = NormalizeTitle( this.Title );
        if ( !string.IsNullOrEmpty( normalized.Trim() ) )
        {
          // NormalizeTitle has already uppercased the text, so only A–Z count as letters. If the
          // normalized text starts with '4', or with a space left after a prefix is stripped, the
          // result is '#'.
          firstChar = normalized[0];
          if ( firstChar < 'A' || firstChar > 'Z' )
            firstChar = '#';
          letter = firstChar.ToString();
        }
      }
      return letter;
    }

    public virtual bool HasTitle()
    {
      return !string.IsNullOrEmpty(Title);
    }

    public virtual string GetCacheKey()
    {
      // SetCacheKey stores a value already joined with keyPrefix, and the getter joins keyPrefix
      // to that stored value again. What results depends on XmlHelper.Combine.
      return CombineKeys(keyPrefix, cacheKey);
    }

    public virtual void SetCacheKey(string key)
    {
      cacheKey = CombineKeys(keyPrefix, key);
    }

    public virtual string CreateUniqueKey()
    {
      // A new GUID each call, so two calls never return the same key for the same prefix.
      return CombineKeys(keyPrefix, System.Guid.NewGuid().ToString());
    }

    public virtual bool HasCacheKey()
    {
      return !string.IsNullOrEmpty(GetCacheKey());
    }

    public virtual string GetEffectiveKey()
    {
      string prefix;
      prefix = effectiveKeyPrefix;
      // An empty effective prefix falls back to keyPrefix. SetEffectiveKey below uses the same
      // rule, so both sides pick the same prefix.
      if (String.IsNullOrEmpty(prefix))
        prefix = keyPrefix;
      return CombineKeys(prefix, effectiveKey);
    }

    public virtual void SetEffectiveKey(string key)
    {
      string prefix = effectiveKeyPrefix;
      if (String.IsNullOrEmpty(prefix))
        prefix = keyPrefix;

      effectiveKey = CombineKeys(prefix, key);
    }

    public virtual string Description
    {
      get
      {
        return description;
      }
      set
      {
        // Null is normalized to empty before unescaping. If Unescape throws, the raw value, which
        // may be null, is restored.
        if (String.IsNullOrEmpty( value ))
          description = string.Empty;
        else
          description = value;
        try
        {
          description = System.Text.RegularExpressions.Regex.Unescape( description );
        }
        catch
        {
          description = value;
        }

        // Order matters: escapes are resolved first, then HTML entities are decoded, then
        // XmlHelper sanitizes the result.
        description = System.Web.HttpUtility.HtmlDecode(description);
        description = XmlHelpers.XmlHelper.Sanitize(description);
      }
    }

    public virtual void SetPlaybackPosition(System.TimeSpan playbackPosition)
    {
      this.playbackPosition = playbackPosition;
    }

    public virtual System.TimeSpan GetPlaybackPosition()
    {
      return playbackPosition;
    }

    public virtual System.DateTime GetCreatedAt()
    {
      return createdAt;
    }

    public virtual void SetCreatedAt(System.DateTime createdAt)
    {
      this.createdAt = createdAt;
    }

    public virtual string GetKeyPrefix()
    {
      return keyPrefix;
    }

    public virtual void SetKeyPrefix(string value)
    {
      keyPrefix = value;
    }

    public virtual string GetEffectiveKeyPrefix()
    {
      return effectiveKeyPrefix;
    }

    public virtual void SetEffectiveKeyPrefix(string value)
    {
      effectiveKeyPrefix = value;
    }

    public virtual uint GetVersion()
    {
      return this.version;
    }

    public virtual void SetVersion(uint version)
    {
      this.version = version;
    }
    public virtual string SeriesTitle
    {
      get
      {
        return seriesTitle;
      }
      set
      {
        seriesTitle = (value == null ? string.Empty : value);
      }
    }
    public virtual int SeriesSeason
    {
      get
      {
        // Negative stored values read as zero here.
        return System.Math.Max( 0, seriesSeason );
      }
      set
      {
        seriesSeason = value;
      }
    }
    public virtual int SeriesEpisode
    {
      get
      {
        return System.Math.Max( 0, seriesEpisode );
      }
      set
      {
        seriesEpisode = value;
      }
    }
    public virtual bool IsProtected
    {
      get
      {
        return isProtected;
      }
      set
      {
        isProtected = value;
      }
    }

    public virtual NameValueCollection BuildQueryParameters()
    {
      NameValueCollection data;

      // The stored collection itself is used, not a copy, so every default added below is also
      // written into extraParameters.
      data = this.extraParameters;
      if (data == null)
        data = new NameValueCollection();

      // Each default is added only when the key is absent, so values the caller supplied win.
      if (data[ ResourceStrings.StringTable.GetString( 58888 ) ] == null && !string.IsNullOrEmpty(this.SeriesTitle))
        data[ ResourceStrings.StringTable.GetString( 58888 )] = this.SeriesTitle;

      if (data[ ResourceStrings.StringTable.GetString( 58914 )] == null && this.SeriesSeason > 0)
        data[ ResourceStrings.StringTable.GetString( 58914 )] = this.SeriesSeason.ToString();

      if (data[ ResourceStrings.StringTable.GetString( 58942 )] == null && this.SeriesEpisode > 0)
        data[ ResourceStrings.StringTable.GetString( 58942 )] = this.SeriesEpisode.ToString();

      if (data[ ResourceStrings.StringTable.GetString( 58972 )] == null && this.IsProtected)
        data[ ResourceStrings.StringTable.GetString( 58972 )] = this.IsProtected.ToString();

      // Truncated to whole seconds: 90.7 seconds is sent as "90".
      if (data[ ResourceStrings.StringTable.GetString( 58998 )] == null && this.advertisementsDuration > TimeSpan.Zero)
        data[ ResourceStrings.StringTable.GetString( 58998 )] = ((UInt64)this.advertisementsDuration.TotalSeconds).ToString();

      // Unlike the other keys, this one is also overwritten when it is present but empty, and it
      // is always written, so "False" is sent too.
      if (string.IsNullOrEmpty(data[ ResourceStrings.StringTable.GetString( 59046 )]))
        data[ ResourceStrings.StringTable.GetString( 59046 )] = this.hasAdvertisements.ToString();

      if (data[ ResourceStrings.StringTable.GetString( 59084 )] == null && this.IsLive)
        data[ ResourceStrings.StringTable.GetString( 59084 )] = this.IsLive.ToString();

      return data;
    }

    public virtual void SetExtraParameters(NameValueCollection extraParameters)
    {
      this.extraParameters = extraParameters;
    }

    public virtual string GetNormalizedId()
    {
      string id;

      id = string.Empty;
      // Null or empty yields an empty string. Otherwise surrounding whitespace is trimmed on each
      // read, and the stored value is left unchanged.
      if (!string.IsNullOrEmpty(normalizedId))
        id = normalizedId.Trim();

      return id;
    }

    public virtual void SetNormalizedId(string normalizedId)
    {
      this.normalizedId = normalizedId;
    }

    public virtual bool IsLive
    {
      get
      {
        return isLive;
      }
      set
      {
        isLive = value;
      }
    }
    public virtual string VideoID
    {
      get
      {
        return videoId;
      }
      set
      {
        videoId = value;
      }
    }

    public virtual bool HasTitleAndCacheKey()
    {
      return HasTitle() && HasCacheKey();
    }

    public virtual int GetSortOrder()
    {
      // Season and episode give the order: season 2, episode 5 gives 2005. If both are zero the
      // result stays 0, so it is recomputed on every call.
      if (sortOrder == 0)
        sortOrder = seriesSeason * 1000 + seriesEpisode;

      return sortOrder;
    }

    public virtual void SetSortOrder(int value)
    {
      sortOrder = value;
    }
    public virtual bool HasAdvertisements
    {
      get
      {
        return hasAdvertisements;
      }
      set
      {
        hasAdvertisements = value;
      }
    }
    public virtual System.TimeSpan AdvertisementsDuration
    {
      get
      {
        return advertisementsDuration;
      }
      set
      {
        // Zero and negative values are ignored, so this setter cannot bring the duration back down
        // to zero.
        if (value > TimeSpan.Zero)
          advertisementsDuration = value;
      }
    }

    public static int CompareByTitle(object x, object y)
    {
      int result = 0;
      string titleX;
      string titleY;
      // Null sorts before any item and two nulls compare equal. The other comparers below follow
      // the same convention.
      if (x == null)
      {
        if (y == null)
          result = 0;
        else
          result = -1;
      }
      else
      {
        if (y != null)
        {
          titleX = NormalizeTitle(((VideoItem) x).Title);
          titleY = NormalizeTitle(((VideoItem) y).Title);
          // Compares normalized, uppercased titles with the culture-sensitive string.CompareTo.
          result = titleX.CompareTo(titleY);
        }
        else
          result = 1;
      }

      return result;
    }

    public static int CompareRawTitles(object x, object y)
    {
      int result = 0;
      if (x == null)
      {
        if (y == null)
          result = 0;
        else
          result = -1;
      }
      else
      {
        if (y != null)
        {
          // Uses the title field without normalization, so case and leading prefixes affect the
          // order.
          result = ((VideoItem) x).title.CompareTo(((VideoItem) y).title);
        }
        else
          result = 1;
      }

      return result;
    }

    public static int CompareBySeriesTitle(object x, object y)
    {
      int result = 0;
      string seriesX;
      string seriesY;
      if (x == null)
      {
        if (y == null)
          result = 0;
        else
          result = -1;
      }
      else
      {
        if (y != null)
        {
          // Series titles are normalized and then trimmed, since stripping a prefix can leave a
          // leading space.
          seriesX = NormalizeTitle(((VideoItem) x).SeriesTitle).Trim();
          seriesY = NormalizeTitle(((VideoItem) y).SeriesTitle).Trim();
          result = seriesX.CompareTo(seriesY);
        }
        else
          result = 1;
      }

      return result;
    }

    public static int CompareBySeriesAndDate(object x, object y)
    {
      int result = 0;
      result = CompareBySeriesTitle(x, y);
      // Items in the same series are then ordered newest first by CompareWithFallback.
      if (result == 0)
        result = CompareWithFallback(x, y);

      return result;
    }

    public static int CompareByCreatedAt(object x, object y)
    {
      int result = 0;
      DateTime createdX;
      if (x == null)
      {
        if (y == null)
          result = 0;
        else
          result = -1;
      }
      else
      {
        createdX = ((VideoItem) x).GetCreatedAt();
        if (y != null)
          result = createdX.CompareTo(((VideoItem) y).GetCreatedAt());
        else
          result = 1;
      }

      return result;
    }

    public static int CompareBySortOrder(object x, object y)
    {
      int result = 0;
      int orderX;
      if (x == null)
      {
        if (y == null)
          result = 0;
        else
          result = -1;
      }
      else
      {
        if (y != null)
        {
          orderX = ((VideoItem) x).GetSortOrder();
          result = orderX.CompareTo(((VideoItem) y).GetSortOrder());
        }
        else
          result = 1;
      }

      return result;
    }

    public static int CompareWithFallback(object x, object y)
    {
      int result = 0;
      result = CompareByCreatedAt(x, y);
      // Reverses the creation-date order: if x was created after y, CompareByCreatedAt is positive
      // and this returns -1, so x sorts first.
      if (result < 0)
        result = 1;
      else if (result > 0)
        result = -1;

      return result;
    }

    public static string NormalizeTitle(object value)
    {
      string normalized;
      // The cast requires a string or null. Null and empty are returned as they are.
      normalized = (string)value;
      if (!string.IsNullOrEmpty(normalized))
      {
        normalized = normalized.ToUpper().Trim();

        // Only the first matching prefix is removed, with a fixed length for each check, and the
        // order of the checks decides which prefix wins.
        if (normalized.StartsWith(ResourceStrings.StringTable.GetString(59100)))
          normalized = normalized.Substring(4);
        else if (normalized.StartsWith(ResourceStrings.StringTable.GetString(59112)))
          normalized = normalized.Substring(2);
        else if (normalized.StartsWith(ResourceStrings.StringTable.GetString(59120)))
          normalized = normalized.Substring(3);
        else if (normalized.StartsWith(ResourceStrings.StringTable.GetString(49586)))
          normalized = normalized.Substring(1);
        else if (normalized.StartsWith(ResourceStrings.StringTable.GetString(26948)))
          normalized = normalized.Substring(1);
      }

      return normalized;
    }

    public static string GetIndexLetterOf(object value)
    {
      // Builds a throwaway item so the Title setter's unescaping and trimming apply before the
      // letter is worked out.
      VideoItem item = new VideoItem( string.Empty );
      item.Title = (string) value;
      return item.GetIndexLetter();
    }
    public static string ToDisplayCase( object value )
    {
      return ToDisplayCaseWithOptions(value, false);
    }
    public static string ToDisplayCaseWithOptions(object value, bool lowerCase)
    {
      string inputValue;
      TextInfo textInfo;

      inputValue = (string)value;
      // Without the flag, only text that is all lowercase or all uppercase is recased. Mixed-case
      // input such as "McDonald" comes back unchanged.
      if (!lowerCase)
      {
        if (inputValue.ToLower() == inputValue)
          lowerCase = true;
        else if (inputValue.ToUpper() == inputValue)
          lowerCase = true;
      }

      if (lowerCase)
      {
        textInfo = new System.Globalization.CultureInfo( ResourceStrings.StringTable.GetString( 50952 ), false ).TextInfo;
        // Lowercasing first matters because ToTitleCase leaves all-uppercase words alone: "HELLO
        // WORLD" becomes "Hello World". The culture is built with user overrides off.
        inputValue = textInfo.ToTitleCase(inputValue.ToLower());
      }

      return inputValue;
    }

    public static string FormatDisplayCase( object value )
    {
      return ToDisplayCase(value);
    }

    public static string ToTitleCase(object value)
    {
      string inputValue;
      TextInfo textInfo;

      inputValue = (string)value;
      // Same single-case test as ToDisplayCaseWithOptions, but it always applies and reads the
      // culture name from a different string-table entry.
      if (inputValue.ToUpper() == inputValue || inputValue.ToLower() == inputValue)
      {
        textInfo = new System.Globalization.CultureInfo( ResourceStrings.StringTable.GetString( 59130 ), false ).TextInfo;
        inputValue = textInfo.ToTitleCase(inputValue.ToLower());
      }

      return inputValue;
    }

    public static string CombineKeys(object first, object second)
    {
      return XmlHelpers.XmlHelper.Combine(first, second);
    }

    public static string CombineKeysWithOption(object first, object second, bool option)
    {
      return XmlHelpers.XmlHelper.CombineWithOption(first, second, option);
    }

    public static string TransformValue(object value)
    {
      return XmlHelpers.XmlHelper.Transform(value);
    }

    static VideoItem()
    {
      // Runs before the first string-table lookup in this class, so DefaultLabel is read only
      // after initialization.
      Startup2.Bootstrapper.Initialize();
      DefaultLabel = ResourceStrings.StringTable.GetString( 59144 );
    }
  }
}
