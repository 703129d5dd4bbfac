using System.Runtime.InteropServices;
namespace Chromecaster
{
  [ComVisibleAttribute(false)]
  public enum ChromecastSessionPlayerState
  {
    /// <summary>
    /// Implicit numbering from zero makes Idle the default state.
    /// </summary>
    Idle,
    Paused,
    Playing,
    Buffering,
  }
}
