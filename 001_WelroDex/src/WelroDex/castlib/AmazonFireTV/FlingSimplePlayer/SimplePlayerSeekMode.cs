namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer{
  using System;
  using WelroDex.castlib.AmazonFireTV.Transport;
  using Thrift;
  using Thrift.Collections;
  using Thrift.Protocol;
  using Thrift.Transport;

  /// <summary>
  /// Describes how a seek operation will be performed.
  ///
  /// Absolute: The seek will move the playback position to some time offset from the
  /// beginning of the media content.
  ///
  /// Relative: The seek will adjust the playback position by some time offset from the
  /// current position.
  /// </summary>
#if !SILVERLIGHT
	[Serializable]
#endif
	public class SimplePlayerSeekMode : TEnum
	{
    public static SimplePlayerSeekMode ABSOLUTE = new SimplePlayerSeekMode(0);
    public static SimplePlayerSeekMode RELATIVE = new SimplePlayerSeekMode(1);
    private int value_;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private SimplePlayerSeekMode(int value)
    {
        this.value_ = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetValue( )
    {
        return value_;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static SimplePlayerSeekMode findByValue(int value)
    {
        switch (value)
        {
          case 0:
            return ABSOLUTE;
          case 1:
            return RELATIVE;
          default:
            return null;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static SimplePlayerSeekMode findByName(string name)
    {
        if (Localization.StringTable.Get(52936).Equals(name)) {
          return ABSOLUTE;
        }
        if (Localization.StringTable.Get(52956).Equals(name)) {
          return RELATIVE;
        }
        return null;
    }
  }
}
