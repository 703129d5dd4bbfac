using System;
using System.Collections;
using Source = MediaFormatTables.MediaFormatRegistry;

namespace MediaFormats {
  internal sealed partial class MediaFormatRegistry {

    /// <summary>
    /// Fills the six tables from the format tables the casting library keeps for the same formats
    /// (WelroDex's registry), member by member name: the name of each format, its content type and
    /// label, and whether it is audio (the first set), video or an image.
    /// </summary>
    private MediaFormatRegistry() {
      formatsByName = new Hashtable();
      contentTypesByFormat = new Hashtable();
      labelsByFormat = new Hashtable();
      firstSetFormats = new ArrayList();
      secondSetFormats = new ArrayList();
      thirdSetFormats = new ArrayList();
      foreach (WelroDex.MediaFormat source in Enum.GetValues(typeof(WelroDex.MediaFormat))) {
        WelsaRio.MediaFormat format;
        if (!Enum.TryParse(source.ToString(), out format)) {
          continue;
        }
        WelroDex.MediaFormat sourceFormat = source;
        formatsByName[source.ToString()] = format;
        if (Source.GetFormatCode(ref sourceFormat).Length > 0) {
          contentTypesByFormat[format] = Source.GetFormatCode(ref sourceFormat);
        }
        if (!string.IsNullOrEmpty(Source.GetFormatName(source))) {
          labelsByFormat[format] = Source.GetFormatName(source);
        }
        if (Source.IsAudioFormat(source)) {
          firstSetFormats.Add(format);
        } else if (Source.IsVideoFormat(source)) {
          secondSetFormats.Add(format);
        } else if (Source.IsImageFormat(source)) {
          thirdSetFormats.Add(format);
        }
      }
    }
  }
}
