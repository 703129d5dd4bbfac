namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer{
  using System;
  using System.Text;
  using Thrift;
  using Thrift.Collections;
  using Thrift.Protocol;
  using Thrift.Transport;
  using WelroDex.castlib.AmazonFireTV.Transport;

  /// <summary>
  /// Describes a particular state of an instance of the media player.
  /// </summary>
#if !SILVERLIGHT
	[Serializable]
#endif
  public class SimplePlayerStatus : TBase, TAbstractBase, TComparable
  {
    private static TField STATE_FIELD_DESC = new TField("state", TType.I32, (short)1);
    private static TField CONDITION_FIELD_DESC = new TField("condition", TType.I32, (short)2);
    private static TField MUTE_FIELD_DESC = new TField("mute", TType.Bool, (short)3);
    private static TField VOLUME_FIELD_DESC = new TField("volume", TType.Double, (short)4);
    public SimplePlayerState state;
    public SimplePlayerCondition condition;
    public bool mute;
    public double volume;
    private bool[] __isset;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SimplePlayerStatus()
    {
        this.__isset = new bool[2];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SimplePlayerStatus(SimplePlayerState state, SimplePlayerCondition condition) : 
            this()
    {
        this.state = state;
        this.condition = condition;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SimplePlayerStatus(SimplePlayerStatus other)
    {
        __isset = new bool[2];
        Array.Copy(other.__isset, 0, __isset, 0, other.__isset.Length);
        if (other.state != null) {
          state = other.state;
        }
        if (other.condition != null) {
          condition = other.condition;
        }
        this.mute = other.mute;
        this.volume = other.volume;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SimplePlayerStatus deepCopy()
    {
        return new SimplePlayerStatus(this);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void clear()
    {
        this.state = null;
        this.condition = null;
        this.setMuteIsSet(false);
        this.mute = false;
        this.setVolumeIsSet(false);
        this.volume = 0;
    }

    /// <summary>
    /// The high-level state of the media player.
    ///
    /// Returns value of state
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SimplePlayerState getState()
    {
        return this.state;
    }

    /// <summary>
    /// The high-level state of the media player.
    ///
    /// Parameter state: Value to assign to state
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setState(SimplePlayerState state)
    {
        this.state = state;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void unsetState()
    {
        this.state = null;
    }

    /// <summary>
    /// Returns true if field state is set (has been assigned a value) and false otherwise
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isSetState()
    {
        return this.state != null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setStateIsSet(bool value)
    {
        if (!value) {
          this.state = null;
        }
    }

    /// <summary>
    /// The condition of the player outside of normal operation.
    ///
    /// Returns value of condition
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SimplePlayerCondition getCondition()
    {
        return this.condition;
    }

    /// <summary>
    /// The condition of the player outside of normal operation.
    ///
    /// Parameter condition: Value to assign to condition
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setCondition(SimplePlayerCondition condition)
    {
        this.condition = condition;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void unsetCondition()
    {
        this.condition = null;
    }

    /// <summary>
    /// Returns true if field condition is set (has been assigned a value) and false otherwise
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isSetCondition()
    {
        return this.condition != null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setConditionIsSet(bool value)
    {
        if (!value) {
          this.condition = null;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isMute()
    {
        return this.mute;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setMute(bool mute)
    {
        this.mute = mute;
        this.__isset[0] = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void unsetMute()
    {
        this.__isset[0] = false;
    }

    /// <summary>
    /// Returns true if field mute is set (has been assigned a value) and false otherwise
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isSetMute()
    {
        return this.__isset[0];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setMuteIsSet(bool value)
    {
        this.__isset[0] = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public double getVolume()
    {
        return this.volume;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setVolume(double volume)
    {
        this.volume = volume;
        this.__isset[1] = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void unsetVolume()
    {
        this.__isset[1] = false;
    }

    /// <summary>
    /// Returns true if field volume is set (has been assigned a value) and false otherwise
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isSetVolume()
    {
        return this.__isset[1];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setVolumeIsSet(bool value)
    {
        this.__isset[1] = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool Equals(object that)
    {
        if (that == null) {
          return false;
        }
        if ((that is SimplePlayerStatus)) {
          return this.Equals((SimplePlayerStatus)that);
        }
        return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool Equals(SimplePlayerStatus other)
    {
        if (other == null) {
          return false;
        }
        bool thisHasState = true && (this.isSetState());
        bool otherHasState = true && (other.isSetState());
        if (((thisHasState || otherHasState))) {
          if ((!(thisHasState && otherHasState))) {
            return false;
          }
          if ((!this.state.Equals(other.state))) {
            return false;
          }
        }
        bool thisHasCondition = true && (this.isSetCondition());
        bool otherHasCondition = true && (other.isSetCondition());
        if (((thisHasCondition || otherHasCondition))) {
          if ((!(thisHasCondition && otherHasCondition))) {
            return false;
          }
          if ((!this.condition.Equals(other.condition))) {
            return false;
          }
        }
        bool thisHasMute = true && (this.isSetMute());
        bool otherHasMute = true && (other.isSetMute());
        if (((thisHasMute || otherHasMute))) {
          if ((!(thisHasMute && otherHasMute))) {
            return false;
          }
          if ((this.mute != other.mute)) {
            return false;
          }
        }
        bool thisHasVolume = true && (this.isSetVolume());
        bool otherHasVolume = true && (other.isSetVolume());
        if (((thisHasVolume || otherHasVolume))) {
          if ((!(thisHasVolume && otherHasVolume))) {
            return false;
          }
          if ((this.volume != other.volume)) {
            return false;
          }
        }
        return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override int GetHashCode()
    {
        return 0;
    }

    #region " IComparable "

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int CompareTo(object otherObject) {
        if ((this.GetType().Equals(otherObject.GetType()) == false)){
          return this.GetType().Name.CompareTo(otherObject.GetType().Name);
        }
        SimplePlayerStatus other = (SimplePlayerStatus)otherObject;
        int ret = 0;
        ret = TBaseHelper.compareTo((this.isSetState() == true), (other.isSetState() == true));
        if ((ret != 0)){
          return ret;
        }
        if ((this.isSetState() == true)){
          ret = TBaseHelper.compareTo(this.state, other.state);
          if ((ret != 0)){
            return ret;
          }
        }
        ret = TBaseHelper.compareTo((this.isSetCondition() == true), (other.isSetCondition() == true));
        if ((ret != 0)){
          return ret;
        }
        if ((this.isSetCondition() == true)){
          ret = TBaseHelper.compareTo(this.condition, other.condition);
          if ((ret != 0)){
            return ret;
          }
        }
        ret = TBaseHelper.compareTo(this.__isset[0], other.__isset[0]);
        if ((ret != 0)){
          return ret;
        }
        if ((this.__isset[0] == true)){
          ret = TBaseHelper.compareTo(this.mute, other.mute);
          if ((ret != 0)){
            return ret;
          }
        }
        ret = TBaseHelper.compareTo(this.__isset[1], other.__isset[1]);
        if ((ret != 0)){
          return ret;
        }
        if ((this.__isset[1] == true)){
          ret = TBaseHelper.compareTo(this.volume, other.volume);
          if ((ret != 0)){
            return ret;
          }
        }
        return 0;
    }

    #endregion


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Read (TProtocol iprot)
    {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
            field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) { 
                break;
            }
            switch (field.ID)
            {
              case 1:
                if ((field.Type == TType.I32)) {
                  this.state = (SimplePlayerState)SimplePlayerState.findByValue(iprot.ReadI32());
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if ((field.Type == TType.I32)) {
                  this.condition = (SimplePlayerCondition)SimplePlayerCondition.findByValue(iprot.ReadI32());
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if ((field.Type == TType.Bool)) {
                  this.mute = iprot.ReadBool();
                  this.__isset[0] = true;
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 4:
                if ((field.Type == TType.Double)) {
                  this.volume = iprot.ReadDouble();
                  this.__isset[1] = true;
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default: 
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("sp_status");
        oprot.WriteStructBegin(struc);
        if ((this.state != null)) {
          oprot.WriteFieldBegin(STATE_FIELD_DESC);
          oprot.WriteI32((int)this.state.GetValue());
          oprot.WriteFieldEnd();
        }
        if ((this.condition != null)) {
          oprot.WriteFieldBegin(CONDITION_FIELD_DESC);
          oprot.WriteI32((int)this.condition.GetValue());
          oprot.WriteFieldEnd();
        }
        if ((this.__isset[0] == true)) {
          oprot.WriteFieldBegin(MUTE_FIELD_DESC);
          oprot.WriteBool(this.mute);
          oprot.WriteFieldEnd();
        }
        if ((this.__isset[1] == true)) {
          oprot.WriteFieldBegin(VOLUME_FIELD_DESC);
          oprot.WriteDouble(this.volume);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override string ToString() {
        StringBuilder __sb = new StringBuilder("SimplePlayerStatus(");
        bool __first = true;
        __sb.Append("state: ");
        if ((this.state == null)) {
          __sb.Append("null");
        } else {
          __sb.Append(this.state);
        }
        __first = false;
        if ((!__first)) {
          __sb.Append(", ");
        }
        __sb.Append("condition: ");
        if ((this.condition == null)) {
          __sb.Append("null");
        } else {
          __sb.Append(this.condition);
        }
        __first = false;
        if ((this.__isset[0] == true)) {
          if ((!__first)) {
            __sb.Append(", ");
          }
          __sb.Append("mute: ");
          __sb.Append(this.mute);
          __first = false;
        }
        if ((this.__isset[1] == true)) {
          if ((!__first)) {
            __sb.Append(", ");
          }
          __sb.Append("volume: ");
          __sb.Append(this.volume);
          __first = false;
        }
        __sb.Append(")");
        return __sb.ToString();
    }

  }

}
