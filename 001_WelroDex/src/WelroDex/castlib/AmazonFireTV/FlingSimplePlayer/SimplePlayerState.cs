namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer{
  using System;
  using WelroDex.castlib.AmazonFireTV.Transport;
  using Thrift;
  using Thrift.Collections;
  using Thrift.Protocol;
  using Thrift.Transport;

  /// <summary>
  /// The state in which the media player is currently operating.
  /// </summary>
#if !SILVERLIGHT
	[Serializable]
#endif
	public class SimplePlayerState : TEnum
	{
    public static SimplePlayerState NO_MEDIA = new SimplePlayerState(0);
    public static SimplePlayerState PREPARING_MEDIA = new SimplePlayerState(1);
    public static SimplePlayerState READY_TO_PLAY = new SimplePlayerState(2);
    public static SimplePlayerState PLAYING = new SimplePlayerState(3);
    public static SimplePlayerState PAUSED = new SimplePlayerState(4);
    public static SimplePlayerState SEEKING = new SimplePlayerState(5);
    public static SimplePlayerState DONE = new SimplePlayerState(6);
    public static SimplePlayerState ERROR = new SimplePlayerState(7);
    private int value_;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private SimplePlayerState(int value)
    {
        this.value_ = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetValue( )
    {
        return value_;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static SimplePlayerState findByValue(int value)
    {
        switch (value)
        {
          case 0:
            return NO_MEDIA;
          case 1:
            return PREPARING_MEDIA;
          case 2:
            return READY_TO_PLAY;
          case 3:
            return PLAYING;
          case 4:
            return PAUSED;
          case 5:
            return SEEKING;
          case 6:
            return DONE;
          case 7:
            return ERROR;
          default:
            return null;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static SimplePlayerState findByName(string name)
    {
        if (Localization.StringTable.Get(52976).Equals(name)) {
          return NO_MEDIA;
        }
        if (Localization.StringTable.Get(52996).Equals(name)) {
          return PREPARING_MEDIA;
        }
        if (Localization.StringTable.Get(53030).Equals(name)) {
          return READY_TO_PLAY;
        }
        if (Localization.StringTable.Get(53060).Equals(name)) {
          return PLAYING;
        }
        if (Localization.StringTable.Get(53078).Equals(name)) {
          return PAUSED;
        }
        if (Localization.StringTable.Get(53094).Equals(name)) {
          return SEEKING;
        }
        if (Localization.StringTable.Get(53112).Equals(name)) {
          return DONE;
        }
        if (Localization.StringTable.Get(16986).Equals(name)) {
          return ERROR;
        }
        return null;
    }
  }
}
